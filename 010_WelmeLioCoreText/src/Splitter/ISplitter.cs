/*
 * Contract for breaking one source string into a sequence of parts.
 */
using System.Collections.Generic;






namespace WelmeLio.Core.Text.Splitter {
   public interface ISplitter {
      IEnumerable<string> Split(string strSource);
   }
}
