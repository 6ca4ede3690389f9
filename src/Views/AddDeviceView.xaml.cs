/*
 * Plays two looping frame-by-frame animations, one for each connection type, and navigates back
 * through a static event. LoadPics builds each Storyboard up front from every third numbered PNG,
 * with one discrete key frame per image targeting a rectangle's Fill. The storyboards start in the
 * constructor and again on each load, and stop on unload. On unload the view also forces a garbage
 * collection and trims the process working set. midData decides both where GoBack returns to and
 * whether the titles are shown.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils;


namespace MouseCrossingUI.Views
{
    /// <summary>
    /// AddDeviceView.xaml 的交互逻辑
    /// </summary>
    public partial class AddDeviceView : UserControl
    {
        /// <summary>
        /// The same object is passed to PageNavigate handlers by GoBack after its Index is set.
        /// </summary>
        public MidData midData { get; set; } = new MidData();

        public AddDeviceView()
        {
            InitializeComponent();
            LoadPics();
            _storyboard1.Begin();
            _storyboard2.Begin();
        }

        Storyboard _storyboard1 = null;
        Storyboard _storyboard2 = null;
        private void LoadPics()
        {
            try
            {
                _storyboard1 = new Storyboard();
                // Frames 0, 3, 6 up to 387 are loaded, 130 images in all. Frame i is set at i × 30
                // ms, so consecutive images are 90 ms apart and the last one is set at 11.61 s
                // before the loop repeats.
                for (int i = 0; i <= 389; i += 3)
                {
                    string str = string.Format("{0:00000}", i);
                    var animation = new ObjectAnimationUsingKeyFrames();
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri($@"pack://application:,,,/MouseCrossingUI;component/Asserts/pc_mouse_bluetooth_connect/pc_mouse_bluetooth_connect_{str}.png", UriKind.Absolute);
                    // OnLoad decodes each image fully at EndInit, so every frame is in memory once
                    // LoadPics returns.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    ImageBrush imageBrush = new ImageBrush(bitmapImage);
                    animation.KeyFrames.Add(new DiscreteObjectKeyFrame { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 30)), Value = imageBrush });
                    Storyboard.SetTargetProperty(animation, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(animation, RectDis1);
                    _storyboard1.Children.Add(animation);
                }
                _storyboard1.RepeatBehavior = RepeatBehavior.Forever;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            try
            {
                _storyboard2 = new Storyboard();

                // Same scheme for the second animation: frames 0 to 330 in steps of 3, 111 images,
                // with the last set at 9.9 s.
                for (int i = 0; i <= 330; i += 3)
                {
                    string str = string.Format("{0:00000}", i);
                    var animation = new ObjectAnimationUsingKeyFrames();
                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri($@"pack://application:,,,/MouseCrossingUI;component/Asserts/pc_mouse_2_4G_connect/pc_mouse_2_4G_connect_{str}.png", UriKind.Absolute);
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    ImageBrush imageBrush = new ImageBrush(bitmapImage);
                    animation.KeyFrames.Add(new DiscreteObjectKeyFrame { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * 30)), Value = imageBrush });
                    Storyboard.SetTargetProperty(animation, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(animation, RectDis2);
                    _storyboard2.Children.Add(animation);
                }
                _storyboard2.RepeatBehavior = RepeatBehavior.Forever;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, IntPtr minSize, IntPtr maxSize);

        public static event EventHandler<MidData> PageNavigate;
        /// <summary>
        /// Sends Index 1 when the view was reached from the device list and 2 otherwise. The
        /// PageNavigate handler decides what each number opens, and the static event is raised with
        /// a null sender.
        /// </summary>
        private void GoBack(object sender, RoutedEventArgs e)//回退到MainView页面
        {
            if (midData.IsFromDeviceList)
            {
                midData.Index = 1;
                PageNavigate(null, midData);
            }
            else
            {
                midData.Index = 2;
                PageNavigate(null, midData);
                
            }
            
        }

        /// <summary>
        /// Stops both animations, then collects garbage and waits for finalizers so the freed frame
        /// images can be reclaimed. On Windows NT it then passes -1 for both sizes to
        /// SetProcessWorkingSetSize, which asks the OS to trim the working set as far as it can.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _storyboard1.Stop();
            _storyboard2.Stop();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (var process = Process.GetCurrentProcess())
                    SetProcessWorkingSetSize(process.Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
        }

        private void AddDeviceView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The view is kept across visits: the animations stopped on unload start again here.
            _storyboard1.Begin();
            _storyboard2.Begin();
            // Runs on every load, so a changed midData takes effect on the next visit.
            if (midData.IsFromDeviceList)
            {
                bluetooth_title.Visibility = Visibility.Hidden;
                usb_title.Visibility = Visibility.Hidden;
            }
            else
            {
                bluetooth_title.Visibility = Visibility.Visible;
                usb_title.Visibility = Visibility.Visible;
            }
        }
    }
}
