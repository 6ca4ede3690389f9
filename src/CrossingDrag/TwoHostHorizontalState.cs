/*
 * Implements the two-thumb side-by-side layout. SetContext sizes the thumbs from the canvas with
 * TWO_THUMB_WEIGHT and places the HOST_DIRECTION_ONE item on the negative-X side of CanvasCenter
 * and the TWO item on the positive side. Each drag move goes by the dragged item's Direction to a
 * handler that reacts only after the item crosses to the other side of the centre. Depending on
 * how far it then is off the centre line vertically, the handler swaps the two Directions in place
 * or switches to TwoHostVerticalState. Removing an item moves to OneHostState.
 */
using MouseCrossingUI.CrossingHotZone;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils;
using CommonType = MouseCrossingUI.CrossingHotZone.CommonType;
using MouseCrossingUI.ViewModels;
using System.IO.Packaging;

namespace MouseCrossingUI.CrossingDrag
{
    public class TwoHostHorizontalState : ILayoutState
    {
        /// <summary>
        /// Assigned in SetContext and used by every other member.
        /// </summary>
        private LayoutCanvasViewModel context = null;
        /// <summary>
        /// Thumb size, set only when AdjustLayout runs with resize true, which happens from
        /// SetContext.
        /// </summary>
        private double thumbWidth;
        private double thumbHeight;

        /// <summary>
        /// Reloaded by Direction on each RepositionHost call, so after a swap they name the other
        /// item.
        /// </summary>
        private HostItem hostOne;
        private HostItem hostTwo;

        public void SetContext(LayoutCanvasViewModel context)
        {
            this.context = context;
            AdjustLayout(true);
        }

        /// <summary>
        /// The survivor ends up holding HOST_DIRECTION_ONE: only removing ONE needs hostTwo moved
        /// down. For any other value the state still changes, with no Direction change.
        /// </summary>
        public void DelHostItem(int direction)
        {
            if (direction == CommonType.HOST_DIRECTION_ONE)
            {
                hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
            }
            context.ChangeState(new OneHostState());
        }

        private void DraggingOneThumb(HostItem draggedHost)
        {
            // 移动至正中间，其他 Thumb 相应移动
            // 移至上半部分，thumb1 上移，thumb2 下移
            // 移至下半部分，thumb1 下移，thumb2 上移
            // 移至左半部分，thumb1 移至左侧，thumb2 移至右侧
            if (draggedHost.centerPoint.XPos < context.CanvasCenter.XPos + 4)
            {
                // The left item is ignored until its centre passes CanvasCenter.XPos + 4 into the
                // right half.
                return;
            }
            // thumbHeight / 2 / 3 equals thumbHeight/6. Example with thumbHeight 60 and centre Y
            // 300: above 290 the layout goes vertical with Directions unchanged, below 310 the
            // items trade Directions and go vertical, and in between they trade Directions and
            // stay side by side.
            if (draggedHost.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 2 / 3)
            {
                context.ChangeState(new TwoHostVerticalState());
            }
            else
            {
                if (draggedHost.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 3 / 2)
                {
                    draggedHost.Direction = CommonType.HOST_DIRECTION_TWO;
                    hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
                    context.ChangeState(new TwoHostVerticalState());
                }
                else
                {
                    draggedHost.Direction = CommonType.HOST_DIRECTION_TWO;
                    hostTwo.Direction = CommonType.HOST_DIRECTION_ONE;
                    AdjustLayout(false);
                }
            }
        }

