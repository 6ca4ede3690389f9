/*
 * Implements the three-thumb column: the items holding HOST_DIRECTION_ONE, TWO and THREE are
 * stacked one thumbHeight plus THUMB_INTERVAL apart, with TWO on CanvasCenter. SetContext sizes
 * and places them. During a drag, the item's Direction selects a handler whose thresholds, in
 * fractions of thumbWidth and thumbHeight around the centre, choose between ignoring the move,
 * swapping neighbours within the column, or rewriting Directions and switching to ThreeHostState7,
 * ThreeHostStateR7, ThreeHostStateRL or ThreeHostStateL. The host fields come only from
 * RepositionThumb, so SetContext must run first.
 */
using MouseCrossingUI.CrossingHotZone;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils;
using CommonType = MouseCrossingUI.CrossingHotZone.CommonType;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.ViewModels;

namespace MouseCrossingUI.CrossingDrag
{
    public class ThreeHostVerticalState : ILayoutState
    {
        /// <summary>
        /// Assigned in SetContext; every other member relies on it.
        /// </summary>
        private LayoutCanvasViewModel context = null;
        private double thumbWidth;
        private double thumbHeight;

        /// <summary>
        /// Reloaded by Direction on each RepositionThumb call: hostOne holds ONE, hostTwo holds TWO
        /// and hostThree holds THREE.
        /// </summary>
        private HostItem hostOne;
        private HostItem hostTwo;
        private HostItem hostThree;

        public void SetContext(LayoutCanvasViewModel context)
        {
            this.context = context;
            AdjustLayout(true);
        }

        /// <summary>
        /// Closes the gap by moving each item below the removed one up one Direction, so in each
        /// handled case the survivors hold ONE and TWO before TwoHostVerticalState. Removing ONE
        /// moves TWO to ONE and THREE to TWO, removing TWO moves THREE up, and removing THREE
        /// changes nothing.
        /// </summary>
        public void DelHostItem(int direction)
        {
            switch (direction)
            {
                case CommonType.HOST_DIRECTION_ONE:
                    hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
                    hostThree.Direction = CommonType.HOST_DIRECTION_TWO;
                    context.ChangeState(new TwoHostVerticalState());
                    break;
                case CommonType.HOST_DIRECTION_TWO:
                    hostThree.Direction = CommonType.HOST_DIRECTION_TWO;
                    context.ChangeState(new TwoHostVerticalState());
                    break;
                case CommonType.HOST_DIRECTION_THREE:
                    context.ChangeState(new TwoHostVerticalState());
                    break;
            }
        }

        private void DraggingOneThumb(HostItem draggedOneThumb)
        {
            // The top item is ignored while its centre stays above CanvasCenter.YPos -
            // thumbHeight/2.
            if (draggedOneThumb.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 2)
            {
                return;
            }
            // 左半部分
            if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 6)
            {
                // Left of centre - thumbWidth/6: ThreeHostState7 with Directions unchanged.
                context.ChangeState(new ThreeHostState7());
                return;
            }
            // thumb1 在右半部分
            if (draggedOneThumb.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 6)
            {
                // Right of centre + thumbWidth/6: the item and the middle one trade Directions,
                // and hostThree is given the THREE it already holds, before ThreeHostStateR7.
                draggedOneThumb.Direction = CommonType.HOST_DIRECTION_TWO;
                hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
                hostThree.Direction = CommonType.HOST_DIRECTION_THREE;
                context.ChangeState(new ThreeHostStateR7());
                return;
            }
            // 中间部分
            draggedOneThumb.Direction = CommonType.HOST_DIRECTION_TWO;
            // Inside the strip thumbWidth/3 wide around the centre, the item swaps with the middle
            // one and stays; AdjustLayout re-reads the slots so the former middle item snaps to
            // the top.
            hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
            AdjustLayout(false);
            return;
        }

