/*
 * Implements a four-stop DPI slider: dragging the Thumb or clicking SliderCanvas snaps it to the
 * left end or to one of the Elltag1–Elltag3 ellipses, and the matching Dpi value is passed to
 * DpiAdjustViewModel. The reverse path, SetThumbPositionByDpiValue, places the thumb from a Dpi
 * value, both on load and when SetThumbPositionByCallBack is called from outside. After every
 * placement, backBorder is resized to the thumb's left offset minus WIDTH_ACTUAL, so the filled
 * track follows the thumb.
 */
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.ViewModels;

namespace MouseCrossingUI.Views
{
    /// <summary>
    /// DpiAdjustView.xaml 的交互逻辑
    /// </summary>
    public partial class DpiAdjustView : UserControl
    {
        private DpiAdjustViewModel dpiAdjustViewModel;
        public DpiAdjustView(MidData midData)
        {
            InitializeComponent();
            // 创建ViewModel
            dpiAdjustViewModel = new DpiAdjustViewModel();
            dpiAdjustViewModel.midData = midData;
            // 设置为DataContext
            DataContext = dpiAdjustViewModel;
        }

        private void DpiAdjustView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // This runs on Loaded rather than in the constructor because placement uses
            // myThumb.ActualWidth, which is zero before layout.
            Dpi currentDpiValue = dpiAdjustViewModel.GetCurrentDpiValue();
            SetThumbPositionByDpiValue(currentDpiValue);
            // The fill width is the thumb's left minus 2.5, floored at 0: a thumb at left 95 gives
            // a backBorder 92.5 wide, and a thumb at 0 gives 0.
            if (Canvas.GetLeft(myThumb) - WIDTH_ACTUAL < 0)
            {
                backBorder.Width = 0;
            }
            else
            {
                backBorder.Width = Canvas.GetLeft(myThumb) - WIDTH_ACTUAL;
            }
        }


        private void Thumb_OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // DragDelta leaves the thumb wherever the drag put it; this snaps it to a stop and
            // commits the Dpi value only once the drag ends.
            double thumbXPosition = Canvas.GetLeft(myThumb);
            SetThumbPositionByPos(thumbXPosition);

