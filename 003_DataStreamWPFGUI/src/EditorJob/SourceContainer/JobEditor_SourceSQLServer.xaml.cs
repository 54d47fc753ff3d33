/*
 * Code-behind for the SQL Server source editor; it moves the password between the PasswordBox and
 * the rule by hand, decrypting when a model is attached and encrypting on each change.
 */
using System.Windows;
using System.Windows.Controls;
using DataStream.Engine.Job.Rules;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.Encrypt;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
    /// <summary>
    /// Interaction logic for JobEditor_SourceSQLServer.xaml
    /// </summary>
    public partial class JobEditor_SourceSQLServer : UserControl, IJobEditor
    {
        public JobEditor_SourceSQLServer()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        public JobEditor_SourceSQLServerModel ViewModel => (JobEditor_SourceSQLServerModel)DataContext;

        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= Control_Unloaded;
        }

        /// <summary>
        /// Runs when the model is attached; the null check skips the load when DataContext is
        /// cleared.
        /// </summary>
        private void StackPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The rule keeps the password encrypted, as the SQL Server output does.
            if (ViewModel != null) pwbServerPassword.Password = PasswordHelper.DecryptString(ViewModel.Rule.UserPassword);
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so each change writes the encrypted text back to
        /// the rule here.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null) ViewModel.Rule.UserPassword = PasswordHelper.EncryptString(pwbServerPassword.Password);
        }
    }
}
