/*
 * Contract for a token with an identifier, a length, an enabled flag and a reset.
 */
using System;

namespace WelmeLio.Core.Text.TokenParser {
   interface IToken<TID> {
      TID ID { get; }
      Int32 Length { get; }
      Boolean Enabled { get; set; }

      void Reset();
   }
}