            if (Canvas.GetLeft(myThumb) - WIDTH_ACTUAL < 0)
            {
                backBorder.Width = 0;
            }
            else
            {
                backBorder.Width = Canvas.GetLeft(myThumb) - WIDTH_ACTUAL;
            }
        }

        private void Thumb_OnDragStarted(object sender, DragStartedEventArgs e)
        {
        }

        //计算背景确定Thumb位置
        private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb) sender;
            // Moves the thumb live by the drag offset, with no snapping and no view model update.
            // Left is kept at 0 or more and, once within 25 of the canvas width, is held at Width
            // - 23.
            double left = Canvas.GetLeft(thumb) + e.HorizontalChange;
            if (left <= 0)
            {
                left = 0;
            }

            if (left >= SliderCanvas.Width - 25)
            {
                left = SliderCanvas.Width - 23;
            }

            Canvas.SetLeft(thumb, left);
            if (Canvas.GetLeft(thumb) - WIDTH_ACTUAL < 0)
            {
                backBorder.Width = 0;
            }
            else
            {
                backBorder.Width = Canvas.GetLeft(thumb) - WIDTH_ACTUAL;
            }
        }

        //记录鼠标放置坐标
        private Point clickPoint;

        /// <summary>
        /// Offset subtracted from the thumb's left edge to get the backBorder fill width.
        /// </summary>
        private const double WIDTH_ACTUAL = 2.5;

        private const double ZERO_WIDTH = 0;
        //点击Slider Canvas
        private void SliderCanvas_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Uses the position recorded by the last MouseMove over SliderCanvas, not the position
            // carried by this event.
            SetThumbPositionByPos(clickPoint.X);
            if (Canvas.GetLeft(myThumb) - WIDTH_ACTUAL < 0)
            {
                backBorder.Width = 0;
            }
            else
            {
                backBorder.Width = Canvas.GetLeft(myThumb) - WIDTH_ACTUAL;
            }
        }

        private void SliderCanvas_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Tracked continuously so that a following left-button press knows where on the canvas
            // it landed.
            clickPoint = e.GetPosition(this.SliderCanvas);
        }


        //根据Thumb的x坐标确定dpi档位
        private void SetThumbPositionByPos(double thumbXPosition)
        {
            // The first boundary is half of Elltag1's left minus half the thumb width. With
            // Elltag1 at 100, Elltag2 at 200 and a thumb 20 wide, the boundary is 40. So x below
            // 40 gives First at 0, x from 40 to 140 gives Second with the thumb at 95, x from 140
            // to 240 gives Third, and x above 240 gives Fourth.
            double leftFirstEllipsePos = (double) Elltag1.GetValue(Canvas.LeftProperty) / 2 - myThumb.ActualWidth / 2;

            if (thumbXPosition < leftFirstEllipsePos)
            {
                Canvas.SetLeft(myThumb, ZERO_WIDTH);
                dpiAdjustViewModel.SetCurrentValue(Dpi.First);
            }

            if (thumbXPosition > leftFirstEllipsePos &&
                thumbXPosition < leftFirstEllipsePos + (double) Elltag1.GetValue(Canvas.LeftProperty))
            {
                // Each stop is the ellipse's left minus a quarter of the thumb width, the same
                // offset SetThumbPositionByDpiValue uses, so both paths land on identical
                // positions.
                Canvas.SetLeft(myThumb, (double) Elltag1.GetValue(Canvas.LeftProperty) - myThumb.ActualWidth / 4);
                dpiAdjustViewModel.SetCurrentValue(Dpi.Second);
            }

            if (thumbXPosition > leftFirstEllipsePos + (double) Elltag1.GetValue(Canvas.LeftProperty) &&
                thumbXPosition < leftFirstEllipsePos + (double) Elltag2.GetValue(Canvas.LeftProperty))
            {
                Canvas.SetLeft(myThumb, (double) Elltag2.GetValue(Canvas.LeftProperty) - myThumb.ActualWidth / 4);
                dpiAdjustViewModel.SetCurrentValue(Dpi.Third);
            }

            if (thumbXPosition > leftFirstEllipsePos + (double) Elltag2.GetValue(Canvas.LeftProperty))
            {
                Canvas.SetLeft(myThumb, (double) Elltag3.GetValue(Canvas.LeftProperty) - myThumb.ActualWidth / 4);
                dpiAdjustViewModel.SetCurrentValue(Dpi.Fourth);
            }
        }

        //根据Dpi确定Thumb x坐标
        public void SetThumbPositionByDpiValue(Dpi dpiValue)
        {
            switch (dpiValue)
            {
                case Dpi.First:
                    Canvas.SetLeft(myThumb, ZERO_WIDTH);
                    break;
                case Dpi.Second:
                    Canvas.SetLeft(myThumb, (double) Elltag1.GetValue(Canvas.LeftProperty) - myThumb.ActualWidth / 4);
                    break;
                case Dpi.Third:
                    Canvas.SetLeft(myThumb, (double) Elltag2.GetValue(Canvas.LeftProperty) - myThumb.ActualWidth / 4);
                    break;
                case Dpi.Fourth:
                    Canvas.SetLeft(myThumb, (double) Elltag3.GetValue(Canvas.LeftProperty) - myThumb.ActualWidth / 4);
                    break;
            }
        }

        public void SetThumbPositionByCallBack(Dpi dpiValue)
        {
            // Unlike the drag and click paths, this does not call SetCurrentValue; it only moves
            // the thumb, refreshes the fill and updates the tooltip.
            SetThumbPositionByDpiValue(dpiValue);
            if (Canvas.GetLeft(myThumb) - WIDTH_ACTUAL < 0)
            {
                backBorder.Width = 0;
            }
            else
            {
                backBorder.Width = Canvas.GetLeft(myThumb) - WIDTH_ACTUAL;
            }

            // The tooltip shows the enum's underlying integer value.
            dpiAdjustViewModel.DpiToolTip = ((int) dpiValue).ToString();
        }
    }
}
