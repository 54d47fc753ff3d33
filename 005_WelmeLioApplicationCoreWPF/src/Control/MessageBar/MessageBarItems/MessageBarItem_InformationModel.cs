/*
 * A message bar item that carries a single text message, which a view can bind to and which
 * notifies when changed.
 */
using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Interface;
using WelmeLio.ApplicationCore.WPF.Control.MessageBar.Model;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.Extensions;

namespace WelmeLio.ApplicationCore.WPF.Control.MessageBar.MessageBarItems
{
    public class MessageBarItem_InformationModel : MessageBarItemModel, IMessageBarItem
    {
        // All Member Variables for MessageBarItem_InformationModel
        private string _message;
        
        public MessageBarItem_InformationModel(string message)
        {
            // Assigns the field directly, so no change notification is raised during construction.
            _message = message;
        }

        protected override void DisposeObject()
        {
            // Dispose of your objects here, this is called before base.Dispose()
            
            base.DisposeObject();
        }
        
		public string Message 
		{
			get { return _message; }
			// SetAndNotify updates the field and raises change notification for bindings on
			// Message.
			set { this.SetAndNotify(ref _message, value); }
		}
    }
}
