/*
 * Holds 62 string constants, each set with nameof so that its value is exactly its own identifier.
 * They give a fixed spelling for function names such as Where, Select or RegexIsMatch. Because
 * they are compile-time constants, they can be used in switch cases and attribute arguments. The
 * compiler also copies their values into every assembly that references them, so those assemblies
 * must be rebuilt to pick up a change.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.SupportModel.Extra;

public static class FunctionNamesExtended
{
    /// <summary>
    /// The value comes from nameof, so renaming a constant also changes the string it holds, and
    /// any caller matching function names by text then sees the new spelling.
    /// </summary>
    public const string All = nameof(All);
    public const string Any = nameof(Any);
    public const string CanEvaluate = nameof(CanEvaluate);
    public const string Capitalize = nameof(Capitalize);
    public const string Cast = nameof(Cast);
    public const string ChangeTimeZone = nameof(ChangeTimeZone);
    public const string Concat = nameof(Concat);
    public const string Contains = nameof(Contains);
    public const string Convert = nameof(Convert);
    public const string Count = nameof(Count);
    /// <summary>
    /// nameof yields only the simple identifier, so the value is "DateTime" whether the name binds
    /// to this constant or to System.DateTime; Convert and TimeSpan work the same way.
    /// </summary>
    public const string DateTime = nameof(DateTime);
    public const string DateTimeAsEpochMS = nameof(DateTimeAsEpochMS);
    public const string Distinct = nameof(Distinct);
    public const string EndsWith = nameof(EndsWith);
    public const string Format = nameof(Format);
    public const string GetProperty = nameof(GetProperty);
    public const string If = nameof(If);
    public const string In = nameof(In);
    public const string IndexOf = nameof(IndexOf);
    public const string IsInfinite = nameof(IsInfinite);
    public const string IsNaN = nameof(IsNaN);
    public const string IsNull = nameof(IsNull);
    public const string IsNullOrWhiteSpace = nameof(IsNullOrWhiteSpace);
    public const string IsNullOrEmpty = nameof(IsNullOrEmpty);
    public const string IsSet = nameof(IsSet);
    public const string ItemAtIndex = nameof(ItemAtIndex);
    public const string Join = nameof(Join);
    public const string LastIndexOf = nameof(LastIndexOf);
    public const string Length = nameof(Length);
    public const string List = nameof(List);
    public const string ListOf = nameof(ListOf);
    public const string Max = nameof(Max);
    public const string Min = nameof(Min);
    public const string NullCoalesce = nameof(NullCoalesce);
    public const string OrderBy = nameof(OrderBy);
    public const string PadLeft = nameof(PadLeft);
    public const string Parse = nameof(Parse);
    public const string ParseInt = nameof(ParseInt);
    public const string RegexGroup = nameof(RegexGroup);
    public const string RegexIsMatch = nameof(RegexIsMatch);
    public const string Replace = nameof(Replace);
    public const string Retrieve = nameof(Retrieve);
    public const string Select = nameof(Select);
    public const string SelectDistinct = nameof(SelectDistinct);
    public const string Skip = nameof(Skip);
    public const string Sort = nameof(Sort);
    public const string Split = nameof(Split);
    public const string StartsWith = nameof(StartsWith);
    public const string Store = nameof(Store);
    public const string Substring = nameof(Substring);
    public const string Sum = nameof(Sum);
    public const string Switch = nameof(Switch);
    public const string Take = nameof(Take);
    public const string Throw = nameof(Throw);
    public const string TimeSpan = nameof(TimeSpan);
    public const string ToDateTime = nameof(ToDateTime);
    public const string ToLower = nameof(ToLower);
    /// <summary>
    /// Here nameof yields the text "ToString"; no method is called.
    /// </summary>
    public const string ToString = nameof(ToString);
    public const string ToUpper = nameof(ToUpper);
    public const string Try = nameof(Try);
    public const string TypeOf = nameof(TypeOf);
    public const string Where = nameof(Where);
}