        private void DraggingHostTwo(HostItem draggedHost)
        {
            // 向左过界
            if (draggedHost.centerPoint.XPos > context.CanvasCenter.XPos - 4)
            {
                // The right item is ignored until its centre passes CanvasCenter.XPos - 4 into the
                // left half.
                return;
            }
            // 向上移动，注意要考虑 thumb 高度为原本 thumb 高度 1/3 的情况
            if (draggedHost.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 3 / 2)
            {
                // This mirrors DraggingOneThumb. Rising more than thumbHeight/6 above the centre
                // line makes the dragged item ONE before the vertical state, and sinking that far
                // below keeps the Directions. Between the two, the pair swaps in place.
                draggedHost.Direction = CommonType.HOST_DIRECTION_ONE;
                hostOne.Direction = CommonType.HOST_DIRECTION_TWO;
                context.ChangeState(new TwoHostVerticalState());
            }
            // 向下移动
            else
            {
                if (draggedHost.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 3 / 2)
                {
                    context.ChangeState(new TwoHostVerticalState());
                }
                else
                {
                    draggedHost.Direction = CommonType.HOST_DIRECTION_ONE;
                    hostOne.Direction = CommonType.HOST_DIRECTION_TWO;
                    AdjustLayout(false);
                }
            }
        }

        /// <summary>
        /// Runs on each drag move; after an in-place swap, the dragged item's new Direction sends
        /// later moves to the other handler. Items with any other Direction are ignored.
        /// </summary>
        public void DraggingHostThumb(HostItem draggedHost)
        {
            /*
             * 正左方时，根据拖动后的位置对其他 thumb 的大小进行调整
             * 正右方时，如果横向排列，则根据拖动后的位置对其他 thumb 的大小进行调整
             *          如果纵向排列，则对拖动的 thumb 的位置进行调整。
             */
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

        /// <summary>
        /// Re-places both thumbs at the stored size once the drag ends.
        /// </summary>
        public void DragFinish()
        {
            AdjustLayout(false);
        }

        /// <summary>
        /// Places ONE at CanvasCenter - east and TWO at CanvasCenter + east, where east is half of
        /// thumbWidth + THUMB_INTERVAL on the X axis; with thumbWidth 200 and an interval of 10,
        /// each sits 105 from the centre. Dragged items are skipped, and a missing item stops
        /// placement.
        /// </summary>
        private void RepositionHost()
        {
            hostOne = context.GetHostItemByDirection(CommonType.HOST_DIRECTION_ONE);
            hostTwo = context.GetHostItemByDirection(CommonType.HOST_DIRECTION_TWO);

            if (hostOne == null || hostTwo == null)
            {
                return;
            }

            CanvasPoint east = new CanvasPoint((thumbWidth + CommonType.THUMB_INTERVAL) / 2, 0);

            if (!hostOne.isDragging)
            {
                context.SetPosition(hostOne, context.CanvasCenter - east);
            }
            if (!hostTwo.isDragging)
            {
                context.SetPosition(hostTwo, context.CanvasCenter + east);
            }
        }

        /// <summary>
        /// With resize true, the thumb size is the canvas size times TWO_THUMB_WEIGHT, applied
        /// through context.Resize; with false, only positions are refreshed.
        /// </summary>
        private void AdjustLayout(bool resize)
        {
            // 根据画布大小调整 thumb 的大小
            if (resize)
            {
                thumbWidth = context.CanvasWidth * CommonType.TWO_THUMB_WEIGHT;
                thumbHeight = context.CanvasHeight * CommonType.TWO_THUMB_WEIGHT;
                context.Resize(thumbWidth, thumbHeight);
            }

            // 调整 thumb 位置
            RepositionHost();
        }

        /// <summary>
        /// Each side shows one hot zone toward its neighbour: ONE to the right and TWO to the left;
        /// if neither is local, nothing is shown.
        /// </summary>
        public void ShowLocalThumbHotZone()
        {
            if (hostOne.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.RIGHT);
            }
            else if (hostTwo.IsLocalHost)
            {
                CrossHotZoneManager.Instance.ShowOneHotZone(CrossHotZoneManager.HotZonePosition.LEFT);
            }
        }

        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_TWO_H;
        }

        public int GetHostNum()
        {
            return CommonType.TWO_THUMB_NUM;
        }
    }
}
