using System.Windows;
using MouseCrossingUI.Utils;

namespace MouseCrossingUI.Dialogs
{
    /// <summary>
    /// The program's modal message dialog. Closing it without the button gives IsYes false.
    /// </summary>
    public partial class MyMessageBox : Window
    {
        private readonly MyMessageResult result = new MyMessageResult();

        public MyMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the dictionary text of contextType; an argument fills its {0}.
        /// </summary>
        public MyMessageResult ShowDialog(string argument, MessageBoxContextType contextType, MessageBoxButton button)
        {
            var dictionary = Util.GetCurrentResourceDictionary();
            ContentText.Text = string.Format(dictionary[contextType.ToString()].ToString(), argument);
            switch (button)
            {
                case MessageBoxButton.None:
                    ConfirmButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OK:
                    ConfirmButton.Content = dictionary["dialog_ok"];
                    break;
                case MessageBoxButton.NoService:
                    ConfirmButton.Content = dictionary["dialog_retry"];
                    break;
            }
            ShowDialog();
            return result;
        }

        /// <summary>
        /// Shows the given text with an OK button.
        /// </summary>
        public static MyMessageResult ShowDialog(string text)
        {
            var messageBox = new MyMessageBox();
            messageBox.ContentText.Text = text;
            messageBox.ConfirmButton.Content = Util.GetCurrentResourceDictionary()["dialog_ok"];
            messageBox.ShowDialog();
            return messageBox.result;
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            result.IsYes = true;
            Close();
        }
    }
}
