namespace DataApp.Shared.Engine.Exchange.Constant
{
    /// <summary>
    /// Result of checking one source/target pair against the others of a run.
    /// </summary>
    public enum ConflictState
    {
        Clear,
        SourceSourceMatch,
        TargetClash,
        Unaffected = Clear,
        Byepass = SourceSourceMatch,
        DuplicateTarget = TargetClash
    }
}
