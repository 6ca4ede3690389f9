/*
 * Implements the three-thumb arrangement with LEFT at the lower left, MIDDLE at the lower right
 * and RIGHT at the upper right, so the upper-left cell stays empty. SetContext sizes and places
 * the thumbs, and each drag move goes by the dragged item's Direction to a handler that compares
 * its centre point with bands around CanvasCenter. The handler then ignores the move, swaps
 * Directions and re-places within this state, or rewrites Directions and passes control on through
 * context.ChangeState. The host fields are filled only by RepositionThumb, so SetContext has to
 * come before DelHostItem or ShowLocalThumbHotZone.
 */
using MouseCrossingUI.CrossingHotZone;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils;
using CommonType = MouseCrossingUI.CrossingHotZone.CommonType;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.ViewModels;

namespace MouseCrossingUI.CrossingDrag
{
    public class ThreeHostStateRL : ILayoutState
    {
        /// <summary>
        /// Assigned in SetContext and used by every other member.
        /// </summary>
        private LayoutCanvasViewModel context = null;
        private double thumbWidth;
        private double thumbHeight;

        /// <summary>
        /// Reloaded by Direction on each reposition: hostOne holds LEFT, hostTwo holds MIDDLE and
        /// hostThree holds RIGHT, so after a swap they name different items.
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
        /// Removing MIDDLE (lower right) leaves a diagonal pair, which goes two-horizontal with
        /// hostThree moved into MIDDLE. Removing LEFT (lower left) leaves the right column, so
        /// hostThree takes LEFT and the layout goes two-vertical. Removing RIGHT leaves the lower
        /// row as it is, going two-horizontal.
        /// </summary>
        public void DelHostItem(int direction)
        {
            switch (direction)
            {
                case HostItem.MIDDLE:
                    hostThree.Direction = HostItem.MIDDLE;
                    context.ChangeState(new TwoHostHorizontalState());
                    break;
                case HostItem.LEFT:
                    hostThree.Direction = HostItem.LEFT;
                    context.ChangeState(new TwoHostVerticalState());
                    break;
                case HostItem.RIGHT:
                    context.ChangeState(new TwoHostHorizontalState());
                    break;
            }
        }

