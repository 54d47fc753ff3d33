/*
 * Adds and removes Windows Forms data bindings for a CommandBroker. It attaches its own handlers
 * to each new binding's Format, Parse and BindingComplete events, and detaches them before that
 * binding is removed.
 */
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.PropertyCapture
{
    public class BindingMonitor
    {
        private readonly CommandBroker _cmdBroker;

        public BindingMonitor(CommandBroker cmdBroker)
        {
            _cmdBroker = cmdBroker;
        }

        public CommandBroker CmdBroker => _cmdBroker;

        public void AddBinding(Control cntrView, string propertyName, object dataSource, string dataMember)
        {
            // Formatting is enabled, and the data source is written only when the control
            // validates, not on every change.
            Binding transBinding = cntrView.DataBindings.Add(propertyName, dataSource, dataMember, true, DataSourceUpdateMode.OnValidation);

            transBinding.Format += BindMonitor_Format;
            transBinding.Parse += BindMonitor_Parse;
            transBinding.BindingComplete += BindMonitor_BindingComplete;
        }

        public void RemoveBinding(Control cntrView, string propertyName)
        {
            // The binding is found by the bound property name; if the control has no such binding,
            // nothing happens.
            Binding transBinding = cntrView.DataBindings[propertyName];

            if (transBinding != null)
            {
                transBinding.Format -= BindMonitor_Format;
                transBinding.Parse -= BindMonitor_Parse;
                transBinding.BindingComplete -= BindMonitor_BindingComplete;

                cntrView.DataBindings.Remove(transBinding);
            }
        }

        #region Binding Event Redirection

        private void BindMonitor_Format(object sender, ConvertEventArgs e)
        {
        }

        private void BindMonitor_Parse(object sender, ConvertEventArgs e)
        {
        }

        private void BindMonitor_BindingComplete(object sender, BindingCompleteEventArgs e)
        {
        }

        #endregion
    }
}
