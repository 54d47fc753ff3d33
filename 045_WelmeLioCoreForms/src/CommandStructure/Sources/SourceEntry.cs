/*
 * Base for each object that ties a source, a control or a key, to a command type. It stores the
 * owning collection, the source, the command type, optional parameters and an optional
 * initialization delegate. Subclasses attach ClickHandler and Control_Disposed to their control's
 * events in Bind and detach them in UnBind. A click becomes a Broker.Execute call with this entry,
 * and disposal removes the entry from its collection.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    /// <summary>
    ///     Base source entry to allow handling for a command source.
    /// </summary>
    /// <typeparam name="TSource">Type of the source control.</typeparam>
    internal abstract class SourceEntry<TSource> : ISourceEntry
    {
        #region Private Variable [1]

        private readonly ISourceEntryCollection _scParent;
        private readonly TSource _tSource;

        private readonly Type _typCommand;

        /// <summary>
        /// Optional parameters for the command; null until a caller or subclass sets them.
        /// </summary>
        private object[] _aobjParams;

        private readonly InitializeCommandDelegate _delInitialize;

        #endregion

        #region Constructor [1]

        protected SourceEntry(ISourceEntryCollection scParent, TSource tSource, Type typCommand, InitializeCommandDelegate delInitialize)
        {
            _typCommand = typCommand;
            _tSource = tSource;
            _scParent = scParent;
            _delInitialize = delInitialize;
        }

        #endregion

        public TSource Source => _tSource;

        #region Implementation of ISourceEntry [2]

        /// <summary>
        /// The explicit implementation exposes the source as object, while the public Source keeps
        /// its exact type.
        /// </summary>
        object ISourceEntry.Source => _tSource;

        public Type CommandType => _typCommand;

        public object[] Params
        {
            set => _aobjParams = value;
            get => _aobjParams;
        }

        #endregion

        public abstract bool Enabled
        {
            set;
            get;
        }

        public abstract bool Checked
        {
            set;
            get;
        }

        protected ISourceEntryCollection Parent => _scParent;

        public abstract void Bind();

        public abstract void UnBind();

        #region Protect Method [2]

        protected void ClickHandler(object sender, EventArgs e)
        {
            Parent.Broker.Execute(this);
        }

        protected void Control_Disposed(object sender, EventArgs e)
        {
            Parent.Remove(this);
        }

        #endregion

        #region Implementation of ISourceEntry

        public void InitializeCommand(ICommand tpyCommand)
        {
            // Without a delegate, the command is left as created.
            _delInitialize?.Invoke(tpyCommand);
        }

        #endregion
    }
}
