/*
 * Keeps two host thumbnails stacked in a column on the layout canvas and turns drags into either a
 * swap of the two slots or a switch to the side-by-side layout. SetContext must run first: it
 * stores the view model, sizes the thumbnails from the canvas and places them. Each RepositionHost
 * run reloads hostOne and hostTwo from the view model. DraggingHostThumb sends each drag step to a
 * handler chosen by the dragged thumbnail's slot, and DragFinish snaps both back into the column.
 * Canvas Y grows downward, so slot one sits above the canvas center and slot two below it.
 */
using MouseCrossingUI.CrossingHotZone;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils;
using CommonType = MouseCrossingUI.CrossingHotZone.CommonType;
using MouseCrossingUI.ViewModels;

namespace MouseCrossingUI.CrossingDrag
{
    /// <summary>
    /// Two hosts in a column: thumb1 on top, thumb2 below. The mirror of TwoHostHorizontalState.
    /// </summary>
    public class TwoHostVerticalState : ILayoutState
    {
        /// <summary>
        /// Null until SetContext runs, and every other method dereferences it.
        /// </summary>
        private LayoutCanvasViewModel context = null;
        /// <summary>
        /// Set only by AdjustLayout(true); a sixth of this width is the sideways dead zone in both
        /// drag handlers.
        /// </summary>
        private double thumbWidth;
        private double thumbHeight;

        /// <summary>
        /// Reloaded by every RepositionHost, so after a swap they again name the items now in slot
        /// one and slot two.
        /// </summary>
        private HostItem hostOne;
        private HostItem hostTwo;

        public void SetContext(LayoutCanvasViewModel context)
        {
            this.context = context;
            AdjustLayout(true);
        }

        /// <summary>
        /// Every call ends in OneHostState. Removing thumb1 renumbers thumb2 to 1.
        /// </summary>
        public void DelHostItem(int direction)
        {
            if (direction == CommonType.HOST_DIRECTION_ONE)
            {
                hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
            }
            context.ChangeState(new OneHostState());
        }

        /// <summary>
        /// Nothing changes while the top thumbnail's center stays above CanvasCenter.Y + 4. Past
        /// that line, X decides. With thumbWidth 120 the dead zone is ±20 around the center X. A
        /// center 30 to the left switches to side-by-side with the numbering kept. A center 30 to
        /// the right first makes the dragged item slot two and the other slot one. Inside ±20 the
        /// two slots swap and the column is redrawn.
        /// </summary>
        private void DraggingOneThumb(HostItem draggedHost)
        {
            // 向下过界
            if (draggedHost.centerPoint.YPos < context.CanvasCenter.YPos + 4)
            {
                return;
            }
            // 移至左侧：横向排列，thumb1 在左
            if (draggedHost.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 6)
            {
                context.ChangeState(new TwoHostHorizontalState());
            }
            // 移至右侧：横向排列，thumb2 在左
            else if (draggedHost.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 6)
            {
                draggedHost.Direction = CommonType.HOST_DIRECTION_TWO;
                hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
                context.ChangeState(new TwoHostHorizontalState());
            }
            // 中间：交换上下位置
            else
            {
                draggedHost.Direction = CommonType.HOST_DIRECTION_TWO;
                hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
                // AdjustLayout(false) reloads the items by their new slots and moves the other
                // thumbnail; the dragged one keeps following the pointer because RepositionHost
                // skips it.
                AdjustLayout(false);
            }
        }

        /// <summary>
        /// Mirror of DraggingOneThumb: it waits until the lower center rises above CanvasCenter.Y -
        /// 4. Left then renumbers the dragged item to slot one before switching, right switches
        /// with the numbering kept, and the middle swaps.
        /// </summary>
        private void DraggingHostTwo(HostItem draggedHost)
        {
            // 向上过界
            if (draggedHost.centerPoint.YPos > context.CanvasCenter.YPos - 4)
            {
                return;
            }
            // 移至左侧：横向排列，thumb2 在左
            if (draggedHost.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 6)
            {
                draggedHost.Direction = CommonType.HOST_DIRECTION_ONE;
                hostOne.Direction = CommonType.HOST_DIRECTION_TWO;
                context.ChangeState(new TwoHostHorizontalState());
            }
            // 移至右侧：横向排列，thumb1 在左
            else if (draggedHost.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 6)
            {
                context.ChangeState(new TwoHostHorizontalState());
            }
            // 中间：交换上下位置
            else
            {
                draggedHost.Direction = CommonType.HOST_DIRECTION_ONE;
                hostOne.Direction = CommonType.HOST_DIRECTION_TWO;
                AdjustLayout(false);
            }
        }

        public void DraggingHostThumb(HostItem draggedHost)
        {
            // A slot other than one or two is ignored.
            switch (draggedHost.Direction)
            {
                case CommonType.HOST_DIRECTION_ONE:
                    DraggingOneThumb(draggedHost);
                    break;
                case CommonType.HOST_DIRECTION_TWO:
                    DraggingHostTwo(draggedHost);
                    break;
            }
        }

        public void DragFinish()
        {
            // No thumbnail is dragging any more, so both go back to their column positions.
            AdjustLayout(false);
        }

        private void RepositionHost()
        {
            hostOne = context.GetHostItemByDirection(CommonType.HOST_DIRECTION_ONE);
            hostTwo = context.GetHostItemByDirection(CommonType.HOST_DIRECTION_TWO);

            // If either slot is empty, the fields keep null and nothing moves.
            if (hostOne == null || hostTwo == null)
            {
                return;
            }

            // Half of the thumbnail height plus THUMB_INTERVAL. With height 100 and interval 20,
            // slot one is placed 60 above the canvas center and slot two 60 below.
            CanvasPoint south = new CanvasPoint(0, (thumbHeight + CommonType.THUMB_INTERVAL) / 2);

            // A thumbnail under the pointer is left where it is.
            if (!hostOne.isDragging)
            {
                context.SetPosition(hostOne, context.CanvasCenter - south);
            }
            if (!hostTwo.isDragging)
            {
                context.SetPosition(hostTwo, context.CanvasCenter + south);
            }
        }

        private void AdjustLayout(bool resize)
        {
            // 根据画布大小调整 thumb 的大小
            if (resize)
            {
                // Sizes change only through SetContext; drag steps reuse these values.
                thumbWidth = context.CanvasWidth * CommonType.TWO_THUMB_WEIGHT;
                thumbHeight = context.CanvasHeight * CommonType.TWO_THUMB_WEIGHT;
                context.Resize(thumbWidth, thumbHeight);
            }

            // 调整 thumb 位置
            RepositionHost();
        }

        public void ShowLocalThumbHotZone()
        {
            // Shows the hot zone on the screen edge that faces the other host. A local host on top
            // gets the bottom edge, a local host below gets the top edge, and if neither is local
            // nothing is shown.
            if (hostOne.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.DOWN);
            }
            else if (hostTwo.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.UP);
            }
        }

        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_TWO_V;
        }

        public int GetHostNum()
        {
            return CommonType.TWO_THUMB_NUM;
        }
    }
}
