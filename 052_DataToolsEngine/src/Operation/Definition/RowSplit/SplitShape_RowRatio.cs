/*
 * Shares rows over weighted buckets, one part per bucket named by BucketName, keeping source order
 * within each part. Each row is mapped to a position from 0 to total minus 1, and the bucket whose
 * running size range covers that position gets the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataTools.Engine.Operation.Definition.RowSplit.Model;
using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataTools.Engine.Operation.Definition.RowSplit
{
    /// <summary>
    /// Shares the rows over the buckets in proportion to their sizes: in blocks (Sequential), dealt
    /// in turn (Interleaved) or drawn at random (Random).
    /// </summary>
    public class SplitShape_RowRatio : SplitShape_Base
    {
        public enum AllocationType
        {
            Sequential,
            Interleaved,
            Random,
        }

        private AllocationType _allocation;

        public SplitShape_RowRatio()
        {
            Buckets = new OperationElementCollection<RatioBucket>(this, nameof(Buckets));
        }

        public OperationElementCollection<RatioBucket> Buckets { get; }

        public AllocationType Allocation { get => _allocation; set => SetAndNotify(ref _allocation, value); }

        public override object Clone()
        {
            var copy = new SplitShape_RowRatio { Allocation = _allocation };
            copy.Buckets.Load(Buckets.Select(b => (RatioBucket)b.Clone()));
            return copy;
        }

        /// <summary>
        /// Sizes must be non-negative and sum above zero. Every allocation then keeps the position
        /// below the total, so the bucket walk stops inside the list.
        /// </summary>
        public override bool CanExecute() => Buckets.Count > 0 && Buckets.All(b => b.BucketSize >= 0) && Buckets.Sum(b => b.BucketSize) > 0;

        public override IList<KeyValuePair<string, List<RecordRow>>> Split(RecordTable table)
        {
            var parts = Buckets.Select(b => new KeyValuePair<string, List<RecordRow>>(b.BucketName, new List<RecordRow>())).ToList();
            int total = Buckets.Sum(b => b.BucketSize);
            int rowCount = table.Rows.Count;
            Random random = new Random();

            for (int intRow = 0; intRow < rowCount; intRow++)
            {
                // Position of the row within the ratio total, which picks the bucket it falls in.
                int position;
                switch (_allocation)
                {
                    // With 10 rows and sizes 3 and 2 (total 5), row 7 maps to 7*5/10 = 3. That is
                    // past the first bucket's 3, so the row lands in the second. The long cast
                    // keeps the product from overflowing int.
                    case AllocationType.Sequential: position = (int)((long)intRow * total / Math.Max(rowCount, 1)); break;
                    // With sizes 3 and 2, positions cycle 0 to 4, so rows are dealt three to the
                    // first bucket, then two to the second.
                    case AllocationType.Interleaved: position = intRow % total; break;
                    // Each row is drawn on its own, so part sizes only approach the ratio. A new
                    // unseeded Random gives a different split on each run.
                    default: position = random.Next(total); break;
                }

                int intBucket = 0;
                // Zero-size buckets are stepped over, since the position is never negative.
                while (position >= Buckets[intBucket].BucketSize)
                {
                    position -= Buckets[intBucket].BucketSize;
                    intBucket++;
                }
                parts[intBucket].Value.Add(table.Rows[intRow]);
            }
            return parts;
        }
    }
}
