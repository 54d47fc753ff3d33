/*
 * Bit flags for path parts, where Full is Path | Name (1 | 2 = 3).
 */
using System;

namespace DataCompare.Engine.Document.Constant
{

    [Flags]
    public enum PathPart
    {

        None = 0,

        Path = 1,

        Name = 2,

        Full = 3

    }

}
