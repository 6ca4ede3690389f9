/*
 * Implements one three-thumb arrangement of the layout canvas as a state object, taking smaller Y
 * as upper. SetContext sizes the thumbs from the canvas and places the LEFT item at the upper
 * left, MIDDLE at the upper right and RIGHT at the lower left, so the lower-right cell stays
 * empty. On each drag move, DraggingHostThumb picks a handler by the item's current Direction. The
 * handler compares the item's centre point with bands around CanvasCenter and then ignores the
 * move, swaps Directions and re-places within this state, or rewrites Directions and hands over
 * through context.ChangeState. The host fields are filled only by RepositionThumb, so SetContext
 * must run before DelHostItem or ShowLocalThumbHotZone.
 */
using MouseCrossingUI.CrossingHotZone;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils;
using CommonType = MouseCrossingUI.CrossingHotZone.CommonType;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.ViewModels;

namespace MouseCrossingUI.CrossingDrag
{
    public class ThreeHostStateR7 : ILayoutState
    {
        /// <summary>
        /// Set by SetContext and dereferenced by every other member, so none of them may run before
        /// SetContext.
        /// </summary>
        private LayoutCanvasViewModel context = null;
        /// <summary>
        /// Thumb size shared by placement and by every drag threshold; it is recomputed only when
        /// AdjustLayout runs with resize true, which here happens only from SetContext.
        /// </summary>
        private double thumbWidth;
        private double thumbHeight;

        /// <summary>
        /// These are slot references, not fixed items: each RepositionThumb call reloads them by
        /// Direction (hostOne is LEFT, hostTwo is MIDDLE, hostThree is RIGHT), so after a Direction
        /// swap they point at different items.
        /// </summary>
        private HostItem hostThree;
        private HostItem hostOne;
        private HostItem hostTwo;

        public void SetContext(LayoutCanvasViewModel context)
        {
            this.context = context;
            AdjustLayout(true);
        }

        /// <summary>
        /// Takes the Direction of the removed item and keeps the two survivors as a pair. Removing
        /// MIDDLE (upper right) leaves the left column, so hostThree takes MIDDLE and the layout
        /// goes two-vertical. Removing LEFT moves hostThree into LEFT and goes two-horizontal.
        /// Removing RIGHT needs no change because LEFT and MIDDLE already form the upper row. Any
        /// other value does nothing.
        /// </summary>
        public void DelHostItem(int direction)
        {
            switch (direction)
            {
                case HostItem.MIDDLE:
                    hostThree.Direction = HostItem.MIDDLE;
                    context.ChangeState(new TwoHostVerticalState());
                    break;
                case HostItem.LEFT:
                    hostThree.Direction = HostItem.LEFT;
                    context.ChangeState(new TwoHostHorizontalState());
                    break;
                case HostItem.RIGHT:
                    context.ChangeState(new TwoHostHorizontalState());
                    break;
            }
        }