        /// <summary>
        /// Sorts the middle item's centre into four corner regions and a central strip. A corner
        /// matches when the item is more than thumbWidth/2 off centre on that side of the centre
        /// line, or more than thumbWidth/6 off centre and past thumbHeight/2 + THUMB_INTERVAL
        /// vertically. The upper regions are tested first, so they win on the centre line. Example
        /// with thumbWidth 120 on the centre line: an X offset of -70 goes upper-left, but -40
        /// matches nothing.
        /// </summary>
        private void DraggingTwoThumb(HostItem draggedTwoThumb)
        {
            // 最上面
            if (draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 2 && draggedTwoThumb.centerPoint.YPos <= context.CanvasCenter.YPos ||
                draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 6 && draggedTwoThumb.centerPoint.YPos <= context.CanvasCenter.YPos - thumbHeight / 2 - CommonType.THUMB_INTERVAL)
            {
                // Upper left: the item takes ONE and the top item TWO before ThreeHostState7.
                draggedTwoThumb.Direction = CommonType.HOST_DIRECTION_ONE;
                hostOne.Direction = CommonType.HOST_DIRECTION_TWO;
                context.ChangeState(new ThreeHostState7());
                return;
            }
            else if (draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 2 && draggedTwoThumb.centerPoint.YPos <= context.CanvasCenter.YPos ||
    draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 6 && draggedTwoThumb.centerPoint.YPos <= context.CanvasCenter.YPos - thumbHeight / 2 - CommonType.THUMB_INTERVAL)
            {
                // Upper right: ThreeHostStateR7 with Directions unchanged.
                context.ChangeState(new ThreeHostStateR7());
                return;
            }
            else if (draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 2 && draggedTwoThumb.centerPoint.YPos >= context.CanvasCenter.YPos ||
    draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 6 && draggedTwoThumb.centerPoint.YPos >= context.CanvasCenter.YPos + thumbHeight / 2 + CommonType.THUMB_INTERVAL)
            {
                // Lower left: the item takes ONE, the top item THREE and the bottom item TWO
                // before ThreeHostStateRL.
                draggedTwoThumb.Direction = CommonType.HOST_DIRECTION_ONE;
                hostOne.Direction = CommonType.HOST_DIRECTION_THREE;
                hostThree.Direction = CommonType.HOST_DIRECTION_TWO;
                context.ChangeState(new ThreeHostStateRL());
                return;
            }
            else if (draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 2 && draggedTwoThumb.centerPoint.YPos >= context.CanvasCenter.YPos ||
    draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 6 && draggedTwoThumb.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 2 + CommonType.THUMB_INTERVAL)
            {
                // Lower right: the top and bottom items trade ONE and THREE, the dragged item
                // keeps TWO, and ThreeHostStateL follows.
                hostOne.Direction = CommonType.HOST_DIRECTION_THREE;
                hostThree.Direction = CommonType.HOST_DIRECTION_ONE;
                context.ChangeState(new ThreeHostStateL());
                return;
            }
            else if (draggedTwoThumb.centerPoint.XPos >= context.CanvasCenter.XPos - thumbWidth / 6 && draggedTwoThumb.centerPoint.XPos <= context.CanvasCenter.XPos + thumbWidth / 6)
            {
                // In the central strip, the item swaps with the top or bottom neighbour once its
                // centre is past thumbHeight/2 + THUMB_INTERVAL from the centre line. In between
                // no Direction changes, but AdjustLayout still re-places the other thumbs.
                if (draggedTwoThumb.centerPoint.YPos <= context.CanvasCenter.YPos - thumbHeight / 2 - CommonType.THUMB_INTERVAL)
                {
                    draggedTwoThumb.Direction = CommonType.HOST_DIRECTION_ONE;
                    hostOne.Direction = CommonType.HOST_DIRECTION_TWO;
                }
                else if(draggedTwoThumb.centerPoint.YPos >= context.CanvasCenter.YPos + thumbHeight / 2 + CommonType.THUMB_INTERVAL)
                {
                    draggedTwoThumb.Direction = CommonType.HOST_DIRECTION_THREE;
                    hostThree.Direction = CommonType.HOST_DIRECTION_TWO;
                }
                AdjustLayout(false);
                return;
            }
        }

