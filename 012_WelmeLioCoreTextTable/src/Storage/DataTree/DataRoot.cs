namespace WelmeLio.Core.TextTable.Storage.DataTree
{
    /// <summary>
    /// A data tree leaf but used to identify the root of the tree
    /// </summary>
    public class DataRoot(string strRootName) : DataLeaf(strRootName)
    {
    }
}
