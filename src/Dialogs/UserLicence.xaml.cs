/*
 * Shows an agreement text in its own window, with title and body taken from language dictionary
 * keys; PrivacyLicence passes its own keys through the protected constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace MouseCrossingUI.Dialogs
{
    /// <summary>
    /// The user agreement; closeVisibility shows or hides its close button.
    /// </summary>
    public partial class UserLicence : Window
    {
        public UserLicence(Visibility closeVisibility) : this("user_licence_title", "user_licence_text", closeVisibility)
        {
        }

        protected UserLicence(string titleKey, string textKey, Visibility closeVisibility)
        {
            InitializeComponent();
            // Resource references, unlike copied strings, follow a language dictionary swap while
            // the window is open.
            SetResourceReference(TitleProperty, titleKey);
            LicenceText.SetResourceReference(TextBlock.TextProperty, textKey);
            CloseButton.Visibility = closeVisibility;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
