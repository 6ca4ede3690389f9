/*
 * Device page for one connected device, chosen by the MidData passed to its constructor.
 * deviceType 4287 takes the non-mouse path: it picks a keyboard image by colour code, hides the
 * DPI panels and shows a firmware version on load. Every other type is a mouse: it gets a colour
 * image, a hosted DpiAdjustView, the DPI/cross radio pair read from the service, and a looping
 * click animation. The static LoadDll.ShortCutUpdate callback keeps the radios and the DPI thumb
 * in step with the device. The subscription made in the constructor is removed on Unload.
 */
using MouseCrossingUI.Utils;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using MouseCrossingUI.ViewModels;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace MouseCrossingUI.Views
{
    /// <summary>
    /// ShortCutView.xaml 的交互逻辑
    /// </summary>
    public partial class ShortCutView : UserControl, INotifyPropertyChanged
    {
        public static event EventHandler<MidData> PageNavigate;
        /// <summary>
        /// Created only for mice in LoadPics during Loaded, so Unloaded touches it only when
        /// IsMouse is true.
        /// </summary>
        Storyboard _storyboard = null;
        private bool IsMouse = true;
        /// <summary>
        /// Stays true until SetChecked has applied the device's state, so the Checked handlers
        /// raised by that initial assignment do not send it back. Non-mouse devices never call
        /// SetChecked, so their handlers never send anything.
        /// </summary>
        public bool IsFirstDpiSetting = true;

        /// <summary>
        /// Win32 call; passing -1 for both sizes asks the OS to trim the process working set.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, IntPtr minSize, IntPtr maxSize);

        private Color _color;
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
            }
        }
        private string _mouseVersion;
        private MidData midData;
        public string MouseVersion
        {
            get { return _mouseVersion; }
            set
            {
                _mouseVersion = value;
                RaisePropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public ShortCutView(MidData midData)
        {
            InitializeComponent();
            // Subscribed before any other setup; UserControl_Unloaded removes it so the static
            // event stops holding and calling this view.
            LoadDll.ShortCutUpdate += UpdateUI;
            this.midData = midData;
            // The control binds to itself, so XAML bindings such as MouseVersion resolve against
            // these properties.
            this.DataContext = this;
            var dic = Util.GetCurrentResourceDictionary();
            if (midData.DeviceInfo.deviceType == 4287)
            {
                this.IsMouse = false;
                // Unlisted colour codes fall back to the space grey image rather than leaving
                // MouseImage empty.
                switch (midData.DeviceInfo.deviceColor)
                {
                    case 0x31:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.KEYBOARD_COLOR_SPACE_GREY_URL, UriKind.Relative));
                        break;
                    case 0x32:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.KEYBOARD_COLOR_OLIVE_GREEN_URL, UriKind.Relative));
                        break;
                    case 0x33:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.KEYBOARD_COLOR_SAKURA_PINK_URL, UriKind.Relative));
                        break;
                    case 0x41:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.US_KEYBOARD_COLOR_SPACE_GREY_URL, UriKind.Relative));
                        break;
                    case 0x42:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.US_KEYBOARD_COLOR_OLIVE_GREEN_URL, UriKind.Relative));
                        break;
                    default:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.KEYBOARD_COLOR_SPACE_GREY_URL, UriKind.Relative));
                        break;
                }
                CrossBoard.Visibility = Visibility.Collapsed;
                DPIBoard.Visibility = Visibility.Collapsed;
                DpiProBorder.Visibility = Visibility.Collapsed;
                MouseImage.Margin = new Thickness(55.0,-40.0,0.0,0.0);
                // Header text comes from the current resource dictionary, so it follows the loaded
                // language.
                BackText.Text = dic[@"choosedevice_page_keyboard_device"].ToString();
            }
            else
            {
                switch (midData.DeviceInfo.deviceColor)
                {
                    case 0x20:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.CD26_COLOR_DEFAULT_URL, UriKind.Relative));
                        break;
                    case 0x21:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.CD26_COLOR_WHITE_URL, UriKind.Relative));
                        break;
                    case 0x22:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.CD26_COLOR_INK_BLUE_URL, UriKind.Relative));
                        break;
                    case 0x23:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.CD26_COLOR_SPACE_GREY_URL, UriKind.Relative));
                        break;
                    default:
                        MouseImage.Source = new BitmapImage(new Uri(ConstantParam.CD26_COLOR_DEFAULT_URL, UriKind.Relative));
                        break;
                }
                // Queries the service synchronously while constructing, before the view is shown.
                SetChecked();
                UpdateBorder.Visibility = Visibility.Collapsed;
                // The DPI adjuster is hosted only on this path, and UpdateUI later casts
                // DpiChange.Content back to DpiAdjustView.
                DpiChange.Content = new DpiAdjustView(midData);
                BackText.Text = dic[@"shortcuts_page_shortcuts"].ToString();
            }
        }

        private void SetChecked()
        {
            LoggerManager.WriteInfo(string.Format("FUNCTION RPCQueryDPIStatus START:{0}", midData.DeviceInfo.deviceId));
            bool IsEnableDpi = CrossingServiceHelper.WhenServiceReadyRunBool(LoadDll.RPCQueryDPIStatus, midData.DeviceInfo.deviceId);
            // Exactly one radio reflects the device state: DPI when enabled, cross otherwise.
            IsDPI.IsChecked = IsEnableDpi;
            IsCross.IsChecked = !IsEnableDpi;
            IsFirstDpiSetting = false;
            LoggerManager.WriteInfo(string.Format("FUNCTION RPCQueryDPIStatus END:{0}", midData.DeviceInfo.deviceId));
        }

        /// <summary>
        /// Raised by LoadDll for every device, so events for any other deviceId are dropped first.
        /// Control updates go through Dispatcher.Invoke because the callback may arrive off the UI
        /// thread.
        /// </summary>
        private void UpdateUI(object sender, object obj)
        {
            DpiInfo dpiInfo = (DpiInfo)obj;
            if (dpiInfo.deviceId != midData.DeviceInfo.deviceId)
            {
                return;
            }
            if (dpiInfo.tagName.Equals("UpdateDpi"))
            {
                Application.Current.Dispatcher.Invoke(() => 
                {
                    // For "UpdateDpi", a dpiValue of 0x01 means DPI mode; any other value checks
                    // the cross radio.
                    IsDPI.IsChecked = dpiInfo.dpiValue == 0x01;
                    IsCross.IsChecked = !IsDPI.IsChecked; 
                });
            }
            else if (dpiInfo.tagName.Equals("UpdateDpiValue"))
            {
                ViewModels.Dpi dpi = 0;
                // Uses the same gear order as DpiAdjustViewModel: 1, 2 and 3 map to Second, Third
                // and Fourth, and anything else, 0 included, maps to First.
                switch (dpiInfo.dpiValue)
                {
                    case 0x01:
                        dpi = ViewModels.Dpi.Second;
                        break;
                    case 0x02:
                        dpi = ViewModels.Dpi.Third;
                        break;
                    case 0x03:
                        dpi = ViewModels.Dpi.Fourth;
                        break;
                    default:
                        dpi = ViewModels.Dpi.First;
                        break;
                }
                Application.Current.Dispatcher.Invoke(()=>
                {
                    var dpiView = (DpiAdjustView)DpiChange.Content;
                    dpiView.SetThumbPositionByCallBack(dpi);
                });
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (IsMouse)
            {
                // Writes Index into the MidData shared with the constructor's caller, so the
                // listener and the caller see the same object: 2 for mice, 1 otherwise.
                midData.Index = 2;
                PageNavigate(null, midData);
            }
            else
            {
                midData.Index = 1;
                PageNavigate(null, midData);
            }
        }
        private void LoadPics()
        {
            try
            {
                _storyboard = new Storyboard();

                // i runs 0, 3, … 42, giving 15 frames. Frame 42 loads CD26_click_00042.png and
                // shows at 42 × 30 = 1260 ms.
                for (int i = 0; i <= 43; i += 3)
                {
                    var numberString = string.Format("{0:00000}", i);
                    ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();

                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri("pack://application:,,,/MouseCrossingUI;component/Asserts/CD26_PCshortcutclick/CD26_click_" + numberString + ".png");
                    // OnLoad decodes the PNG fully at EndInit, so the frame does not keep reading
                    // the resource stream.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    ImageBrush imageBrush = new ImageBrush(bitmapImage);

                    // Each frame is its own single-keyframe animation on RectDis.Fill; the longest
                    // one, ending at 1260 ms, sets the length of a loop.
                    DiscreteObjectKeyFrame frame = new DiscreteObjectKeyFrame();
                    frame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 30));
                    frame.Value = imageBrush;

                    animation.KeyFrames.Add(frame);
                    Storyboard.SetTargetProperty(animation, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(animation, RectDis);

                    _storyboard.Children.Add(animation);
                }
                // The storyboard is built before any image loads, so if a frame throws, the catch
                // leaves a partial but non-null storyboard and the Begin in the Loaded handler
                // still has an object to start.
                _storyboard.RepeatBehavior = RepeatBehavior.Forever;

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }

        private void ShortCutView_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (IsMouse == false)
            {
                // Only non-mouse devices show a version here; for mice MouseVersion is never set
                // by this view.
                string version = GetData.GetFWVersion(midData.DeviceInfo.deviceId);

                for (int i = 3; i >= 1; i--)
                {
                    version = version.Insert(i, ".");
                }
                this.MouseVersion = "CD34 " + version;
            }
            if (IsMouse)
            {
                LoadPics();
                _storyboard.Begin();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (IsMouse)
            {
                _storyboard.Stop();
            }
            // Unsubscribing here pairs with the constructor's +=; without it the static event
            // would keep calling UpdateUI after the view is gone.
            LoadDll.ShortCutUpdate -= UpdateUI;
            // A full collection followed by a working-set trim on NT platforms returns memory from
            // the unloaded images to the OS.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (var process = System.Diagnostics.Process.GetCurrentProcess())
                    SetProcessWorkingSetSize(process.Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
        }

        private void IsCross_OnChecked(object sender, RoutedEventArgs e)
        {
            if (!IsFirstDpiSetting)
            {
                // Cross checked means DPI off, so the negation of IsCross is sent; an
                // indeterminate (null) state sends true.
                CrossingServiceHelper.WhenServiceReadyRunNoRet(LoadDll.RpcEnableDPI, midData.DeviceInfo.deviceId, IsCross.IsChecked.HasValue ? (!IsCross.IsChecked.Value) : true);
            }
            LoggerManager.WriteInfo(string.Format("ShortCutview_DeviceId:{0},isCheck:{1}", midData.DeviceInfo.deviceId, IsCross.IsChecked));
            if (IsCross.IsChecked != null && (bool)IsCross.IsChecked)
            {
                // Unchecking the other radio raises Unchecked, not Checked, so each switch sends
                // only one RpcEnableDPI call.
                IsDPI.IsChecked = false;
            }
        }
        private void IsDPI_OnChecked(object sender, RoutedEventArgs e)
        {
            if (!IsFirstDpiSetting)
            {
                // Sends the DPI radio's own state; an indeterminate (null) state sends false.
                CrossingServiceHelper.WhenServiceReadyRunNoRet(LoadDll.RpcEnableDPI, midData.DeviceInfo.deviceId, IsDPI.IsChecked.HasValue ? (bool)IsDPI.IsChecked : false);
            }
            LoggerManager.WriteInfo(string.Format("ShortCutview_DeviceId:{0},isCheck:{1}", midData.DeviceInfo.deviceId, IsDPI.IsChecked));
            if (IsDPI.IsChecked != null && (bool)IsDPI.IsChecked)
            {
                IsCross.IsChecked = false;
            }
        }
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        private void Update_OnClick(object sender, RoutedEventArgs e)
        {
            // The support page is chosen from the thread's UI culture: zh-CN gets the Chinese page,
            // every other culture the English one.
            var cultureStr = Thread.CurrentThread.CurrentUICulture.Name;
            Process process = new Process();
            // Mice and other devices each have their own Chinese/English page constant, and the
            // culture switch picks between them.
            if (IsMouse)
            {
                switch (cultureStr)
                {
                    case "zh-CN":
                        process.StartInfo.FileName = ConstantParam.MOUSE_CN_UPDATE_URL;
                        break;
                    case "en-US":
                    default:
                        process.StartInfo.FileName = ConstantParam.MOUSE_EN_UPDATE_URL;
                        break;
                }
            }
            else
            {
                switch (cultureStr)
                {
                    case "zh-CN":
                        process.StartInfo.FileName = ConstantParam.KEYBOARD_CN_UPDATE_URL;
                        break;
                    case "en-US":
                    default:
                        process.StartInfo.FileName = ConstantParam.KEYBOARD_EN_UPDATE_URL;
                        break;
                }
            }
            // Starts whatever target the selected constant names; the view neither waits for it
            // nor reads its result.
            process.Start();
        }
    }
}
