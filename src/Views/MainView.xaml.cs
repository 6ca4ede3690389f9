/*
 * Drives the per-device page of a WPF control that shows whether the mouse crossing and synergy
 * features are on for one device. It turns toggle clicks into service calls and swaps the bound
 * StatusRegion between a crossing-off view and a layout canvas. It also reacts to string events
 * raised by LoadDll, marshalling each onto the UI dispatcher. A looping frame animation on RectDis
 * stands in for RefreshButton while a refresh runs, and a 30-second DispatcherTimer or a
 * HostUpdate event restores the button. Device state comes from an unmanaged buffer that
 * ReloadService fills and copies into deviceList, and later clicks read that cache.
 */
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Utils.LogMgr;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Timer = System.Timers.Timer;

namespace MouseCrossingUI.Views
{
    public partial class MainView : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Sets the static Current to this instance and subscribes to LoadDll.DataSend. It builds
        /// two 200-interval UITimers whose handlers send the cross or synergy flag to the service
        /// for _deviceId, reading the flag fields when the handler runs.
        /// </summary>
        public MainView()
        {
            this.InitializeComponent();
            Current = this;
            // Bindings in the XAML resolve against this control's own properties, such as
            // StatusRegion, DeviceName and MouseVersion.
            DataContext = this;
            // DataSend can fire off the UI thread, which is why each branch of DataReceive goes
            // through the dispatcher.
            MouseCrossingUI.Utils.LoadDll.DataSend += new System.EventHandler<string>(this.DataReceive);
            NavigateRegion("CrossingOff");
            CrossTimer = new UITimer(200, (s, e) =>
            {
                CrossingServiceHelper.WhenServiceReadyRun(
    LoadDll.RpcEnableCross, _deviceId, CrossBtnValue);
                LoggerManager.WriteInfo($"UIInvokeCrossEnable CrossEnable {CrossBtnValue}");
            });
            SynergyTimer = new UITimer(200, (s, e) =>
            {
                CrossingServiceHelper.WhenServiceReadyRun(
    LoadDll.RpcEnableSynergy, _deviceId, SynergyBtnValue);
                LoggerManager.WriteInfo($"UIInvokeSynergyEnable SynergyEnable {SynergyBtnValue}");
            });
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// With CallerMemberName, setters that call this with no argument report their own property
        /// name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        private Visibility _shortCutVisibility;
        
        public Visibility ShortCutVisibility
        {
            get => _shortCutVisibility;
            set
            {
                _shortCutVisibility = value;
                OnPropertyChanged();
            }
        }
        
        private object _statusRegion;
        
        /// <summary>
        /// Holds the view shown in the status area: the shared CrossingOffView or a fresh
        /// LayoutCanvas, set only by NavigateRegion.
        /// </summary>
        public object StatusRegion
        {
            get => _statusRegion;
            set
            {
                _statusRegion = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Points to the most recently constructed MainView.
        /// </summary>
        public static MainView Current;

        
        private MouseCrossingUI.Models.HostInfo[] HostList = new MouseCrossingUI.Models.HostInfo[4];

        
        private bool isHasFocus;
        
        private string deviceName;
        
        private string _mouseVersion;
        
        private uint _deviceId;
        
        private int _deviceType;
        

        
        /// <summary>
        /// Static and raised with a null sender; callers set midData.Index first, to 1 or 3 in this
        /// class, so the handler can read which page to show.
        /// </summary>
        public static event EventHandler<MouseCrossingUI.Models.MidData> PageNavigate;

        
        /// <summary>
        /// Supplies the device this page shows; Init, NavigateRegion and the navigation handlers
        /// all read midData.DeviceInfo.
        /// </summary>
        public MouseCrossingUI.Models.MidData midData { set; get; }

        
        public bool IsHasFocus
        {
            get
            {
                return isHasFocus;
            }
            set
            {
                isHasFocus = value;
                this.OnPropertyChanged("IsHasFocus");
            }
        }

        
        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
                this.OnPropertyChanged("DeviceName");
            }
        }

        
        public string MouseVersion
        {
            get
            {
                return _mouseVersion;
            }
            set
            {
                _mouseVersion = value;
                this.OnPropertyChanged("MouseVersion");
            }
        }

        public int iClickCount = 0;
        /// <summary>
        /// Each timer's handler reads CrossBtnValue or SynergyBtnValue at run time, so these fields
        /// are written before UIInvoke is called.
        /// </summary>
        private UITimer CrossTimer = null;
        private UITimer SynergyTimer = null;
        private bool CrossBtnValue;
        private bool SynergyBtnValue;
        public bool IsCrossingIn
        {
            get
            {
                return _isCrossingIn;
            }

            set
            {
                _isCrossingIn = value;
                this.OnPropertyChanged("IsCrossingIn");
            }
        }

        private bool _isCrossingIn = false;

        /// <summary>
        /// Maps LoadDll event strings to UI work; any string not listed here is ignored. The
        /// crossing cases block on Dispatcher.Invoke, while HostUpdate and CrossEnable are queued
        /// with BeginInvoke.
        /// </summary>
        private void DataReceive(object sender, string e)
        {
            switch (e)
            {
                // All three crossing notices move to the layout canvas only while CrossBtn is
                // checked, so an event that comes after the user turned crossing off leaves the
                // off view in place.
                case "CrossingOn":
                case "MouseCrossingOut":
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (CrossBtn.IsChecked.Value)
                            {
                                NavigateRegion("CrossingOn");
                            }
                        });
                        break;

                    }
                case "MouseCrossingIn":
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (CrossBtn.IsChecked.Value)
                        {
                            NavigateRegion("CrossingOn");
                        }
                    });
                    break;
                // Fire-and-forget: the async void method returns at its first await, so this case
                // does not wait for the dialog.
                case "DeviceLost":
                     DialogShowAsync();
                    break;
                case "HostUpdate":
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Init();
                    }));
                    break;
                // Same re-read as HostUpdate, plus the loading animation and its 30-second close
                // timer.
                case "CrossEnable":
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.Init();
                        StartRefreshStoryBoard();
                    }));
                    break;
            }
        }

        /// <summary>
        /// Runs on a pool thread and uses the dispatcher only for window work. If a MyMessageBox is
        /// already open, the lambda returns early and no second dialog is shown. Otherwise the main
        /// windows are restored and kept on top while the dialog is up. A yes answer sets index 1
        /// on both midData and LoadDll and raises PageNavigate. Topmost is cleared afterwards in
        /// both cases.
        /// </summary>
        private async void DialogShowAsync()
        {
            await Task.Run(() =>
            {
                Dialogs.MyMessageResult ret = new Dialogs.MyMessageResult();
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // This return leaves only the dispatcher lambda, not DialogShowAsync, so the
                    // steps after it still run.
                    foreach (Dialogs.MyMessageBox e in System.Windows.Application.Current.Windows.OfType<Dialogs.MyMessageBox>())
                    {
                        return;
                    }
                    foreach (MainWindow window in System.Windows.Application.Current.Windows.OfType<MainWindow>())
                    {
                        window.WindowState = System.Windows.WindowState.Normal;
                        window.Topmost = true;
                    }
                    ret = Dialogs.MyMessageBox.ShowDialog("");
                });
                // PageNavigate is raised here on the pool thread, not on the dispatcher.
                if(ret!=null && ret.IsYes)
                {
                    midData.Index = 1;
                    MainView.PageNavigate(null, midData);
                    Utils.LoadDll.Index = 1;
                }
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (MainWindow window in System.Windows.Application.Current.Windows.OfType<MainWindow>())
                    {
                        window.Topmost = false;
                    }
                });
            });   
        }

        /// <summary>
        /// Static, so every MainView shares one CrossingOffView; LayoutCanvas navigation below
        /// builds a new canvas each time instead of using _crossingOnView.
        /// </summary>
        static readonly CrossingOffView _crossingOffView = new CrossingOffView();
        static readonly LayoutCanvas _crossingOnView = new LayoutCanvas();
        public static CrossingOffView CrossingOffView => _crossingOffView;
        public static LayoutCanvas LayoutCanvas => _crossingOnView;
        
        
        /// <summary>
        /// Set elsewhere; when it and IsFirstInit are both true, Init turns crossing and synergy on
        /// directly for the single device and then clears this flag.
        /// </summary>
        public static bool OnlyOneDevice = false;
        /// <summary>
        /// Cleared by MainView_OnLoaded right after its Init call, so the single-device path in
        /// Init can run only during the first load.
        /// </summary>
        public static bool IsFirstInit = false;
        
        /// <summary>
        /// Does nothing until midData is set. The switch runs synchronously on the dispatcher. Any
        /// other region name is ignored. An exception is printed and rethrown to the caller of
        /// Invoke.
        /// </summary>
        private void NavigateRegion(string regionName)
        {

            if (midData == null)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    switch (regionName)
                    {
                        case "CrossingOff":
                            StatusRegion = CrossingOffView;

                            break;
                                
                        case "CrossingOn":
                            LoggerManager.WriteInfo($"FUNCTION RpcHasFocus START:{midData.DeviceInfo.deviceId}");
                            // Asks the service whether this device currently has focus; the result
                            // drives IsCrossingIn before the canvas is shown.
                            IsCrossingIn = CrossingServiceHelper.WhenServiceReadyRunBool(
                    LoadDll.RpcHasFocus, midData.DeviceInfo.deviceId);
                            // The static _midData is assigned before the canvas is created, so it
                            // is in place when the new instance starts.
                            MouseCrossingUI.Views.LayoutCanvas._midData = midData;
                            StatusRegion = new MouseCrossingUI.Views.LayoutCanvas();

                            LoggerManager.WriteInfo($"FUNCTION RpcHasFocus END:{midData.DeviceInfo.deviceId}");
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
                
            });
        }

        /// <summary>
        /// Handles the cross toggle, whose IsChecked has already flipped when this runs. Turning on
        /// first reloads the device list. With more than one device, it refuses when the service
        /// reports a different active device. Then it sends the new state through CrossTimer,
        /// switches the region, syncs TogbtnTogether and starts or stops the refresh animation.
        /// </summary>
        private void CrossBtn_Click(object sender, RoutedEventArgs e)
        {
            LoggerManager.WriteInfo($"CrossBtn Click");
            bool? isStartCross = (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked;
            if (isStartCross.Value)
            {
                // Refreshes deviceList so the multi-device check and the synergy sync below see
                // current service state.
                CrossingServiceHelper.WhenServiceReadyRunNoRet(this.ReloadService);
                bool isMultiDevice = false;
                if (deviceList.Length > 1)
                {
                    uint activeDevId = CrossingServiceHelper.WhenServiceReadyRunUint(LoadDll.RpcGetActiveDeviceId);
                    LoggerManager.WriteInfo($"CURRENT ACTIVE ID : {activeDevId}");
                    // An active id of 0 means no device is crossing, so this device may start;
                    // only a non-zero id different from _deviceId blocks it.
                    if (activeDevId == 0)
                    {
                        LoggerManager.WriteInfo($"NO ACTIVE IS IN CROSS STATUS");

                    }
                    else if (_deviceId != activeDevId)
                    {
                        isMultiDevice = true;
                    }
                }
                // Unchecking the toggle here keeps it matching the refusal, because the click
                // already set IsChecked to true.
                if (isMultiDevice)
                {
                    (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;

                    Dialogs.MyMessageBox myMessageBox = new Dialogs.MyMessageBox();
                    myMessageBox.ShowDialog("1", Dialogs.MessageBoxContextType.DIALOG_CONTENT_CROSS_NOT_USE, Dialogs.MessageBoxButton.OK);
                   
                    return;
                }
            }
            // REFRESHTIME is 30, so this pauses the UI thread for 30 ms before the cross state is
            // sent.
            Thread.Sleep(REFRESHTIME);

            if (isStartCross.HasValue)
            {
                if (isStartCross.Value)
                {
                    try
                    {
                        // Written before UIInvoke because the CrossTimer handler sends this
                        // field's value to RpcEnableCross.
                        CrossBtnValue = isStartCross.Value;
                        CrossTimer.UIInvoke(0, _deviceId);

                        NavigateRegion("CrossingOn");
                        // Restores the synergy toggle from the cached entry whose deviceId
                        // matches; if none matches, the toggle keeps its current state.
                        for (int i = 0; i < deviceList.Length; i++)
                        {
                            if (deviceList[i].deviceId == _deviceId)
                            {
                                TogbtnTogether.IsChecked = deviceList[i].synergyEnable;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LoggerManager.WriteInfo("CrossEnable Open fault，reason ： " + exception.Message);
                    }
                }
                else
                {
                    // Turning cross off also unchecks synergy on screen, but only CrossTimer is
                    // invoked here, not SynergyTimer.
                    NavigateRegion("CrossingOff");
                    try
                    {
                        TogbtnTogether.IsChecked = false;
                        CrossBtnValue = isStartCross.Value;
                        CrossTimer.UIInvoke(3, _deviceId);
                    }
                    catch (Exception exception)
                    {
                        LoggerManager.WriteInfo("CrossEnable Close fault,reason ： " + exception.Message);
                    }
                }
            }
            // Needs _storyboard from LoadPics, so this handler must not run before
            // MainView_OnLoaded.
            if (isStartCross.Value)
            {
                StartRefreshStoryBoard();
            }
            else
            {
                _storyboard.Stop();
                RectDis.Visibility = System.Windows.Visibility.Collapsed;
                RefreshButton.Visibility = System.Windows.Visibility.Visible;
            }
        }
        
        private Storyboard _storyboard;
        

        /// <summary>
        /// Hides RefreshButton behind the animated RectDis, starts the frame loop and arms the
        /// 30-second timer whose TimeTick undoes both.
        /// </summary>
        private void StartRefreshStoryBoard()
        {
            RefreshButton.Visibility = System.Windows.Visibility.Collapsed;
            RectDis.Visibility = System.Windows.Visibility.Visible;
            _storyboard.Begin();
            StartCloseTimer();
        }


        System.Windows.Threading.DispatcherTimer timer;

        /// <summary>
        /// Milliseconds: used as the pause in CrossBtn_Click and as the per-index spacing of
        /// animation frames in LoadPics. The close timer's 30 seconds is a separate literal.
        /// </summary>
        const int REFRESHTIME = 30;

        private void StartCloseTimer()
        {
            // A new timer is made on each call and overwrites the field; the one it replaces is
            // stopped first, so only the latest fires.
            timer?.Stop();
            timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(30);
            timer.Tick += TimeTick;
            timer.Start();
        }

        /// <summary>
        /// Safe to call before any timer exists, as it returns at once. It otherwise stops the
        /// timer and unhooks TimeTick, then returns the refresh area to its idle look.
        /// </summary>
        public void StopTimer()
        {
            if (timer == null)
                return;
            timer.Stop();
            timer.Tick -= TimeTick;
            _storyboard.Stop();
            RectDis.Visibility = System.Windows.Visibility.Collapsed;
            RefreshButton.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Fires once per StartCloseTimer: it stops and unhooks the timer that raised it, shows the
        /// layout canvas message and restores RefreshButton. Errors are only printed to the
        /// console.
        /// </summary>
        private void TimeTick(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Threading.DispatcherTimer timer = (System.Windows.Threading.DispatcherTimer)sender;
                timer.Stop();
                timer.Tick -= TimeTick;
                // Uses the static LayoutCanvas.Current, which must already exist when the 30
                // seconds elapse.
                LayoutCanvas.Current.ShowMessage();
                _storyboard.Stop();
                RectDis.Visibility = System.Windows.Visibility.Collapsed;
                RefreshButton.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Cached snapshot of the service's device list. It is replaced only by ReloadService when
        /// the service reports at least one device, and edited in place by TogbtnTogether_Click.
        /// </summary>
        private DeviceInfo[] deviceList;

        /// <summary>
        /// Stops the close timer before leaving so TimeTick cannot later fire against this page.
        /// </summary>
        private void BackToFirst(object sender, RoutedEventArgs e)
        {

            midData.Index = 1;
            this.StopTimer();
            MainView.PageNavigate(null, midData);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            midData.Index = 3;
            MainView.PageNavigate(null, midData);
        }


        /// <summary>
        /// Loads this page's state from midData. It reads focus when the device id is non-zero,
        /// picks the localized device name, and then either takes the single-device first-run path
        /// or restores both toggles from the reloaded device list.
        /// </summary>
        public void Init()
        {
            if (midData.DeviceInfo.deviceId != 0)
            {
                IsCrossingIn = CrossingServiceHelper.WhenServiceReadyRunBool(
        LoadDll.RpcHasFocus, midData.DeviceInfo.deviceId);
                LoggerManager.WriteInfo($"Crossing In {IsCrossingIn}");
            }
            _deviceId = midData.DeviceInfo.deviceId;
            _deviceType = midData.DeviceInfo.deviceType;
            LoggerManager.WriteInfo($"MainView_DeviceId:{_deviceId}");
            // Only an exact "zh-CN" match gets the Chinese names and links; every other culture,
            // including other Chinese ones, falls through to English.
            string UICultureName= System.Threading.Thread.CurrentThread.CurrentUICulture.Name;




            // A device type outside these cases leaves ShortCutVisibility and DeviceName at their
            // previous values.
            switch (_deviceType)
            {

                case PermissionDevice.标准双屏:
                    ShortCutVisibility = Visibility.Collapsed;
                    if (UICultureName == "zh-CN")
                    {
                        DeviceName = ConstantParam.MOUSE_CN_NAME_CD23;
                    }
                    else
                    {
                        DeviceName = ConstantParam.MOUSE_EN_NAME_CD23;
                    }
                    break;
                case PermissionDevice.轻量右屏:
                case PermissionDevice.轻量左屏:
                    ShortCutVisibility = Visibility.Visible;
                    if (UICultureName == "zh-CN")
                    {
                        DeviceName = ConstantParam.MOUSE_CN_NAME_CD26;
                    }
                    else
                    {
                        DeviceName = ConstantParam.MOUSE_EN_NAME_CD26;
                    }
                    break;
            }

            // First-run single-device path: both toggles are forced on, and the service calls run
            // directly rather than through the UITimers. It returns before ReloadService, so
            // deviceList is not refreshed here.
            if (OnlyOneDevice && IsFirstInit)
            {
                LoggerManager.WriteInfo($"MainView_DeviceId:{_deviceId}");
                try
                {
                    CrossBtn.IsChecked = true;
                    TogbtnTogether.IsChecked = true;
                    NavigateRegion("CrossingOn");
                    // Order matters: the host list is reset before cross and synergy are enabled
                    // for this device.
                    CrossingServiceHelper.WhenServiceReadyRunNoRet(
                   LoadDll.RpcResetHostList, _deviceId);
                    CrossingServiceHelper.WhenServiceReadyRun(
                  LoadDll.RpcEnableCross, _deviceId, true);
                    LoggerManager.WriteInfo($"MainView_DeviceId:{_deviceId}");
                    CrossingServiceHelper.WhenServiceReadyRun(
        LoadDll.RpcEnableSynergy, _deviceId, true);
                    LoggerManager.WriteInfo($"MainView_DeviceId:{_deviceId}");
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                    LoggerManager.WriteInfo("CrossEnable Open fault，reason " + exception.Message);
                }
                OnlyOneDevice = false;
                return;
            }
            // Reloads the list so the toggles reflect what the service currently holds for
            // _deviceId.
            CrossingServiceHelper.WhenServiceReadyRunNoRet(this.ReloadService);
            for (int i = 0; i < deviceList.Length; i++)
            {
                if (deviceList[i].deviceId == _deviceId)
                {
                    CrossBtn.IsChecked = deviceList[i].crossEnable;
                    TogbtnTogether.IsChecked = deviceList[i].synergyEnable;
                }
            }
            // When cross is off, synergy is also shown unchecked and the off view is shown,
            // whatever the cached synergy flag was.
            if (CrossBtn.IsChecked.HasValue && CrossBtn.IsChecked.Value)
            {
                NavigateRegion("CrossingOn");
            }
            else
            {
                TogbtnTogether.IsChecked = false;
                NavigateRegion("CrossingOff");
            }




        }

        /// <summary>
        /// Allocates an unmanaged buffer for 16 DeviceInfo entries and asks the service to fill it.
        /// It then clamps the reported count to 16 and copies that many entries into a new
        /// deviceList. The buffer is freed on both exit paths.
        /// </summary>
        private void ReloadService()
        {
            LoggerManager.WriteInfo($"Start Mainview ReloadService");
            // Fixed capacity: if the service reports 20 devices, Math.Min keeps 16 and only the
            // first 16 are read.
            int deviceCount = 16;
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInfo)) * deviceCount);
            LoadDll.RpcGetDeviceList(ptr, deviceCount);
            deviceCount = Math.Min(LoadDll.RpcGetDeviceCount(), deviceCount);
            LoggerManager.WriteInfo($"MainView Devicecount={deviceCount}");
            // On zero devices the previous deviceList is kept unchanged.
            if (deviceCount == 0)
            {
                Marshal.FreeHGlobal(ptr);
                return;
            }
            DeviceInfo[] list = new DeviceInfo[deviceCount];
            // The array is published before it is filled; the loop below writes into the same
            // instance.
            deviceList = list;
            for (int i = 0; i < deviceCount; i++)
            {
                // Entry i sits at i times the marshalled size: with 3 devices the copies start at
                // offsets 0, size and 2·size.
                IntPtr element = new IntPtr(ptr.ToInt64() + Marshal.SizeOf(typeof(DeviceInfo)) * (i));
                list[i] = (DeviceInfo)Marshal.PtrToStructure(element, typeof(DeviceInfo));
            }
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// Order matters: LoadPics builds _storyboard before Init, which can start the animation.
        /// IsFirstInit is cleared only after Init has used it.
        /// </summary>
        private void MainView_OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadPics();
            iClickCount = 0;
            this.Init();
            IsFirstInit = false;

            string version = Utils.GetData.GetFWVersion(midData.DeviceInfo.deviceId);
            for (int i=3;i>=1;i--)
            {
                version = version.Insert(i, ".");
            }
            this.MouseVersion = version;
        }

        /// <summary>
        /// Sends the synergy state through SynergyTimer. Both branches call UIInvoke with 1, and
        /// the SynergyBtnValue written just before decides on or off. Afterwards it adjusts the
        /// cached deviceList, which the next ReloadService overwrites.
        /// </summary>
        private void TogbtnTogether_Click(object sender, RoutedEventArgs e)
        {
            if (TogbtnTogether.IsChecked.HasValue)
            {
                if (TogbtnTogether.IsChecked.Value)
                {
                    try
                    {
                        SynergyBtnValue = TogbtnTogether.IsChecked.Value;
                        SynergyTimer.UIInvoke(1, _deviceId);
                        // Turning synergy on marks every cached device with cross enabled, not
                        // only this one.
                        for(int i=0; i < deviceList.Length; i++)
                        {
                            if (deviceList[i].crossEnable)
                            {
                                deviceList[i].synergyEnable = true;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LoggerManager.WriteInfo("RpcEnableSynergy Opne fault,reason ： " + exception.Message);
                    }
                }
                else
                {
                    try
                    {
                        SynergyBtnValue = TogbtnTogether.IsChecked.Value;
                        SynergyTimer.UIInvoke(1, _deviceId);
                        // Turning it off clears the cached flag only for this device, and only
                        // when its cached crossEnable is already false.
                        for (int i = 0; i < deviceList.Length; i++)
                        {
                            if (deviceList[i].deviceId == _deviceId)
                            {
                                if (!deviceList[i].crossEnable)
                                    deviceList[i].synergyEnable = false;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LoggerManager.WriteInfo("RpcEnableSynergy Close fault,reason ： " + exception.Message);
                    }
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Starts a process on the update address chosen by device type and culture. A type outside
        /// these cases leaves FileName unset. Any exception from Start is logged instead of thrown.
        /// </summary>
        private void Btn_GoToWeb(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                string UICultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

                switch (_deviceType)
                {

                    case PermissionDevice.标准双屏:
                        if (UICultureName == "zh-CN")
                        {
                            process.StartInfo.FileName = ConstantParam.MOUSE_CN_UPDATE_URL_CD23;
                        }
                        else
                        {
                            process.StartInfo.FileName = ConstantParam.MOUSE_EN_UPDATE_URL_CD23;
                        }
                        break;
                    case PermissionDevice.轻量右屏:
                    case PermissionDevice.轻量左屏:
                        if (UICultureName == "zh-CN")
                        {
                            process.StartInfo.FileName = ConstantParam.MOUSE_CN_UPDATE_URL;
                        }
                        else
                        {
                            process.StartInfo.FileName = ConstantParam.MOUSE_EN_UPDATE_URL;
                        }
                        break;
                }
                process.Start();
            }
            catch (Exception ex)
            {
                LoggerManager.WriteError(ex.Message);
            }

        }
        private void MainView_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Same address choice and launch as Btn_GoToWeb, bound to a different control.
        /// </summary>
        private void Update_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                string UICultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

                switch (_deviceType)
                {

                    case PermissionDevice.标准双屏:
                        if (UICultureName == "zh-CN")
                        {
                            process.StartInfo.FileName = ConstantParam.MOUSE_CN_UPDATE_URL_CD23;
                        }
                        else
                        {
                            process.StartInfo.FileName = ConstantParam.MOUSE_EN_UPDATE_URL_CD23;
                        }
                        break;
                    case PermissionDevice.轻量右屏:
                    case PermissionDevice.轻量左屏:
                        if (UICultureName == "zh-CN")
                        {
                            process.StartInfo.FileName = ConstantParam.MOUSE_CN_UPDATE_URL;
                        }
                        else
                        {
                            process.StartInfo.FileName = ConstantParam.MOUSE_EN_UPDATE_URL;
                        }
                        break;
                }
                process.Start();
            }
            catch (Exception ex)
            {
                LoggerManager.WriteError(ex.Message);
            }
        }

        /// <summary>
        /// Shows the animation, asks the service to update this device's list and ignores the
        /// returned bool. It then listens on LayoutDataSend until DataReceived sees HostUpdate, and
        /// arms the layout canvas's own close timer.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshButton.Visibility = System.Windows.Visibility.Collapsed;
            RectDis.Visibility = System.Windows.Visibility.Visible;
            _storyboard.Begin();
            CrossingServiceHelper.WhenServiceReadyRunBool(
            LoadDll.RpcUpdateList, midData.DeviceInfo.deviceId);
            LoggerManager.WriteInfo($"RpcUpdateList={midData.DeviceInfo.deviceId}");
            LoggerManager.WriteInfo($"start LayoutDataSend");
            LoadDll.LayoutDataSend += DataReceived;
            MouseCrossingUI.Views.LayoutCanvas.Current.StartCloseTimer();
        }

        /// <summary>
        /// One-shot listener: the first HostUpdate stops the animation, unhooks this handler and
        /// reloads the layout canvas view model for this device. Other strings are ignored.
        /// </summary>
        public void DataReceived(object sender, string e)
        {
            if (e == "HostUpdate")
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        _storyboard.Stop();
                        RefreshButton.Visibility = System.Windows.Visibility.Visible;
                        RectDis.Visibility = System.Windows.Visibility.Collapsed;
                        LoadDll.LayoutDataSend -= DataReceived;
                        // DeviceID is set before Loaded so the view model reloads data for the
                        // device shown on this page.
                        MouseCrossingUI.Views.LayoutCanvas.Current.layoutCanvasViewModel.DeviceID = midData.DeviceInfo.deviceId;
                        MouseCrossingUI.Views.LayoutCanvas.Current.layoutCanvasViewModel.Loaded();
                    }
                    catch (Exception ex)
                    {
                        LoggerManager.WriteError("DataReceived:" + ex.Message);
                    }
                });
                
            }
        }

        /// <summary>
        /// Builds the looping loading animation. Frames are four-digit numbered images, one every
        /// third index from 0 to 69, which makes 24 frames. Each frame gets its own keyframe
        /// animation on RectDis.Fill at index times REFRESHTIME milliseconds, so frame 0003 appears
        /// at 90 ms and frame 0069 at 2070 ms. Errors are printed and leave the storyboard partly
        /// built.
        /// </summary>
        private void LoadPics()
        {
            try
            {
                _storyboard = new Storyboard();
                for (int i = 0; i <= 71; i += 3)
                {
                    // Pads the index to four digits, so 3 becomes "0003" to match the image file
                    // names.
                    string name = string.Format("{0:0000}", i);
                    var animation = new ObjectAnimationUsingKeyFrames();
                    BitmapImage frameImage = new BitmapImage();
                    frameImage.BeginInit();
                    frameImage.UriSource = new Uri("pack://application:,,,/MouseCrossingUI;component/Asserts/loading/loading 24dp_" + name + ".png");
                    // OnLoad decodes each image during EndInit, so frames are ready before the
                    // storyboard first runs.
                    frameImage.CacheOption = BitmapCacheOption.OnLoad;
                    frameImage.EndInit();
                    ImageBrush imageBrush = new ImageBrush(frameImage);
                    var keyFrame = new DiscreteObjectKeyFrame();
                    keyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * REFRESHTIME));
                    keyFrame.Value = imageBrush;
                    animation.KeyFrames.Add(keyFrame);
                    Storyboard.SetTargetProperty(animation, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(animation, RectDis);
                    _storyboard.Children.Add(animation);
                }
                // Forever makes the loop run until StopTimer, TimeTick, CrossBtn_Click or
                // DataReceived calls Stop.
                _storyboard.RepeatBehavior = RepeatBehavior.Forever;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }
    }
}
