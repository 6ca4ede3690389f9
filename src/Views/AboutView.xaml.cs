using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MouseCrossingUI.Models;
using MouseCrossingUI.ViewModels;
using MouseCrossingUI.Dialogs;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using System.Runtime.CompilerServices;
using LogMgr = MouseCrossingUI.Utils.LogMgr;

namespace MouseCrossingUI.Views
{
    /// <summary>
    /// AboutView.xaml 的交互逻辑
    /// </summary>
    public partial class AboutView : UserControl, INotifyPropertyChanged
    {
        public AboutView()
        {
            InitializeComponent();
            // Because DataContext is the view itself, XAML bindings read the properties declared
            // here and react to PropertyChanged.
            DataContext = this;
        }

        /// <summary>
        /// Each click opens a new, non-modal licence window.
        /// </summary>
        private void NavigateToUser(object sender, MouseButtonEventArgs e)
        {
            UserLicence userLicenceLargeView = new UserLicence(Visibility.Visible);
            userLicenceLargeView.Show();
        }

        private void NavigateToPrivacy(object sender, MouseButtonEventArgs e)
        {
            PrivacyLicence privacyLicenceLargeView = new PrivacyLicence(Visibility.Visible);
            privacyLicenceLargeView.Show();
        }

        private string _softVersion;
        public string SoftVersion
        {
            get { return _softVersion; }
            set
            {
                _softVersion = value;
                RaisePropertyChanged();
            }
        }
        private string _mouseVersion;
        public string MouseVersion
        {
            get { return _mouseVersion; }
            set
            {
                _mouseVersion = value; RaisePropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters raise the right
        /// notification without passing a string.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName]string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        private void AboutView_OnLoaded(object sender, RoutedEventArgs e)
        {
            LogMgr.LoggerManager.WriteInfo("RpcGetSWVersion START");
            var swVersion = CrossingServiceHelper.WhenServiceReadyRunUint(LoadDll.RpcGetSWVersion).ToString("x16");
            ResourceDictionary resourceDictionary = Util.GetCurrentResourceDictionary();

            //format to x.x.xx
            swVersion = swVersion.Substring(swVersion.Length - 4);
            // Only the last four hex digits are kept, and a dot follows every digit except the
            // third, then the trailing dot is trimmed. For example, 0x1203 gives "1203", which
            // becomes "1.2.03".
            var formatted = "";
            for (int i = 0; i < swVersion.Length; i++)
            {
                if (i == 2)
                    formatted += swVersion[i].ToString();
                else
                    formatted += swVersion[i] + ".";
            }
            formatted = formatted.TrimEnd('.');

            SoftVersion = formatted;
            copyrightText.Text = copyrightText.Text.Replace("{0}", resourceDictionary["setting_page_provider"].ToString())
                                                    .Replace("{1}", ConstantParam.COPYRIGHT_BEFORE)
                                                    .Replace("{2}", ConstantParam.COPYRIGHT_AFTER);
            LogMgr.LoggerManager.WriteInfo("RpcGetSWVersion END");
        }

        /// <summary>
        /// Picks the link by the UI culture name: zh-CN gets the Chinese link and every other
        /// culture gets the English one. The link is passed to Process.Start as the file name.
        /// </summary>
        private void UpdateMouse_Click(object sender, RoutedEventArgs e)
        {
            Process p = new Process();
            string lang = Thread.CurrentThread.CurrentUICulture.Name;
            switch (lang)
            {
                case "zh-CN":
                    p.StartInfo.FileName = ConstantParam.MOUSE_CN_UPDATE_URL;
                    break;
                case "en-US":
                default:
                    p.StartInfo.FileName = ConstantParam.MOUSE_EN_UPDATE_URL;
                    break;
            }
            p.Start();
        }

        /// <summary>
        /// Same culture rule as UpdateMouse_Click, applied to the software update links.
        /// </summary>
        private void UpdateSoft_Click(object sender, RoutedEventArgs e)
        {
            Process p = new Process();
            string lang = Thread.CurrentThread.CurrentUICulture.Name;
            switch (lang)
            {
                case "zh-CN":
                    p.StartInfo.FileName = ConstantParam.SOFT_CN_UPDATE_URL;
                    break;
                case "en-US":
                default:
                    p.StartInfo.FileName = ConstantParam.SOFT_EN_UPDATE_URL;
                    break;
            }
            p.Start();
        }
    }
}
