/*
 * Hosts the application's single page area and switches its content in response to navigation
 * requests. Each page type raises a static PageNavigate event carrying a MidData, and Navigate
 * maps its Index (0 to 5) to a view. Navigate also sets the shared LoadDll state and the title bar
 * look for that view. On load, the window picks its first page from a setting and the device list.
 * On close, it unregisters service events and ends the process. Activation and deactivation dim or
 * restore parts of the title bar.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.Views;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Environment = System.Environment;
using Window = System.Windows.Window;

namespace MouseCrossingUI
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        public static readonly object objLock = new object();

        /// <summary>
        /// Static handle to this window, assigned in the constructor right after the shared
        /// MainView is created.
        /// </summary>
        public static MainWindow Current;

        private object body;

        /// <summary>
        /// The view shown in the content area; the setter raises PropertyChanged so bindings
        /// through the DataContext set in the constructor pick up the new page.
        /// </summary>
        public object Body
        {
            get { return body; }
            set
            {
                body = value;
                RaisePropertyChanged("Body");
            }
        }

        private string headTitle;

        /// <summary>
        /// Cleared to null by navigation cases 0 and 2 and on no other path here, so other pages
        /// keep whatever title was last set.
        /// </summary>
        public string HeadTitle
        {
            get { return headTitle; }
            set
            {
                headTitle = value;
                RaisePropertyChanged("HeadTitle");
            }
        }

        public MainWindow()
        {
            InitializeComponent();
            // PageNavigate is static on each of these types, so the handlers are wired before any
            // page exists and requests from any instance reach Navigate.
            IndexView.PageNavigate += Navigate;
            DeviceListView.PageNavigate += Navigate;
            ShortCutView.PageNavigate += Navigate;
            MainView.PageNavigate += Navigate;
            LayoutCanvas.PageNavigate += Navigate;
            AddDeviceView.PageNavigate += Navigate;
            LoadDll.PageNavigate += Navigate;
            SetView.PageNavigate += Navigate;
            // Created once and reused by navigation case 2 and by the load logic, so its state
            // carries over between visits, unlike pages that are constructed anew.
            MainView = new MainView();
            Current = this;
            BtnExit.Click += (s, e) => { Close(); };
            BtnMin.Click += (s, e) => { WindowState = WindowState.Minimized; };
            // Sender is null because the request comes from the title bar; Index 5 shows SetView.
            BtnAbout.Click += (s, e) => { Navigate(null, new MidData {Index = 5}); };
            HeadPanel.MouseMove += (s, e) =>
            {
                // DragMove needs the left button held down, so the check keeps plain mouse
                // movement from starting a drag.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            };
            DataContext = this;
        }

        /// <summary>
        /// Navigate cases 0 and 1 build fresh IndexView and DeviceListView objects rather than
        /// these singletons, while case 4 shows the AddDeviceView singleton.
        /// </summary>
        public static IndexView IndexView
        {
            get { return SingletonFactory<IndexView>.GetInstance(); }
        }

        public static DeviceListView DeviceListView
        {
            get { return SingletonFactory<DeviceListView>.GetInstance(); }
        }

        public static MainView MainView { get; set; }

        public static AddDeviceView AddDeviceView
        {
            get { return SingletonFactory<AddDeviceView>.GetInstance(); }
        }

        private MidData Data;

        /// <summary>
        /// Chooses the page from midData.Index. It records that index in LoadDll.Index, sets Body,
        /// and adjusts the About button and title background. An unmatched index leaves everything
        /// unchanged.
        /// </summary>
        private void Navigate(object e, MidData midData)
        {
            try
            {
                // Invoke runs the switch synchronously on the UI thread, so pages may raise
                // PageNavigate from any thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    switch (midData.Index)
                    {
                        case 0:
                            LoadDll.Index = 0;
                            Body = new IndexView();
                            HeadTitle = null;
                            BtnAbout.Visibility = Visibility.Collapsed;
                            TitleLeft.Background = new SolidColorBrush(Colors.Transparent);
                            break;
                        case 1:
                            LoadDll.Index = 1;
                            Body = new DeviceListView();
                            BtnAbout.Visibility = Visibility.Visible;
                            TitleLeft.Background = new SolidColorBrush(Colors.Transparent);

                            break;
                        case 2:
                            LoadDll.Index = 2;
                            // The same MidData goes to LoadDll, the Data field and MainView before
                            // MainView becomes the Body, so the page already has its device when
                            // shown.
                            LoadDll.midData = midData;
                            Data = midData;
                            MainView.midData = midData;
                            Body = MainView;

                            BtnAbout.Visibility = Visibility.Collapsed;
                            HeadTitle = null;
                            TitleLeft.Background = new SolidColorBrush(Colors.Transparent);

                            break;
                        case 3:
                            LoadDll.Index = 3;
                            Body = new ShortCutView(midData);
                            TitleLeft.Background = new SolidColorBrush(Colors.Transparent);

                            break;
                        case 4:
                            // 添加设备
                            LoadDll.Index = 4;
                            // The shared instance becomes Body before its midData is replaced, so
                            // it is briefly shown with the previous request's data.
                            Body = AddDeviceView;
                            AddDeviceView.midData = midData;
                            TitleLeft.Background = new SolidColorBrush(Colors.Transparent);

                            break;
                        case 5:
                            // 设置
                            LoadDll.Index = 5;
                            // Opaque white here matches the colour MainWindow_OnActivated picks
                            // for SetView.
                            Body = new SetView();
                            TitleLeft.Background =
                                new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

                            break;

                        default:
                            break;
                    }
                }));
            }
            catch (Exception ex)
            {
                // Logged, then rethrown so the caller still sees the failure.
                LoggerManager.WriteInfo("PageNavigate failure " + ex.Message);
                throw;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters pass explicit names; if the argument is omitted, CallerMemberName supplies the
        /// calling member's name.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, args);
        }

        /// <summary>
        /// Picks the first page. First-use mode shows IndexView. No devices opens the device list.
        /// Exactly one online screen device that needs no upgrade opens MainView directly. Every
        /// other case opens the device list.
        /// </summary>
        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadDll.midData = new MidData();
            LoadDll.Index = 0;
            if (Properties.Settings.Default.IsGreenHand)
            {
                Body = new IndexView();
                BtnAbout.Visibility = Visibility.Collapsed;
                return;
            }

            // The cast expects the helper to return a DeviceInfo array or null.
            var deviceList = (DeviceInfo[]) CrossingServiceHelper.WhenServiceReadyRunObject(GetData.GetDeviceList);
            if (deviceList == null || deviceList.Length == 0)
            {
                LoadDll.Index = 1;
                Body = new DeviceListView();
                BtnAbout.Visibility = Visibility.Visible;
                return;
            }

            var count = 0;
            var index = 0;
            // Counts online devices of the three screen types; index ends on the last match. For
            // example, [offline 标准双屏, online 轻量右屏] gives count 1 and index 1.
            for (var i = 0; i < deviceList.Length; i++)
            {
                var deviceType = deviceList[i].deviceType;
                var online = deviceList[i].onlineStatus;
                if (deviceType == PermissionDevice.标准双屏 ||
                    deviceType == PermissionDevice.轻量左屏 ||
                    deviceType == PermissionDevice.轻量右屏)
                {
                    if (online)
                    {
                        count++;
                        index = i;
                    }
                }
            }

            // Queried even when count is not 1; with no matching online device, index stays 0 and
            // the first entry is checked.
            var isNeedUpgrade =
                CrossingServiceHelper.WhenServiceReadyRunBool(LoadDll.RpcNeedUpgrade, deviceList[index].deviceId);
            // True only for 轻量左屏; passed to the dialog check in the upgrade branch.
            bool isMain = deviceList[index].deviceType == PermissionDevice.轻量左屏;
            LoggerManager.WriteInfo($"isNeedUpgrade:{isNeedUpgrade} deviceid:{deviceList[index].deviceId}");
            if (count != 1)
            {
                LoadDll.Index = 1;
                Body = new DeviceListView();
                BtnAbout.Visibility = Visibility.Visible;
            }
            else
            {
                if (isNeedUpgrade == false)
                {
                    LoadDll.Index = 2;
                    var data = new MidData
                    {
                        Index = 2,
                        DeviceInfo = deviceList[index]
                    };
                    LoadDll.midData = data;
                    Data = data;
                    MainView.midData = data;
                    // Marks that MainView was opened directly because exactly one qualifying
                    // device was online.
                    MainView.OnlyOneDevice = true;
                    BtnAbout.Visibility = Visibility.Collapsed;
                    Body = MainView;
                }
                else
                {
                    LoadDll.Index = 1;
                    Body = new DeviceListView();
                    BtnAbout.Visibility = Visibility.Visible;
                    Util.IsCanCrossShowDialog(isMain); //检测是否处于穿屏状态
                }
            }
        }

        private void MainWindow_OnClosed(object sender, EventArgs e)
        {
            LoggerManager.WriteInfo("<<<==================================End==");
            try
            {
                LoggerManager.WriteInfo("RpcUnregisterEvent START");
                LoadDll.RpcUnregisterEvent();
                LoggerManager.WriteInfo("RpcUnregisterEvent END");
                // Shutdown is followed by Environment.Exit(0) to end the process with exit code 0.
                Application.Current.Shutdown();
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // Errors while unregistering are written to the console.
                Console.WriteLine(ex);
            }
        }

        private void MainWindow_OnActivated(object sender, EventArgs e)
        {
            // Before any page is set there is nothing to restyle.
            if (body == null)
            {
                return;
            }

            // Decides by comparing body.ToString() with SetView's full type name; a match gets
            // white, and any other text gets the light grey background.
            if (body.ToString() == "MouseCrossingUI.Views.SetView")
                TitleLeft.Background =
                    new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            else
                TitleLeft.Background =
                    new SolidColorBrush((Color) ColorConverter.ConvertFromString("#F5F6F8"));
            // Resets all three opacities, undoing either branch of MainWindow_OnDeactivated.
            TitleLeft.Opacity = 1;
            icontext.Opacity = 1;
            rightpanel.Opacity = 1;
        }

        private void MainWindow_OnDeactivated(object sender, EventArgs e)
        {
            if (body == null)
            {
                return;
            }

            // For the settings page, the title background stays white and only the icon text and
            // right panel dim. Other pages instead turn the background WhiteSmoke and dim
            // TitleLeft.
            if (body.ToString() == "MouseCrossingUI.Views.SetView")
            {
                icontext.Opacity = 0.4;
                rightpanel.Opacity = 0.4;
            }
            else
            {
                TitleLeft.Background =
                    new SolidColorBrush(Colors.WhiteSmoke);
                TitleLeft.Opacity = 0.4;
            }
        }
    }
}
