/*
 * A string-keyed bag of object values that drops any entry set to null, because it passes
 * bRemoveEmpty as true to ValueBagBase.
 */
using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    public class NameValueBagObject : ValueBagBase<string, object>
    {
        public NameValueBagObject()
            : base(true)
        {
        }

        public NameValueBagObject(NameValueBagObject valueBagCopy)
            : base(true, valueBagCopy)
        {
        }
    }
}
