/*
 * Settings page that hosts a swappable sub-view in Body. Because the control is its own
 * DataContext and Body raises PropertyChanged, a binding to Body shows whichever view was assigned
 * last. The navigation buttons and the ListBox each create a fresh CommonSettingView or AboutView,
 * so a sub-view's state is not kept between switches. Leaving the page goes through the static
 * PageNavigate event, which a listener elsewhere handles.
 */
using MouseCrossingUI.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MouseCrossingUI.ViewModels;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils.LogMgr;

namespace MouseCrossingUI.Views
{
    /// <summary>
    /// SetView.xaml 的交互逻辑
    /// </summary>
    public partial class SetView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one subscriber serves every SetView instance; the MidData.Index it receives
        /// selects the target page.
        /// </summary>
        public static event EventHandler<MidData> PageNavigate;
        public event PropertyChangedEventHandler PropertyChanged;
        private object body;

        public object Body
        {
            get => body; set
            {
                body = value;
                RaisePropertyChanged();
            }
        }
        public SetView()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        private void BackToMain(object sender, RoutedEventArgs e)
        {
            // Raised with a null sender and a new MidData carrying only Index 1, so no device data
            // travels back with it.
            PageNavigate(null, new MidData() { Index = 1 });
        }

        private void NavigateToCommon(object sender, RoutedEventArgs e)
        {
            Body = new CommonSettingView();
        }



        private void NavigateToAbout(object sender, RoutedEventArgs e)
        {
            Body = new AboutView();
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Index 0 shows the common settings. Any other index, including -1 when the selection is
        /// cleared, shows the About view.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Lb.SelectedIndex == 0)
            {
                Body = new CommonSettingView();
            }
            else
            {
                Body = new AboutView();
            }
        }
    }
}
