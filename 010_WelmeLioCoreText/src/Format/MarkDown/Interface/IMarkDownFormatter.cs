/*
 * Pairs SetTarget, which takes a TextWriter, with Format, which takes a sequence of
 * MarkDownElement values, and exposes a read-only integer OutputPosition.
 */
using WelmeLio.Core.Text.Format.MarkDown.Elements;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.Text.Format.MarkDown.Interface;

public interface IMarkDownFormatter
{
    int OutputPosition
    {
        get;
    }

    void SetTarget(TextWriter textWriter);
    void Format(IEnumerable<MarkDownElement> elements);
}
