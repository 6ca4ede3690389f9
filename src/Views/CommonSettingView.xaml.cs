/*
 * Settings page code-behind: the constructor selects the language entry from the thread's UI
 * culture, and on load the two toggles are filled from the service's auto-start flag (read through
 * CrossingServiceHelper) and the saved AutoUpgrade setting. Each toggle click writes its new state
 * straight back, to the service or to application settings. Changing the language entry switches
 * the UI language and stores a locale ID in the current user's registry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using Microsoft.Win32;
using MouseCrossingUI.Properties;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Utils.LogMgr;

namespace MouseCrossingUI.Views
{
    /// <summary>
    /// CommonSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class CommonSettingView : UserControl
    {
        public CommonSettingView()
        {
            InitializeComponent();
            LanguageInit();
        }

        /// <summary>
        /// 语言初始化
        /// </summary>
        public void LanguageInit()
        {
            // Only "zh-CN" and "en-US" are mapped; index 0 is Chinese and 1 is English, the same
            // indices later passed to Util.SetSoftCurrentLanguage. Any other culture leaves the
            // selection untouched.
            var current_language = Thread.CurrentThread.CurrentUICulture.Name;
            switch (current_language)
            {
                case "zh-CN":
                    this.LanguageSelected.SelectedIndex = 0;
                    break;
                case "en-US":
                    this.LanguageSelected.SelectedIndex = 1;
                    break;
                default:
                    break;
            }
        }

        private void CommonSettingView_OnLoaded(object sender, RoutedEventArgs e)
        {
            //获取服务的开机自启标志
            var auto_start = CrossingServiceHelper.WhenServiceReadyRunBool(LoadDll.RpcGetAutoStartFlag);
            LoggerManager.WriteInfo($"CURRENT SERVICE AUTO START {auto_start}");
            if (auto_start)
            {
                AutoBootBtn.IsChecked = true;
            }
            else
            {
                AutoBootBtn.IsChecked = false;
            }         
            AutoUpgradeBtn.IsChecked = Settings.Default.AutoUpgrade;
        }

        /// <summary>
        /// Sends the toggle's new state to the service through the same ready-wait helper used when
        /// loading.
        /// </summary>
        private void AutoBootBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (AutoBootBtn.IsChecked.Value)
            {
                LoggerManager.WriteInfo("CURRENT SERVICE AUTO START SET TRUE");
                CrossingServiceHelper.WhenServiceReadyRun(LoadDll.RpcSetAutoStartFlag, true);
            }
            else
            {
                LoggerManager.WriteInfo("CURRENT SERVICE AUTO START SET FALSE");
                CrossingServiceHelper.WhenServiceReadyRun(LoadDll.RpcSetAutoStartFlag, false);
            }
        }


        private void AutoUpgradeBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (AutoUpgradeBtn.IsChecked.Value)
            {
                Settings.Default.AutoUpgrade = true;
                // Saving immediately keeps the choice across restarts, since nothing else here
                // persists settings.
                Settings.Default.Save();
            }
            else
            {
                Settings.Default.AutoUpgrade = false;
                Settings.Default.Save();
            }

        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)

        {
            // Opened writable; if the key does not exist this is null, which is why every registry
            // call below uses ?. and each exit path closes it.
            var languageKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Galvorio\\MouseCrossing", true);
            var dictionary = Util.GetCurrentResourceDictionary();
            ComboBoxItem item = (sender as ComboBox).SelectedItem as ComboBoxItem;
            if (item.Content==null)
            {
                languageKey?.Close();
                return;
            }
            // Matching on displayed text against the current resource strings means item text must
            // come from the active dictionary; 2052 and 1033 are the Windows locale IDs for zh-CN
            // and en-US.
            if (item.Content.ToString()== dictionary["chinese_language"].ToString())
            {
                Util.SetSoftCurrentLanguage(0);
                languageKey?.SetValue("MouseCrossingUI_Language", "2052");

            }
            if (item.Content.ToString() == dictionary["english_language"].ToString())
            {
                Util.SetSoftCurrentLanguage(1);
                languageKey?.SetValue("MouseCrossingUI_Language", "1033");
            }
            languageKey?.Close();

        }
    }
}
