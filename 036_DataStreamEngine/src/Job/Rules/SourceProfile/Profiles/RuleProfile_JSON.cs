/*
 * Streams JSON tokens and keeps counters of how deep it is in objects and arrays, so it can build
 * a record from each object that sits directly in the outermost array. Name tokens set the pending
 * member name. Value tokens store that name and value in the current record, but only at that top
 * record level. RecordHelper.ToTable then makes the columns from all the names collected.
 */
using System.Collections.Generic;
using System.IO;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.Text.Serialisation.JSON.Input;
using WelmeLio.Core.Text.Serialisation.JSON.Parser;
using WelmeLio.Core.TextTable.Implementation.TableRecord;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads the records of a JSON file: an array of objects, a column for each member name (in
    /// the order first met); members holding objects or arrays are left out.
    /// </summary>
    public class RuleProfile_JSON : RuleProfile_Text
    {
        public override RecordTable ReadTable(TextReader textReader, DataProfile dataProfile)
        {
            List<Dictionary<string, string>> records = new List<Dictionary<string, string>>();
            Dictionary<string, string> record = null;
            string strName = null;
            int intObjects = 0;
            int intArrays = 0;

            JSONIterator iterator = new JSONIterator(textReader);
            while (iterator.Read())
            {
                Node node = iterator.Node;
                switch (node.Type)
                {
                    case NodeType.EnterArray:
                        intArrays++;
                        break;
                    case NodeType.ExitArray:
                        intArrays--;
                        break;
                    case NodeType.EnterObject:
                        // Pre-increment: a record starts only for an object at object depth 1
                        // inside exactly one array, as each element of [{"a":"1"}]; an object at
                        // the top level, as {"x":[...]}, starts none.
                        if (++intObjects == 1 && intArrays == 1)
                            record = new Dictionary<string, string>();
                        break;
                    case NodeType.ExitObject:
                        // Post-decrement compares the depth before leaving, so only closing a
                        // record-level object saves the record.
                        if (intObjects-- == 1 && record != null)
                        {
                            records.Add(record);
                            record = null;
                        }
                        break;
                    case NodeType.Name:
                        strName = node.Value;
                        break;
                    case NodeType.Value:
                        // Values inside nested objects or arrays are skipped by the depth checks,
                        // as b in {"a":{"b":1}} or the items of {"a":[1,2]}; a repeated name keeps
                        // its last value.
                        if (record != null && intObjects == 1 && intArrays == 1 && strName != null)
                            record[strName] = node.Value;
                        // Cleared after every value so a later value with no name token is not
                        // stored under an old name.
                        strName = null;
                        break;
                }
            }
            return RecordHelper.ToTable(records);
        }
    }
}
