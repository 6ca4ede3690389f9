/*
 * Start page that loops a frame-by-frame image animation on RectDis and decides where to navigate
 * when the user enters. EnterControl_Click sends the auto-start choice recorded by
 * CheckBox_OnClick to the service, clears the IsGreenHand setting, fetches the device list and
 * raises the static PageNavigate event. It goes to Index 2 with the device when exactly one online
 * device of the three listed types exists and needs no upgrade; otherwise it goes to Index 1,
 * titled TITLE. When unloaded, the page forces a garbage collection and trims the process working
 * set.
 */
using MouseCrossingUI.Models;
using MouseCrossingUI.Properties;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Utils.LogMgr;
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace MouseCrossingUI.Views
{
    /// <summary>
    /// Index.xaml 的交互逻辑
    /// </summary>
    public partial class IndexView : UserControl
    {
        public delegate void SendMessage(string str);
        /// <summary>
        /// Title used for every navigation to the Index 1 page.
        /// </summary>
        const string TITLE = "选择设备";

        public SendMessage sendMessage;

        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, IntPtr minSize, IntPtr maxSize);


        #region Event Bubbling

        /// <summary>
        /// Static, so subscribers receive navigation requests from any IndexView; it is invoked
        /// with a null sender.
        /// </summary>
        public static EventHandler<MidData> PageNavigate;

        #endregion


        #region Constructor

        public IndexView()
        {
            InitializeComponent();
            LoadPics();
            _storyboard.Begin();
        }

        private void LoadPics()
        {
            try
            {
                _storyboard = new Storyboard();
                // Loads every second image from 0 to 184, 93 frames in all: i=2 loads
                // pc_pc_across_00002.png, shown at 60 ms, and the last frame is shown at 5520 ms.
                for (int i = 0; i <= 185; i += 2)
                {
                    string s = string.Format("{0:00000}", i);

                    // Each frame gets its own single-keyframe animation, and every one targets the
                    // Fill of RectDis.
                    ObjectAnimationUsingKeyFrames objectAnimationUsingKeyFrames = new ObjectAnimationUsingKeyFrames();
                    BitmapImage imgSrc = new BitmapImage();
                    imgSrc.BeginInit();
                    imgSrc.UriSource =
                        new Uri("pack://application:,,,/MouseCrossingUI;component/Asserts/pc_pc/pc_pc_across_" + s + ".png");
                    // OnLoad decodes each image into memory when EndInit runs, so the source is
                    // not read again during the loop.
                    imgSrc.CacheOption = BitmapCacheOption.OnLoad;
                    imgSrc.EndInit();
                    ImageBrush imageBrush = new ImageBrush(imgSrc);
                    DiscreteObjectKeyFrame objFrame = new DiscreteObjectKeyFrame();
                    objFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 30));
                    objFrame.Value = imageBrush;
                    // add Keyframe to your animation
                    objectAnimationUsingKeyFrames.KeyFrames.Add(objFrame);
                    Storyboard.SetTargetProperty(objectAnimationUsingKeyFrames, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(objectAnimationUsingKeyFrames, RectDis);
                    _storyboard.Children.Add(objectAnimationUsingKeyFrames);
                }

                _storyboard.RepeatBehavior = RepeatBehavior.Forever;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        #endregion

        #region Internal Event Handler

        #region Native

        private Storyboard _storyboard;
        private DeviceInfo[] deviceList;
        bool selectAutoStart = false;
        public void EnterControl_Click(object sender, RoutedEventArgs e)
        {
            // Sends the checkbox choice stored in selectAutoStart through
            // CrossingServiceHelper.WhenServiceReadyRun before any navigation happens.
            CrossingServiceHelper.WhenServiceReadyRun(LoadDll.RpcSetAutoStartFlag, selectAutoStart);
            if (Properties.Settings.Default.IsGreenHand)
            {
                // IsGreenHand is cleared and saved on first entry, so the change carries over to
                // later launches.
                Properties.Settings.Default.IsGreenHand = false;
                Properties.Settings.Default.Save();
            }
            deviceList = GetData.GetDeviceList();
            if (deviceList == null)
            {
                PageNavigate(null, new MidData()
                {
                    Index = 1,
                    Title = TITLE
                });
                return;
            }
            int num = 0, deviceIndex = 0;
            // Counts online devices of types 轻量左屏, 轻量右屏 and 标准双屏. deviceIndex keeps the last match
            // and stays 0 when nothing matches.
            for (int i = 0; i < deviceList.Length; i++)
            {
                if (deviceList[i].deviceType == PermissionDevice.轻量左屏 || deviceList[i].deviceType == PermissionDevice.轻量右屏 || deviceList[i].deviceType == PermissionDevice.标准双屏)
                {
                    if (deviceList[i].onlineStatus)
                    {
                        num++;
                        deviceIndex = i;
                    }
                }
            }
            // The upgrade check runs on deviceList[deviceIndex] whatever the count; isMouse is
            // true only for 轻量左屏.
            bool isNeedUpgrade = CrossingServiceHelper.WhenServiceReadyRunBool(LoadDll.RpcNeedUpgrade, deviceList[deviceIndex].deviceId);
            bool isMouse = deviceList[deviceIndex].deviceType == PermissionDevice.轻量左屏;

            LoggerManager.WriteInfo($"isNeedUpgrade:{isNeedUpgrade} deviceid:{deviceList[deviceIndex].deviceId}");
            // A single device that needs an upgrade opens Index 1 and shows
            // Util.IsCanCrossShowDialog. The else branch below then does nothing, because
            // isNeedUpgrade is true.
            if (num == 1 & isNeedUpgrade == true)
            {
                PageNavigate(null, new MidData()
                {
                    Index = 1,
                    Title = TITLE
                });
                Util.IsCanCrossShowDialog(isMouse);
            }
            if (num != 1)
            {
                PageNavigate(null, new MidData()
                {
                    Index = 1,
                    Title = TITLE
                });
                return;
            }
            else
            {
                if (isNeedUpgrade == false)
                {
                    // Exactly one device with no upgrade needed: MainView.OnlyOneDevice is set,
                    // and navigation goes straight to Index 2 with that device's name and info.
                    MainView.OnlyOneDevice = true;
                    PageNavigate(null, new MidData()
                    {
                        Index = 2,
                        Title = deviceList[deviceIndex].deviceName,
                        DeviceInfo = deviceList[deviceIndex]
                    });
                }

            }

        }
        #endregion

        #endregion

        #region Private Method


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes asks Windows to remove as many pages as possible from
                // the working set. The collection above runs first, so finalized objects are gone
                // before the trim.
                using (var process = Process.GetCurrentProcess())
                    SetProcessWorkingSetSize(process.Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
        }
        #endregion

        private void CheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            // A null IsChecked leaves selectAutoStart unchanged; the value is read only when
            // EnterControl_Click runs.
            bool? isChecked = (sender as CheckBox).IsChecked;
            if (isChecked.HasValue)
            {
                if (isChecked.Value)
                {
                    LoggerManager.WriteInfo("CURRENT SERVICE AUTO START SET TRUE");
                    selectAutoStart = true;
                }
                else
                {
                    LoggerManager.WriteInfo("CURRENT SERVICE AUTO START SET FALSE");
                    selectAutoStart = false;
                }
            }
        }
    }
}
