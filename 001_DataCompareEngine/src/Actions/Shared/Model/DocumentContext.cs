/*
 * Pairs one side's data document with the presenter that shows it, so an action context can hand
 * both out together; both are fixed at construction.
 */
using System.Diagnostics.CodeAnalysis;

using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Document;

namespace DataCompare.Engine.Actions.Shared.Model
{
    public class DocumentContext
    {
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, because this is dual purpose")]
        private readonly DataDocument _document;
        [SuppressMessage("Sonar", "S1104", Justification = "Members are private, because this is dual purpose")]
        private readonly IDataPresenter _presenter;

        public DocumentContext(DataDocument document, IDataPresenter presenter)
        {
            _document = document;
            _presenter = presenter;
        }

        public DataDocument Document => _document;

        public IDataPresenter Presenter => _presenter;
    }
}
