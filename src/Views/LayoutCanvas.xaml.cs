/*
 * Code-behind for a canvas on which hosts are arranged by dragging thumbs. Drag, resize and delete
 * events are passed to LayoutCanvasViewModel. A refresh asks the service to update the host list,
 * plays a looping loading animation and subscribes DataReceived to LoadDll.LayoutDataSend; a
 * "HostUpdate" message reloads the layout, and a timer restores the refresh button after
 * RefreshTime seconds. The static _midData must be set before the view loads, because loading,
 * refreshing and DataReceived all read its device id.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using MouseCrossingUI.ViewModels;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Utils.LogMgr;
using Color = System.Windows.Media.Color;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace MouseCrossingUI.Views
{
    public partial class LayoutCanvas
    {
        /// <summary>
        /// Used twice with different units: as the milliseconds-per-step factor for animation key
        /// times in LoadPics, and as the seconds for the fallback timer in StartCloseTimer.
        /// </summary>
        public const int RefreshTime = 30;
        private ObservableCollection<HostItem> HostItemData = new ObservableCollection<HostItem>();
        private Storyboard _storyboard;

        public Storyboard GetStoryboard()
        {
            return _storyboard;
        }
        
        /// <summary>
        /// Raised by Add_Click with the shared _midData as the event argument.
        /// </summary>
        public static event EventHandler<MidData> PageNavigate;

        public LayoutCanvasViewModel layoutCanvasViewModel;
        /// <summary>
        /// Static and shared; its DeviceInfo.deviceId is read on load, on refresh and on each host
        /// update.
        /// </summary>
        public static MidData _midData;
        /// <summary>
        /// Points to the most recently constructed instance.
        /// </summary>
        public static LayoutCanvas Current;

        public LayoutCanvas()
        {
            InitializeComponent();
            // Starts the view model at zero size; the real size arrives through
            // LayoutCanvas_SizeChanged.
            layoutCanvasViewModel = new LayoutCanvasViewModel(this, 0, 0);
            LayoutCanvasControl.DataContext = layoutCanvasViewModel;
            Current = this;

            // Builds the storyboard here so _storyboard exists before any refresh, timer tick or
            // unload calls Begin or Stop on it; RectDis exists only after InitializeComponent.
            LoadPics();
        }

        private void LayoutCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(sender is Canvas canvas)) return;
            if (layoutCanvasViewModel == null) return;
            // A canvas that has not been measured yet reports zero width, so no size is passed
            // until it has one.
            if (canvas.ActualWidth <= 0) return;

            layoutCanvasViewModel.SetCanvasSize(canvas.ActualWidth, canvas.ActualHeight);
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Each thumb's DataContext is the HostItem it represents; other senders are ignored.
            if (!(sender is Thumb thumb)) return;
            if (!(thumb.DataContext is HostItem hostItem)) return;

            layoutCanvasViewModel.StartDrag(hostItem);
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!(sender is Thumb thumb)) return;
            if (!(thumb.DataContext is HostItem hostItem)) return;

            layoutCanvasViewModel.Dragging(hostItem, e.HorizontalChange, e.VerticalChange);

            // Throttles the hot-zone refresh to once per second. Because the field starts at 0,
            // the first delta always triggers it; after that, a delta 1500 ms after the last
            // refresh triggers it and resets the mark, while one at 600 ms does not.
            if ((DateTime.Now.Ticks - dragDeltaTimeInterval) / TimeSpan.TicksPerMillisecond > CLICK_THUMB_TIME_DELTA_MILLIS)
            {
                layoutCanvasViewModel?.DragShowHostHotZone();
                dragDeltaTimeInterval = DateTime.Now.Ticks;
            }
        }

        const int CLICK_THUMB_TIME_DELTA_MILLIS = 1 * 1000;
        const int CLICK_THUMB_TIME_COMPLETE_MILLIS = 200;
        /// <summary>
        /// Tick count of the last hot-zone refresh, shared by DragDelta and DragCompleted; it is
        /// not reset when a new drag starts.
        /// </summary>
        long dragDeltaTimeInterval = 0;
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (!(sender is Thumb thumb)) return;
            if (!(thumb.DataContext is HostItem hostItem)) return;
            layoutCanvasViewModel.EndDrag(hostItem);
            // The hot zone is shown again on release
            // only if more than 200 ms have passed since the last refresh during the drag.
            if ((DateTime.Now.Ticks - dragDeltaTimeInterval)/TimeSpan.TicksPerMillisecond > CLICK_THUMB_TIME_COMPLETE_MILLIS)
            {
                layoutCanvasViewModel?.DragShowHostHotZone();
            }
        }

        private void MenuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem menuItem)) return;
            // The menu item's parent is the ContextMenu, whose DataContext is the HostItem that
            // was right-clicked.
            if (!(menuItem.Parent is ContextMenu menu)) return;
            if (!(menu.DataContext is HostItem hostItem)) return;

            layoutCanvasViewModel.Delete(hostItem);
        }

        private void LayoutCanvas_OnLoaded(object sender, RoutedEventArgs e)
        {
            ResourceDictionary resLang = Utils.Util.GetCurrentResourceDictionary();
            layoutCanvasViewModel.DeviceID = _midData.DeviceInfo.deviceId;
            // DeviceID has to be assigned before Loaded so the view model loads the layout for the
            // right device.
            layoutCanvasViewModel.Loaded();
            // With more than one host on the canvas, LeftDownG1's content is replaced by a
            // localized hint anchored to the bottom; the tooltip repeats the text because it wraps
            // within 540 px.
            if (layoutCanvasViewModel.GetThumbNum() > 1)
            {
                LeftDownG1.Children.Clear();
                TextBlock textBlock = new TextBlock();
                textBlock.Text = resLang["layoutcanvas_page_confirm_cursor"].ToString();
                textBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                textBlock.FontSize = 20;
                textBlock.Opacity = 0.9;
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.HorizontalAlignment = HorizontalAlignment.Center;
                textBlock.TextAlignment = TextAlignment.Center;
                textBlock.FontWeight = FontWeight.FromOpenTypeWeight(400);
                textBlock.Margin = new Thickness(0,0,0,0);
                textBlock.TextWrapping = TextWrapping.Wrap;
                textBlock.LineHeight = 23;
                textBlock.Width = 540;
                textBlock.ToolTip = new ToolTip()
                {
                    Content = resLang["layoutcanvas_page_confirm_cursor"].ToString(),
                    Style = (System.Windows.Style)this.FindResource("FlowToolTip"),
                    BorderBrush = new SolidColorBrush(Colors.Transparent),
                    BorderThickness = new Thickness(0),
                };
                LeftDownG1.Children.Add(textBlock);
                LeftDownG1.VerticalAlignment = VerticalAlignment.Bottom;
            }
            
            // Refresh_Tip is a persisted user setting: the refresh tip is shown only while it is 0
            // or less, and setting it to 1 and saving stops it from appearing on later loads.
            if (Properties.Settings.Default.Refresh_Tip <= 0)
            {
                RefreshTip.Visibility = Visibility.Visible;
                Properties.Settings.Default.Refresh_Tip = 1;
                Properties.Settings.Default.Save();
            }
        }

        private void LayoutCanvas_OnUnloaded(object sender, RoutedEventArgs e)
        {
            layoutCanvasViewModel.Unloaded();
            // Removes the update subscription in case a refresh is still waiting, and stops the
            // loading animation.
            LoadDll.LayoutDataSend -= DataReceived;
            _storyboard.Stop();
        }

        private void TestLayout()
        {
            var host1 = new HostInfo
            {
                name = "My PC",
                type = 2,
                index = 0,
                isLocalHost = 1,
                position = 1,
            };

            var host2 = new HostInfo
            {
                name = "My PAD",
                type = 3,
                index = 1,
                isLocalHost = 0,
                position = 2,
            };

            var host3 = new HostInfo
            {
                name = "My MAC",
                type = 4,
                index = 2,
                isLocalHost = 0,
                position = 3,
            };

            var hosts = new HostInfo[] { host1, host2, host3 };
            layoutCanvasViewModel.SetLayoutInfo(3, hosts);
        }
        private void LoadPics()
        {
            try
            {
                _storyboard = new Storyboard();

                // 360 / 5 is 72, so with a step of 3 the loop runs for i = 0, 3, ..., 69, giving
                // 24 frames. Frame i=3 loads the image named "0003" and shows at 3 × 30 = 90 ms;
                // the last frame, i=69, shows at 2070 ms.
                for (int i = 0; i < 360 / 5; i += 3)
                {
                    var name = String.Format("{0:0000}", i);
                    var objectAnimation = new ObjectAnimationUsingKeyFrames();
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(@"pack://application:,,,/MouseCrossingUI;component/Asserts/loading/loading 24dp_" + name + ".png");
                    // OnLoad reads the whole image at EndInit, so the brush does not depend on the
                    // resource stream later.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    var imageBrush = new ImageBrush(image);
                    var discreteObjectKeyFrame = new DiscreteObjectKeyFrame();
                    discreteObjectKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * RefreshTime));
                    discreteObjectKeyFrame.Value = imageBrush;
                    objectAnimation.KeyFrames.Add(discreteObjectKeyFrame);
                    // Each frame gets its own animation with one discrete key frame, and each
                    // targets RectDis's Fill.
                    Storyboard.SetTargetProperty(objectAnimation, new PropertyPath("(Rectangle.Fill)"));
                    Storyboard.SetTarget(objectAnimation, RectDis);
                    _storyboard.Children.Add(objectAnimation);
                }

                // Loops until it is stopped by TimeTick, DataReceived or LayoutCanvas_OnUnloaded.
                _storyboard.RepeatBehavior = RepeatBehavior.Forever;
            }
            catch (Exception exception)
            {
                // A failure here is only written to the console; _storyboard may then hold only
                // the frames added before the error.
                Console.WriteLine(exception.Message);
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Sets the shared navigation index before handing _midData to the PageNavigate
            // subscribers.
            _midData.Index = 4;
            PageNavigate.Invoke(null, _midData);
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Hides the refresh button and shows the animated indicator in its place.
            RefreshButton.Visibility = Visibility.Collapsed;
            RectDis.Visibility = Visibility.Visible;
            _storyboard.Begin();
            // Asks the service to refresh the host list for the current device once the service is
            // ready.
            CrossingServiceHelper.WhenServiceReadyRunBool(LoadDll.RpcUpdateList, _midData.DeviceInfo.deviceId);
            LoggerManager.WriteInfo($"RpcUpdateList={_midData.DeviceInfo.deviceId}");
            LoggerManager.WriteInfo("start LayoutDataSend");
            
            // Subscribes after sending the request; DataReceived removes this subscription when
            // the update arrives.
            LoadDll.LayoutDataSend += DataReceived;
            // Fallback that restores the button if no update ends the refresh.
            StartCloseTimer();
        }

        public void StartCloseTimer()
        {
            // A new timer is created on each call; TimeTick stops it and detaches itself, so each
            // timer fires only once, 30 seconds after it starts.
            DispatcherTimer myTimer = new DispatcherTimer();
            myTimer.Interval = TimeSpan.FromSeconds(RefreshTime);
            myTimer.Tick += new EventHandler(TimeTick);
            myTimer.Start();
        }
        private void TimeTick(object sender, EventArgs e)
        {
            try
            {
                DispatcherTimer timer = (DispatcherTimer)sender;
                timer.Stop();
                // A new delegate built for the same instance and method compares equal to the one
                // added, so this removes the handler.
                timer.Tick -= new EventHandler(TimeTick);
                ShowMessage();
                _storyboard.Stop();
                RectDis.Visibility = Visibility.Collapsed;
                RefreshButton.Visibility = Visibility.Visible;
                // Also resets the matching indicator and button on MainView.Current.
                MainView.Current.RectDis.Visibility = Visibility.Collapsed;
                MainView.Current.RefreshButton.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public async void ShowMessage()
        {
            // The message is shown only while there are fewer hosts than
            // LayoutCanvasViewModel.MAX_HOST_COUNT.
            if (layoutCanvasViewModel.GetThumbNum() < LayoutCanvasViewModel.MAX_HOST_COUNT)
            {
                // The 3-second wait runs on a pool thread so the UI thread is not blocked; each
                // visibility change is sent back to the UI thread through the dispatcher.
                await Task.Run(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Message.Visibility = Visibility.Visible;
                    });
                    System.Threading.Thread.Sleep(3000);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Message.Visibility = Visibility.Collapsed;
                    });
                });
            }
        }

        /// <summary>
        /// Handles LayoutDataSend, which may be raised off the UI thread, so the work is sent to
        /// the dispatcher. Only the "HostUpdate" message is acted on; any other string is ignored.
        /// </summary>
        public void DataReceived(object sender, string e)
        {
            if (e == "HostUpdate")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        _storyboard.Stop();
                        RefreshButton.Visibility = Visibility.Visible;
                        RectDis.Visibility = Visibility.Collapsed;
                        // Unsubscribes before reloading, so only the first "HostUpdate" after a
                        // refresh click reloads the layout.
                        LoadDll.LayoutDataSend -= DataReceived;
                        layoutCanvasViewModel.DeviceID = _midData.DeviceInfo.deviceId;
                        layoutCanvasViewModel.Loaded();
                    }
                    catch (Exception exception)
                    {
                        // Errors are logged instead of propagating out of the dispatcher call.
                        LoggerManager.WriteError($"DataReceived:{exception.Message}");
                    }
                });
            }
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left click on this element hides the first-run refresh tip.
            RefreshTip.Visibility = Visibility.Collapsed;
        }
    }
}
