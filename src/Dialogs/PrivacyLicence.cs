using System.Windows;

namespace MouseCrossingUI.Dialogs
{
    /// <summary>
    /// The privacy statement, in the same window as the user agreement.
    /// </summary>
    public class PrivacyLicence : UserLicence
    {
        public PrivacyLicence(Visibility closeVisibility) : base("privacy_licence_title", "privacy_licence_text", closeVisibility)
        {
        }
    }
}
