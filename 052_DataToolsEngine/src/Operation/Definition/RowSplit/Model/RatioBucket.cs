using DataTools.Engine.Operation.Definition.Shared;

namespace DataTools.Engine.Operation.Definition.RowSplit.Model
{
    /// <summary>
    /// One part of a ratio split: its name, added to the output file name, and its share.
    /// </summary>
    public class RatioBucket : OperationElement
    {
        private string _bucketName = string.Empty;
        private int _bucketSize = 1;

        public string BucketName { get => _bucketName; set => SetAndNotify(ref _bucketName, value); }

        public int BucketSize { get => _bucketSize; set => SetAndNotify(ref _bucketSize, value); }
    }
}
