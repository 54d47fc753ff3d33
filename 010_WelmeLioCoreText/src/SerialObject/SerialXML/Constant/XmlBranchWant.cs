namespace WelmeLio.Core.Text.SerialObject.SerialXML.Constant;
/// <summary>
/// Read decisions returned by IXmlBranch.Wants; Nothing skips the element.
/// </summary>
public enum XmlBranchWant
{
    /// <summary>
    /// we do not want anything - do not read further on to determine read ball park
    /// </summary>
    Nothing = 0,

    /// <summary>
    /// leaf node - text within
    /// </summary>
    Element = 1,

    /// <summary>
    /// nested body
    /// </summary>
    Branch = 2,
}
