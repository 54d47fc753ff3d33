/*
 * Checks by pattern alone whether a piece of text has the shape of a link, image, fenced code
 * block or table, with IsSection dispatching on the tag and any other tag giving false. The
 * edit-kind overload first maps the kind to its opening tag through
 * MarkDownEditKindMapper.OpenTag.
 */
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Editing.Mapper;
using System;

namespace WelmeLio.Core.Text.Format.MarkDown.Editing
{
    public static class MarkDownSectionText
    {
        public static bool IsSection(string text, TagID tag)
        {
            switch (tag)
            {
                case TagID.Link: return IsLink(text);
                case TagID.Image: return IsImage(text);
                case TagID.CodeBlock: return IsCodeBlock(text);
                case TagID.Table: return IsTable(text);
                default: return false;
            }
        }

        public static bool IsSection(string text, MarkDownEditKind kind)
        {
            return IsSection(text, MarkDownEditKindMapper.OpenTag(kind));
        }

        private static bool IsLink(string text)
        {
            string trimmed = (text ?? string.Empty).Trim();
            // Needs a leading '[', the first ']' followed at once by '(', and a ')' at the end, so
            // "[a](b)" passes and "[a] (b)" does not.
            if (trimmed.Length < 4 || trimmed[0] != '[') return false;
            int close = trimmed.IndexOf(']');
            if (close < 1 || close + 1 >= trimmed.Length || trimmed[close + 1] != '(') return false;
            return trimmed[trimmed.Length - 1] == ')';
        }

        private static bool IsImage(string text)
        {
            string trimmed = (text ?? string.Empty).Trim();
            if (!trimmed.StartsWith("!", StringComparison.Ordinal)) return false;
            // IsLink trims again, so a space between '!' and '[' is accepted.
            return IsLink(trimmed.Substring(1));
        }

        private static bool IsCodeBlock(string text)
        {
            string trimmed = (text ?? string.Empty).Trim();
            // Six characters is the least that can hold two runs of three.
            if (trimmed.Length < 6) return false;
            char mark = trimmed[0];
            if (mark != '`' && mark != '~') return false;
            int markLength = 0;
            while (markLength < trimmed.Length && trimmed[markLength] == mark) markLength++;
            if (markLength < 3) return false;
            int closingStart = trimmed.Length - 1;
            int closingLength = 0;
            // Counts the run of the same mark at the end of the text.
            while (closingStart >= 0 && trimmed[closingStart] == mark) { closingLength++; closingStart--; }
            if (closingLength < markLength) return false;
            // The closing run must not reach into the opening run: "```x```" passes with
            // closingStart 3, while six backticks alone give -1 and fail.
            return closingStart >= markLength;
        }

        /// <summary>
        /// Every non-blank line carries a pipe, so a single header row also counts as a table.
        /// </summary>
        private static bool IsTable(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('|') < 0) return false;
            // All line endings become \n before splitting, and blank lines are skipped.
            string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split(new char[] { '\n' });
            bool sawContent = false;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0) continue;
                if (line.IndexOf('|') < 0) return false;
                sawContent = true;
            }
            return sawContent;
        }
    }
}
