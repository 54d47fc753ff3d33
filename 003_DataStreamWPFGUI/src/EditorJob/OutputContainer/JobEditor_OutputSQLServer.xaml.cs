/*
 * Code-behind for the SQL Server output editor. It keeps a PasswordBox in sync with the rule's
 * UserPassword, which is stored encrypted. When the DataContext changes, the stored value is
 * decrypted into the box. Each edit is encrypted and written back to the rule.
 */
using System.Windows;
using System.Windows.Controls;

using WelmeLio.Core.Encrypt;

using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;

using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputContainer
{
    /// <summary>
    /// Interaction logic for JobEditor_OutputSQLServer.xaml
    /// </summary>
    public partial class JobEditor_OutputSQLServer : UserControl, IJobEditor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JobEditor_OutputSQLServer"/> class.
        /// </summary>
        public JobEditor_OutputSQLServer()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        public JobEditor_OutputSQLServerModel ViewModel => (JobEditor_OutputSQLServerModel)DataContext;
        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        private void Control_Unloaded(object sender, RoutedEventArgs e) => Unloaded -= Control_Unloaded;
        //----------------------------------------------------------------------------
        private void StackPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Setting Password raises PasswordChanged, so the value loaded here is at once
            // re-encrypted and written back to the rule.
            if (ViewModel != null) pwbServerPassword.Password = PasswordHelper.DecryptString(ViewModel.Rule.UserPassword);
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Only encrypted text is kept on the rule; the plain password stays in the
            // PasswordBox.
            if (ViewModel != null) ViewModel.Rule.UserPassword = PasswordHelper.EncryptString(pwbServerPassword.Password);
        }
    }
}
