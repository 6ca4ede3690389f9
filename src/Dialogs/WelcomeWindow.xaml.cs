/*
 * First-run consent window. Each licence opens in a separate modeless window with its close button
 * shown. Agreeing records consent and opens the main window, and disagreeing shuts the application
 * down.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;

namespace MouseCrossingUI.Dialogs
{
    /// <summary>
    /// Asks for consent to the user agreement and privacy statement; shown until the user agrees.
    /// </summary>
    public partial class WelcomeWindow : Window
    {
        public WelcomeWindow()
        {
            InitializeComponent();
        }

        private void NavigateToUser(object sender, MouseButtonEventArgs e)
        {
            new UserLicence(Visibility.Visible).Show();
        }

        private void NavigateToPrivacy(object sender, MouseButtonEventArgs e)
        {
            new PrivacyLicence(Visibility.Visible).Show();
        }

        private void Agree_Click(object sender, RoutedEventArgs e)
        {
            // Writes HasGranted "true" under a key of the current user, creating the key if
            // needed. RpcSetPrivacy(true) then goes through the service gate, which skips the call
            // when the service isn't ready, and MainWindow replaces this window.
            var key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Galvorio\\MouseCrossing");
            key.SetValue("HasGranted", "true");
            CrossingServiceHelper.WhenServiceReadyRun(LoadDll.RpcSetPrivacy, true);
            new MainWindow().Show();
            Close();
        }

        private void Disagree_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
