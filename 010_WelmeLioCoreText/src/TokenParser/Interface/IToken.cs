using System;
using System.Text;

namespace WelmeLio.Core.Text.TokenParser.Interface
{
  /// <summary>
  /// MatchProcessor calls PostMatch only right after ProcessChar returned true, with the completing
  /// character still last in buffer.
  /// </summary>
  interface IToken<TID>
  {
    // Define an unique identifier for this Token.
    TID ID
    {
      get;
    }

    // Number of chars that will be matched.
    int Length
    {
      get;
    }

    // Indicates whether this token will be processed.
    bool Enabled
    {
      get;
      set;
    }

    // Process the given char
    bool ProcessChar(char cProcess);

    // Match postprocess
    // buffer - Buffer containing processed chars.
    // token - Returning matched token output.
    void PostMatch(StringBuilder buffer, StringBuilder token);

    // Reset Token state.
    void Reset();
  }
}
