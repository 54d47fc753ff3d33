namespace DataApp.Shared.Engine.DataClean.Constant
{
    /// <summary>
    /// The kinds of cell operations a search and replace can use.
    /// </summary>
    public enum RuleTypeOperatorCell
    {
        None,
        Text_Replace,
        Numbers_Replace,
        DateTime_Replace,
        Text_Replace_Lookup
    }
}
