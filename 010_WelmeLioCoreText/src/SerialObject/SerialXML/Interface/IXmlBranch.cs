using WelmeLio.Core.Text.SerialObject.SerialXML.Constant;
using WelmeLio.Core.Text.SerialObject.SerialXML.Model;

namespace WelmeLio.Core.Text.SerialObject.SerialXML.Interface;

/// <summary>
/// Callback object for handling tag opens in the external stream
/// </summary>
public interface IXmlBranch
{
    /// <summary>
    /// Does this callback want anything - typically if we are going to
    /// read body or leaf node
    /// </summary>
    XmlBranchWant Wants(XmlBranchOpen open);

    /// <summary>
    /// For element nodes (just one physical element and NOT nested, if that makes sense)
    /// read the element - leaf element sense, when we know preemptively there will not be nested
    /// further tags
    /// </summary>
    XmlBranchReadResult ReadElement(XmlBranchOpen open);

    /// <summary>
    /// Deserialise a body of node type Branch (a node with further child nodes)
    /// </summary>
    XmlBranchReadResult ReadBranch(XmlBranchOpen open, XmlBranchBody body);

    /// <summary>
    /// Serialise the following and return weather filter should we surround
    /// with a branch (if we are in a nested scenario)
    /// </summary>
    bool Write(XmlBranchWrite write);
}