        private void DraggingThreeThumb(HostItem draggedThreeThumb)
        {
            // The bottom item is ignored while its centre stays below CanvasCenter.YPos +
            // thumbHeight/2.
            if (draggedThreeThumb.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 2)
            {
                return;
            }
            // 左半部分
            if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 6)
            {
                // Left of centre - thumbWidth/6: the item becomes ONE and the top item THREE, and
                // hostTwo is given the TWO it already holds, before ThreeHostStateRL.
                draggedThreeThumb.Direction = CommonType.HOST_DIRECTION_ONE;
                hostOne.Direction = CommonType.HOST_DIRECTION_THREE;
                hostTwo.Direction = CommonType.HOST_DIRECTION_TWO;
                context.ChangeState(new ThreeHostStateRL());
                return;
            }
            // 右半部分
            if (draggedThreeThumb.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 6)
            {
                // Right of centre + thumbWidth/6: the item takes TWO, the top item THREE and the
                // middle item ONE before ThreeHostStateL.
                draggedThreeThumb.Direction = CommonType.HOST_DIRECTION_TWO;
                hostOne.Direction = CommonType.HOST_DIRECTION_THREE;
                hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
                context.ChangeState(new ThreeHostStateL());
                return;
            }
            // 中间
            draggedThreeThumb.Direction = CommonType.HOST_DIRECTION_TWO;
            // In the central strip, the item swaps with the middle one in place, so the former
            // middle item snaps to the bottom.
            hostTwo.Direction = CommonType.HOST_DIRECTION_THREE;
            AdjustLayout(false);
        }

        /// <summary>
        /// Runs on each drag move; after an in-place swap, later moves of the same drag go to the
        /// handler for the item's new Direction. Other Directions are ignored.
        /// </summary>
        public void DraggingHostThumb(HostItem draggedHost)
        {
            switch (draggedHost.Direction)
            {
                case CommonType.HOST_DIRECTION_ONE:
                    DraggingOneThumb(draggedHost);
                    break;
                case CommonType.HOST_DIRECTION_TWO:
                    DraggingTwoThumb(draggedHost);
                    break;
                case CommonType.HOST_DIRECTION_THREE:
                    DraggingThreeThumb(draggedHost);
                    break;
            }
        }

        /// <summary>
        /// Re-places all thumbs at the stored size once the drag ends.
        /// </summary>
        public void DragFinish()
        {
            AdjustLayout(false);
        }

        /// <summary>
        /// Puts TWO on CanvasCenter, with ONE one step of thumbHeight + THUMB_INTERVAL before it on
        /// the Y axis and THREE one step after it. Any item flagged isDragging is skipped. Example:
        /// thumbHeight 100 and an interval of 10 give Y offsets of -110, 0 and +110.
        /// </summary>
        private void RepositionThumb()
        {
            hostOne = context.GetHostItemByDirection(CommonType.HOST_DIRECTION_ONE);
            hostTwo = context.GetHostItemByDirection(CommonType.HOST_DIRECTION_TWO);
            hostThree = context.GetHostItemByDirection(CommonType.HOST_DIRECTION_THREE);

            // If any slot is empty, this is logged and all placement stops.
            if (hostOne == null || hostTwo == null || hostThree == null)
            {
                LoggerManager.WriteInfo("there host vertical state has wrong position");
                return;
            }

            CanvasPoint verticalSpace = new CanvasPoint(0, thumbHeight + CommonType.THUMB_INTERVAL);

            if (!hostOne.isDragging)
            {
                context.SetPosition(hostOne, context.CanvasCenter - verticalSpace);
            }
            if (!hostTwo.isDragging)
            {
                context.SetPosition(hostTwo, context.CanvasCenter);
            }
            if (!hostThree.isDragging)
            {
                context.SetPosition(hostThree, context.CanvasCenter + verticalSpace);
            }
        }

        /// <summary>
        /// With resize true, thumb size is recomputed as the canvas size times THREE_THUMB_WEIGHT
        /// and applied via context.Resize before positioning.
        /// </summary>
        private void AdjustLayout(bool resize)
        {
            if (resize)
            {
                thumbWidth = context.CanvasWidth * CommonType.THREE_THUMB_WEIGHT;
                thumbHeight = context.CanvasHeight * CommonType.THREE_THUMB_WEIGHT;
                context.Resize(thumbWidth, thumbHeight);
            }

            // 调整 thumb 位置
            RepositionThumb();
        }

        /// <summary>
        /// The top item shows a DOWN zone, the middle one UP and DOWN, and the bottom one UP; the
        /// first local item in ONE, TWO, THREE order is used, and with none local nothing is shown.
        /// </summary>
        public void ShowLocalThumbHotZone()
        {
            if (hostOne.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.DOWN);
            }
            else if (hostTwo.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowTwoHotZone(CrossHotZoneManager.HotZonePosition.UP,
                    CrossHotZoneManager.HotZonePosition.DOWN);
            }
            else if (hostThree.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.UP);
            }
        }

        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_THREE_V;
        }

        public int GetHostNum()
        {
            return CommonType.THREE_THUMB_NUM;
        }
    }
}