        // 拖动 thumb3 的情况
        private void DraggingThreeThumb(HostItem draggedThreeThumb)
        {
            // The dragged item starts in the lower-left cell; moves more than thumbHeight + 4
            // below the centre line are ignored.
            if (draggedThreeThumb.centerPoint.YPos > context.CanvasCenter.YPos + (thumbHeight + 4))
            {
                return;
            }
            // Still in the lower row: only a move right past centre + 4 + thumbWidth/3, into the
            // empty lower-right cell, changes the layout, to ThreeHostState7 with every Direction
            // kept.
            if (draggedThreeThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4)
            {
                if (draggedThreeThumb.centerPoint.XPos > context.CanvasCenter.XPos + 4 + thumbWidth / 3)
                {
                    context.ChangeState(new ThreeHostState7());
                    return;
                }
                return;
            }
            else
            {
                // Dragged into the upper row, X is split into three bands measured leftward from
                // centre - 4. Example with thumbWidth 90 and centre X 500: above 466 the item
                // becomes the middle of a horizontal row, above 436 up to 466 it swaps with the
                // upper-left item and stays here, and 436 or less puts it first in the row.
                if (draggedThreeThumb.centerPoint.XPos > context.CanvasCenter.XPos - 4 - thumbWidth / 3)
                {
                    draggedThreeThumb.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostHorizontalState());
                    return;
                }
                else if (draggedThreeThumb.centerPoint.XPos > context.CanvasCenter.XPos - 4 - thumbWidth * 2 / 3)
                {
                    draggedThreeThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.RIGHT;
                    // Staying in this state, the slots are re-read and the thumbs that are not
                    // being dragged snap to their cells, so the former upper-left item moves to
                    // the lower-left cell.
                    AdjustLayout(false);
                    return;
                }
                else
                {
                    draggedThreeThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostHorizontalState());
                    return;
                }
            }
        }

        // 拖动 thumb1 的情况
        private void DraggingOneThumb(HostItem draggedOneThumb)
        {
            // 注：要求左键按下的位置
            // 根据拖动到的位置，调整其他 thumb 附着的边，如果无需调整位置，则不移动其他 thumb
            // 根据拖动后的位置对其他 thumb 的大小进行调整
            // 拖动位置在正中间为基准，向上为一种情况，向下向左向右为另外三种情况
            if (draggedOneThumb.centerPoint.YPos > context.CanvasCenter.YPos + 4)
            {
                // Dragged below centre + 4 into the lower row, the X bands mirror
                // DraggingThreeThumb. Near the centre the item becomes MIDDLE of ThreeHostStateRL,
                // one band further left it swaps with the lower-left item, and further still it
                // keeps LEFT while the others line up horizontally.
                if (draggedOneThumb.centerPoint.XPos > context.CanvasCenter.XPos - 4 - thumbWidth / 3)
                {
                    draggedOneThumb.Direction = HostItem.MIDDLE;
                    hostThree.Direction = HostItem.LEFT;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostStateRL());
                    return;
                }
                else if (draggedOneThumb.centerPoint.XPos > context.CanvasCenter.XPos - 4 - thumbWidth * 2 / 3)
                {
                    draggedOneThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.LEFT;
                    AdjustLayout(false);
                    return;
                }
                else
                {
                    hostTwo.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostHorizontalState());
                    return;
                }
            }
            else if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4 - thumbWidth)
            {
                // Pulled more than thumbWidth + 4 left of centre without going below the lower
                // threshold: the same horizontal regrouping as the far-left lower case.
                hostTwo.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostHorizontalState());
                return;
            }
            else if (draggedOneThumb.centerPoint.XPos > context.CanvasCenter.XPos + 4)
            {
                // Right of centre + 4 without going down, the Y bands are measured upward from
                // centre - 4. Staying near the centre line gives ThreeHostStateRL, the band above
                // swaps with the upper-right item, and higher still switches to
                // ThreeHostVerticalState with no Direction change.
                if (draggedOneThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4 - thumbHeight / 3)
                {
                    draggedOneThumb.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.LEFT;
                    context.ChangeState(new ThreeHostStateRL());
                    return;
                }
                else if (draggedOneThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4 - thumbHeight * 2 / 3)
                {
                    draggedOneThumb.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.LEFT;
                    AdjustLayout(false);
                    return;
                }
                else
                {
                    context.ChangeState(new ThreeHostVerticalState());
                    return;
                }
            }
            else if (draggedOneThumb.centerPoint.YPos < context.CanvasCenter.YPos - 4 - thumbHeight)
            {
                // More than thumbHeight + 4 above centre within the left half; a position that
                // meets none of these tests leaves the layout as it is.
                context.ChangeState(new ThreeHostVerticalState());
                return;
            }
        }

        // 拖动 thumb2 的情况
        private void DraggingTwoThumb(HostItem draggedTwoThumb)
        {
            // 向右
            if (draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth + 4)
            {
                // The item starts in the upper-right cell, so pulling it out further right past
                // thumbWidth + 4 changes nothing.
                return;
            }
            // 右半圆
            if (draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos - 4)
            {
                // In the right half, only dropping below centre + 4 + thumbHeight/3, into the
                // lower-right cell, has an effect: hostOne becomes RIGHT and hostThree LEFT, the
                // dragged item keeps MIDDLE, and ThreeHostStateL takes over.
                if (draggedTwoThumb.centerPoint.YPos > context.CanvasCenter.YPos + 4 + thumbHeight / 3)
                {
                    hostOne.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.LEFT;
                    context.ChangeState(new ThreeHostStateL());
                    return;
                }
                return;
            }
            else
            {
                // In the left half, the Y bands are measured upward from centre - 4. Near the
                // centre line the layout goes vertical with Directions unchanged, the next band
                // swaps with the upper-left item in place, and above that the item becomes LEFT
                // before the vertical state.
                if (draggedTwoThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4 - thumbHeight / 3)
                {
                    context.ChangeState(new ThreeHostVerticalState());
                    return;
                }
                else if (draggedTwoThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4 - thumbHeight * 2 / 3)
                {
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                    AdjustLayout(false);
                    return;
                }
                else
                {
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostVerticalState());
                    return;
                }
            }
        }

        /// <summary>
        /// Called on each drag move. Because the dragged item's Direction picks the handler, an
        /// in-place swap makes later moves of the same drag go to a different handler. Directions
        /// other than the three are ignored.
        /// </summary>
        public void DraggingHostThumb(HostItem draggedHost)
        {
            switch (draggedHost.Direction)
            {
                case HostItem.RIGHT:
                    DraggingThreeThumb(draggedHost);
                    break;
                case HostItem.LEFT:
                    DraggingOneThumb(draggedHost);
                    break;
                case HostItem.MIDDLE:
                    DraggingTwoThumb(draggedHost);
                    break;
            }
        }

        /// <summary>
        /// Re-places every thumb without resizing; the dragged one snaps to its slot once it is no
        /// longer flagged isDragging.
        /// </summary>
        public void DragFinish()
        {
            AdjustLayout(false);
        }

        /// <summary>
        /// With dx = (thumbWidth + THUMB_INTERVAL)/2 and dy the same from the height, RIGHT goes to
        /// centre + (-dx, +dy), LEFT to centre + (-dx, -dy) and MIDDLE to centre + (+dx, -dy).
        /// Items flagged isDragging are skipped so the dragged thumb stays where the pointer put
        /// it.
        /// </summary>
        private void RepositionThumb()
        {
            // 根据每个 thumb 的 Direction 值设置其在画布上的坐标
            hostOne = context.GetHostItemByDirection(HostItem.LEFT);
            hostTwo = context.GetHostItemByDirection(HostItem.MIDDLE);
            hostThree = context.GetHostItemByDirection(HostItem.RIGHT);

            // If any slot has no item, nothing is moved and that field stays null.
            if (hostOne == null || hostTwo == null || hostThree == null)
            {
                return;
            }

            if (!hostThree.isDragging)
            {
                context.SetPosition(hostThree,
                    context.CanvasCenter - new CanvasPoint(
                        (thumbWidth + CommonType.THUMB_INTERVAL) / 2,
                        (thumbHeight + CommonType.THUMB_INTERVAL) / 2 * -1));
            }

            if (!hostOne.isDragging)
            {
                context.SetPosition(hostOne,
                    context.CanvasCenter - new CanvasPoint(
                        (thumbWidth + CommonType.THUMB_INTERVAL) / 2,
                        (thumbHeight + CommonType.THUMB_INTERVAL) / 2));
            }

            if (!hostTwo.isDragging)
            {
                context.SetPosition(hostTwo,
                    context.CanvasCenter + new CanvasPoint(
                        (thumbWidth + CommonType.THUMB_INTERVAL) / 2,
                        (thumbHeight + CommonType.THUMB_INTERVAL) / 2 * -1));
            }
        }

        /// <summary>
        /// With resize true, both thumb dimensions are recomputed as the canvas size times
        /// THREE_THUMB_WEIGHT and applied through context.Resize; with false, the stored size is
        /// kept and only positions change.
        /// </summary>
        private void AdjustLayout(bool resize)
        {
            // 注：根据画布大小调整 thumb 的大小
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
        /// Shows hot zones on the local host's sides that face another thumb: upper left faces
        /// right and down, upper right faces left, and lower left faces up. Only the first local
        /// item in LEFT, MIDDLE, RIGHT order is used, and with none local nothing is shown.
        /// </summary>
        public void ShowLocalThumbHotZone()
        {
            if (hostOne.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowTwoHotZone(CrossHotZoneManager.HotZonePosition.RIGHT,
                    CrossHotZoneManager.HotZonePosition.DOWN);
            }
            else if (hostTwo.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.LEFT);
            }
            else if (hostThree.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.UP);
            }
        }

        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_THREE_R7;
        }

        public int GetHostNum()
        {
            return CommonType.THREE_THUMB_NUM;
        }
    }
}
