using WelmeLio.Core.Text.Format.MarkDown.Constant;

namespace WelmeLio.Core.Text.Format.MarkDown.Mapper
{
    #region Class
    /// <summary>Maps markdown block facts to the shared tag identifiers.</summary>
    /// <remarks>Block facts such as a heading level or list style are combined with the node kind to produce a tag identifier for open tags.</remarks>
    public static class MarkDownTagMapper
    {
        #region Methods
        /// <summary>Returns the heading tag for a heading level.</summary>
        public static TagID Heading(int level)
        {
            // Levels outside 1 to 6, including zero and negative values, map to Header1. Because
            // of this, HeadingLevel(Heading(7)) is 1, not 7.
            switch (level)
            {
                case 1: return TagID.Header1;
                case 2: return TagID.Header2;
                case 3: return TagID.Header3;
                case 4: return TagID.Header4;
                case 5: return TagID.Header5;
                case 6: return TagID.Header6;
                default: return TagID.Header1;
            }
        }

        /// <summary>Returns the level of a heading tag, or zero when the tag is not a heading.</summary>
        public static int HeadingLevel(TagID tag)
        {
            switch (tag)
            {
                case TagID.Header1: return 1;
                case TagID.Header2: return 2;
                case TagID.Header3: return 3;
                case TagID.Header4: return 4;
                case TagID.Header5: return 5;
                case TagID.Header6: return 6;
                // Zero is the marker for "not a heading", which IsHeading relies on, so no heading
                // may ever map to zero.
                default: return 0;
            }
        }

        /// <summary>Indicates whether a tag is a heading tag.</summary>
        public static bool IsHeading(TagID tag)
        {
            return HeadingLevel(tag) > 0;
        }

        /// <summary>Returns the list tag for an ordered or task list.</summary>
        public static TagID List(bool ordered, bool task)
        {
            // A task list takes precedence over ordered, so List(true, true) gives TaskList and
            // the ordered flag is ignored.
            if (task) { return TagID.TaskList; }
            if (ordered) { return TagID.OrderedList; }
            return TagID.BulletList;
        }

        /// <summary>Indicates whether a tag is a list tag.</summary>
        public static bool IsList(TagID tag)
        {
            if (tag == TagID.BulletList) { return true; }
            if (tag == TagID.OrderedList) { return true; }
            if (tag == TagID.TaskList) { return true; }
            return false;
        }

        /// <summary>Indicates whether a tag is a list item tag.</summary>
        public static bool IsItem(TagID tag)
        {
            if (tag == TagID.ListItem) { return true; }
            if (tag == TagID.TaskItem) { return true; }
            if (tag == TagID.TaskItemDone) { return true; }
            return false;
        }

        /// <summary>Returns the list item tag for a task checkbox mark (<c>"x"</c>, <c>" "</c>, or empty).</summary>
        public static TagID Item(string check)
        {
            // Only a lowercase "x" counts as done. "X" and any other mark, including null, fall
            // through to a plain ListItem.
            if (check == "x") { return TagID.TaskItemDone; }
            if (check == " ") { return TagID.TaskItem; }
            return TagID.ListItem;
        }

        /// <summary>Returns the checkbox mark for a task list item tag, or empty for a plain list item.</summary>
        public static string Check(TagID tag)
        {
            // This is the inverse of Item for the three item tags. Any tag that is not a task
            // item, including non-list tags, yields the empty mark.
            if (tag == TagID.TaskItemDone) { return "x"; }
            if (tag == TagID.TaskItem) { return " "; }
            return string.Empty;
        }
        #endregion
    }
    #endregion
}