        // 拖动 thumb3 的情况
        private void DraggingThreeThumb(HostItem draggedThreeThumb)
        {
            // The dragged item starts in the upper-right cell; moves more than thumbHeight + 4
            // above centre are ignored.
            if (draggedThreeThumb.centerPoint.YPos < context.CanvasCenter.YPos - (thumbHeight + 4))
            {
                return;
            }
            // In the upper row, crossing left past centre - 4 - thumbWidth/3 into the empty
            // upper-left cell switches to ThreeHostStateL with Directions unchanged; nearer
            // positions do nothing.
            if (draggedThreeThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4)
            {
                if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4 - thumbWidth / 3)
                {
                    context.ChangeState(new ThreeHostStateL());
                    return;
                }
            }
            else
            {
                // In the lower row, the X bands are measured rightward from centre + 4. Example
                // with thumbWidth 90 and centre X 500: below 534 the item becomes MIDDLE of a
                // horizontal row, 534 up to 564 swaps it with the lower-right item in place, and
                // 564 or more goes horizontal with Directions unchanged.
                if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4 + thumbWidth / 3)
                {
                    draggedThreeThumb.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostHorizontalState());
                    return;
                }
                else if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4 + thumbWidth * 2 / 3)
                {
                    draggedThreeThumb.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.RIGHT;
                    // Re-reading the slots makes the former lower-right item snap to the
                    // upper-right cell.
                    AdjustLayout(false);
                }
                else
                {
                    context.ChangeState(new ThreeHostHorizontalState());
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
            if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos - (thumbWidth + 4))
            {
                // The dragged item starts in the lower-left cell; more than thumbWidth + 4 left of
                // centre is ignored.
                return;
            }
            else if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4)
            {
                // In the left half, only rising above centre - 4 - thumbHeight/3, into the empty
                // upper-left cell, changes anything. The dragged item keeps LEFT, hostThree
                // becomes MIDDLE and hostTwo RIGHT, and ThreeHostState7 follows.
                if (draggedOneThumb.centerPoint.YPos < context.CanvasCenter.YPos - 4 - thumbHeight / 3)
                {
                    hostThree.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostState7());
                    return;
                }
                return;
            }
            else
            {
                // In the right half, the Y bands are measured downward from centre + 4. Near the
                // centre line the item becomes MIDDLE between hostThree (LEFT) and hostTwo (RIGHT)
                // in a vertical layout, and the next band swaps it with the lower-right item.
                // Further down it becomes RIGHT with hostThree as LEFT, going vertical.
                if (draggedOneThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4 + thumbHeight / 3)
                {
                    draggedOneThumb.Direction = HostItem.MIDDLE;
                    hostThree.Direction = HostItem.LEFT;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostVerticalState());
                    return;
                }
                else if (draggedOneThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4 + thumbHeight * 2 / 3)
                {
                    draggedOneThumb.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.LEFT;
                    AdjustLayout(false);
                    return;
                }
                else
                {
                    draggedOneThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.LEFT;
                    context.ChangeState(new ThreeHostVerticalState());
                    return;
                }
            }
        }

        // 拖动 thumb2 的情况
        private void DraggingTwoThumb(HostItem draggedTwoThumb)
        {
            // 注：要求左键按下的位置
            // 根据拖动到的位置，调整其他 thumb 附着的边，如果无需调整位置，则不移动其他 thumb
            // 根据拖动后的位置对其他 thumb 的大小进行调整
            // 拖动位置在正中间为基准，向上为一种情况，向下向左向右为另外三种情况
            // 向上
            // 注意：横向排序时的纵坐标会改变
            if (draggedTwoThumb.centerPoint.YPos < context.CanvasCenter.YPos - 4)
            {
                // In the upper half, the X bands are measured rightward from centre + 4. Near the
                // centre the layout goes to ThreeHostStateR7 with the dragged item as LEFT, the
                // next band swaps it with the upper-right item in place, and further right it
                // becomes the RIGHT end of a horizontal row.
                if (draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4 + thumbWidth / 3)
                {
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostStateR7());
                    return;
                }
                else if (draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4 + thumbWidth * 2 / 3)
                {
                    draggedTwoThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                    AdjustLayout(false);
                    return;
                }
                else
                {
                    draggedTwoThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostHorizontalState());
                    return;
                }
            }
            else if (draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos + 4 + thumbWidth)
            {
                // Pulled more than thumbWidth + 4 right of centre without rising: the same
                // horizontal regrouping as the far-right upper case.
                draggedTwoThumb.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostHorizontalState());
                return;
            }
            else if (draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4)
            {
                // In the left half, the Y bands are measured downward from centre + 4, mirroring
                // the upper case. Near the centre line it goes to ThreeHostStateR7, the next band
                // swaps with the lower-left item, and lower still the item ends the vertical
                // layout as RIGHT.
                if (draggedTwoThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4 + thumbHeight / 3)
                {
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostStateR7());
                    return;
                }
                else if (draggedTwoThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4 + thumbHeight * 2 / 3)
                {
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                    AdjustLayout(false);
                    return;
                }
                else
                {
                    draggedTwoThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostVerticalState());
                    return;
                }
            }
            else if (draggedTwoThumb.centerPoint.YPos > context.CanvasCenter.YPos + 4 + thumbHeight)
            {
                // More than thumbHeight + 4 below centre in the right half: the same vertical
                // regrouping. Positions passing none of the tests change nothing.
                draggedTwoThumb.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.LEFT;
                hostOne.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostVerticalState());
                return;
            }
        }

        /// <summary>
        /// Runs on each drag move. After an in-place swap, the dragged item's new Direction sends
        /// later moves of the same drag to another handler, and any other Direction is ignored.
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
        /// Re-places all thumbs at the stored size; the dragged one snaps back once it is no longer
        /// flagged isDragging.
        /// </summary>
        public void DragFinish()
        {
            AdjustLayout(false);
        }

        /// <summary>
        /// Uses the same half-steps dx and dy as the other three-cell states: RIGHT goes to centre
        /// + (+dx, -dy), MIDDLE to centre + (+dx, +dy) and LEFT to centre + (-dx, +dy). Example:
        /// thumbWidth 90 and an interval of 10 give dx = 50. Items flagged isDragging are left
        /// where they are.
        /// </summary>
        private void RepositionThumb()
        {
            // 根据每个 thumb 的 Direction 值设置其在画布上的坐标
            hostOne = context.GetHostItemByDirection(HostItem.LEFT);
            hostTwo = context.GetHostItemByDirection(HostItem.MIDDLE);
            hostThree = context.GetHostItemByDirection(HostItem.RIGHT);

            // If any slot is empty, all placement is skipped.
            if (hostOne == null || hostTwo == null || hostThree == null)
            {
                return;
            }

            if (!hostThree.isDragging)
            {
                context.SetPosition(hostThree,
                    context.CanvasCenter + new CanvasPoint(
                        (thumbWidth + CommonType.THUMB_INTERVAL) / 2,
                        (thumbHeight + CommonType.THUMB_INTERVAL) / 2 * -1));
            }

            if (!hostTwo.isDragging)
            {
                context.SetPosition(hostTwo,
                    context.CanvasCenter + new CanvasPoint(
                        (thumbWidth + CommonType.THUMB_INTERVAL) / 2,
                        (thumbHeight + CommonType.THUMB_INTERVAL) / 2));
            }

            if (!hostOne.isDragging)
            {
                context.SetPosition(hostOne,
                    context.CanvasCenter - new CanvasPoint(
                        (thumbWidth + CommonType.THUMB_INTERVAL) / 2,
                        (thumbHeight + CommonType.THUMB_INTERVAL) / 2 * -1));
            }
        }

        /// <summary>
        /// With resize true, the thumb size is taken from the canvas times THREE_THUMB_WEIGHT and
        /// pushed to context.Resize; with false, only positions are refreshed.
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
        /// The lower-left item faces right, the lower-right item faces left and up, and the
        /// upper-right item faces down; the first local item in LEFT, MIDDLE, RIGHT order wins.
        /// </summary>
        public void ShowLocalThumbHotZone()
        {
            if (hostOne.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.RIGHT);
            }
            else if (hostTwo.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowTwoHotZone(CrossHotZoneManager.HotZonePosition.LEFT,
                    CrossHotZoneManager.HotZonePosition.UP);
            }
            else if (hostThree.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.DOWN);
            }
        }

        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_THREE_RL;
        }

        public int GetHostNum()
        {
            return CommonType.THREE_THUMB_NUM;
        }
    }
}
