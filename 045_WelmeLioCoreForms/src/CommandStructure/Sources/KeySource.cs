/*
 * A command source for a keyboard key rather than a control. Its enabled state lives in a field,
 * it never reports checked, and Bind and UnBind have no events to attach.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    internal class KeySource : SourceEntry<Keys>
    {
        #region Private Variable [1]

        /// <summary>
        /// Starts enabled, and only the Enabled setter changes it.
        /// </summary>
        private bool _bEnabled = true;

        #endregion

        #region Constructor [1]

        public KeySource(ISourceEntryCollection scParent, Keys keySource, Type typCommand, InitializeCommandDelegate delInitialize) : base(scParent, keySource, typCommand, delInitialize)
        {
        }

        #endregion

        public override bool Enabled
        {
            get => _bEnabled;
            set => _bEnabled = value;
        }

        public override bool Checked
        {
            set { }
            get => false;
        }

        public override void Bind()
        {
        }

        public override void UnBind()
        {
        }
    }
}
