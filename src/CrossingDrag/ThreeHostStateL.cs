/*
 * Lays out three host thumbnails as an L: RIGHT sits upper left, LEFT lower left and MIDDLE lower
 * right. Each thumbnail is offset from the canvas centre by half a thumbnail plus half of
 * THUMB_INTERVAL, so a Direction here names a role, not a side. SetContext sizes the thumbnails
 * and fills the slot fields. DraggingHostThumb routes each drag by the dragged host's Direction to
 * a handler that weighs its centre against the canvas centre, a 4-unit margin and thirds of the
 * thumbnail size. A handler ignores the position, swaps two roles and re-lays out, or rewrites
 * Directions and hands over to another layout state.
 */
using MouseCrossingUI.CrossingDrag;
using MouseCrossingUI.CrossingHotZone;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils;
using CommonType = MouseCrossingUI.CrossingHotZone.CommonType;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.ViewModels;


namespace MouseCrossingUI.CrossingDrag
{
    using static CrossHotZoneManager.HotZonePosition;
    /*
     * 三屏幕"L"型状态：
     * 第三屏幕在第一屏幕左侧，第二屏幕在第三屏幕下方
     *     1
     * 3|2
     * 
     * 拖动和删除操作
     * 删除1:
     * ①2(3)离开
     * (1)|3
     * ②1离开
     * 2|3
     * ③2|3都离开
     * 3
     * 
     * 删除2:
     * ①3离开
     * 1/3
     * ②1离开
     * 3|2
     * ③1|3都离开
     * 2
     * 
     * 删除3:
     * ①1离开
     * 2|(3)
     * ②2(1)离开
     * 3|1
     * 
    */
    public class ThreeHostStateL : ILayoutState
    {
        private LayoutCanvasViewModel context;
        // ############################################################
        // brush  thumb 2x effect 3x effect
        // 3000   1280      1.0         1.0
        // 5760   1536      0.833       1.67
        // 7680   1632      0.784       2.35
        // 1500   614       2.08        0.48
        // 2500   1280      1.0         1.0
        private double thumbWidth = 0; // 0.28屏幕宽度
        private double thumbHeight = 0; // 0.28屏幕高度

        //################################
        HostItem hostThree;
        /// <summary>
        /// These fields are re-read from Direction on every layout pass, so after a swap they point
        /// at different hosts.
        /// </summary>
        HostItem hostOne;
        HostItem hostTwo;

        public void SetContext(LayoutCanvasViewModel context)
        {
            this.context = context;
            AdjustLayout(true);
        }

        /// <summary>
        /// Deleting RIGHT (upper left) leaves the bottom pair, shown horizontally. Deleting MIDDLE
        /// leaves the left column, where the upper host becomes LEFT and the lower one MIDDLE in
        /// the vertical layout. Deleting LEFT makes the upper host LEFT beside the unchanged
        /// MIDDLE.
        /// </summary>
        public void DelHostItem(int direction)
        {
            switch (direction)
            {
                case HostItem.RIGHT: //删除第3屏
                    context.ChangeState(new TwoHostHorizontalState());
                    break;
                case HostItem.MIDDLE: // 删除第2屏
                    hostThree.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                    context.ChangeState(new TwoHostVerticalState());
                    break;
                case HostItem.LEFT: // 删除第1屏
                    hostThree.Direction = HostItem.LEFT;
                    context.ChangeState(new TwoHostHorizontalState());
                    break;
            }
        }

        /// <summary>
        /// Handles the upper-left thumbnail, which is ignored when raised more than thumbHeight + 4
        /// above the centre. Above the centre line, only a move right past thumbWidth/3 + 4 counts,
        /// and it gives RL. Once it is lowered into the bottom row, X decides: with thumbWidth 300
        /// and centre X 600, X below 396 puts it first in a row, below 496 swaps it with the
        /// lower-left host here, and nearer the centre makes it the middle of the row.
        /// </summary>
        private void DraggingThreeThumb(HostItem draggedThreeThumb)
        {
            // 第3个host小于y中心点 - h - 4: 第3个host未离开
            if (draggedThreeThumb.centerPoint.YPos < context.CanvasCenter.YPos - (thumbHeight + 4))
            {
                return;
            }
            // sensor-1未接边，拖动sensor-3离开
            if (draggedThreeThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4)  // 在第3个Host 在中心线的上面
            {
                if (draggedThreeThumb.centerPoint.XPos > context.CanvasCenter.XPos + 4 + thumbWidth / 3) // 离左host是否有足够的距离触发切换
                {
                    context.ChangeState(new ThreeHostStateRL());
                }
                return;
            }
            // sensor-3向左离开
            if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4 - thumbWidth * 2 / 3) // 离第2个host的中心点距离左host是否有足够的距离触发切换
            {
                draggedThreeThumb.Direction = HostItem.LEFT;
                hostOne.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.RIGHT;
                context.ChangeState(new ThreeHostHorizontalState());
            }
            else if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4 - thumbWidth / 3)
            {
                // The old lower-left host becomes RIGHT and moves into the upper-left slot on the
                // layout pass.
                draggedThreeThumb.Direction = HostItem.LEFT;
                hostOne.Direction = HostItem.RIGHT;
                AdjustLayout(false);
            }
            else
            {
                draggedThreeThumb.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.RIGHT;
                context.ChangeState(new ThreeHostHorizontalState());
            }

        }

        /// <summary>
        /// Handles the lower-left thumbnail, where the first test that matches wins. Raised above
        /// the centre line, X decides in thirds: a horizontal row, a swap with the upper-left host
        /// here, or the 7 layout. Otherwise, a move left beyond a full width gives the row; a move
        /// right of centre is judged by height in thirds; and a drop more than thumbHeight + 4
        /// gives the vertical layout.
        /// </summary>
        private void DraggingOneThumb(HostItem draggedOneThumb)
        {
            // ①sensor-3与sensor-1接边，拖动sensor-1
            // ①a 拖动sensor-1水平越过sensor-3水平中心线
            if (draggedOneThumb.centerPoint.YPos < context.CanvasCenter.YPos - 4) // 第1个host的中心点y小于(y中心点 - 4)
            {
                // ②sensor-1文字过半
                if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4 - thumbWidth * 2 / 3) // 第1个host的中心点x小于(x中心点 - 4 - 2/3width)
                {
                    // The row then reads the dragged host, the old upper-left host and the old
                    // lower-right host.
                    hostThree.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostHorizontalState());
                }
                else if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4 - thumbWidth / 3)
                {
                    draggedOneThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.LEFT;
                    AdjustLayout(false);
                }
                else
                {
                    // In the 7 layout, these roles keep the upper-left host in place, put the
                    // dragged host upper right, and leave the lower-right host where it is.
                    draggedOneThumb.Direction = HostItem.MIDDLE;
                    hostThree.Direction = HostItem.LEFT;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostState7());
                }
            }
            // 拖动sensor-1水平越过sensor-3垂直中心线
            else if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4 - thumbWidth) // 第1个host的中心点x小于(x中心点 - 4 - width)
            {
                hostThree.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.RIGHT;
                context.ChangeState(new ThreeHostHorizontalState());
            }

            //############ ②sensor-3未接边 ##############
            // 拖动sensor-1垂直越过sensor-3垂直中心线
            // XH3X/ L3S
            else if (draggedOneThumb.centerPoint.XPos > context.CanvasCenter.XPos + 4) // 第1个host的中心点x大于(x中心点 + 4)
            {
                // XH3X
                if (draggedOneThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4 + thumbHeight / 3) // 第1个host的中心点y小于(y中心点 + 4 + h/3)
                {
                    // With thumbHeight 180 and centre Y 400, this band ends at Y 464 and the swap
                    // band below it at Y 524.
                    draggedOneThumb.Direction = HostItem.MIDDLE;
                    hostThree.Direction = HostItem.LEFT;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostState7());
                }
                else if (draggedOneThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4 + thumbHeight * 2 / 3)
                {
                    draggedOneThumb.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.LEFT;
                    AdjustLayout(false);
                }
                // L3S
                else
                {
                    // The dragged host becomes RIGHT and the upper-left host LEFT; the lower-right
                    // host keeps MIDDLE.
                    draggedOneThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.LEFT;
                    context.ChangeState(new ThreeHostVerticalState());
                }
            }
            // 拖动sensor-1垂直越过sensor-3水平中心线
            else if (draggedOneThumb.centerPoint.YPos > context.CanvasCenter.YPos + 4 + thumbHeight) // 第1个host的中心点y大于(y中心点 + 4 + h)
            {
                draggedOneThumb.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.LEFT;
                context.ChangeState(new ThreeHostVerticalState());
            }
        }

        /// <summary>
        /// Handles the lower-right thumbnail, which is ignored beyond thumbWidth + 4 right of
        /// centre. Between centre minus 4 and that limit, only a lift more than thumbHeight/3 + 4
        /// above the centre counts, and it gives R7. Left of centre, the drop below the centre
        /// decides in thirds: near the line the vertical layout takes over, the next third swaps it
        /// with the lower-left host here, and further down the vertical layout takes over with the
        /// dragged host as RIGHT.
        /// </summary>
        private void DraggingTwoThumb(HostItem draggedTwoThumb)
        {
            // sensor-2未接边，拖拽垂直x中心点-右离开
            // ①b 拖拽sensor-2，水平滑动越过sensor-3中心
            if (draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth + 4) // 第2个host的中心点x大于(x中心点 + 4 + width)
            {
                // Do Nothing
            }
            // ①c 在sensor-3的垂直中线区域附近
            else if (draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos - 4)
            {
                // ②sensor-3所在区域大多数接近左侧，优先，代码顺序不可变
                if (draggedTwoThumb.centerPoint.YPos < context.CanvasCenter.YPos - 4 - thumbHeight / 3)
                {
                    // The two left-column hosts trade roles so the lower one is RIGHT and the
                    // upper one LEFT.
                    hostOne.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.LEFT;
                    context.ChangeState(new ThreeHostStateR7());
                }
            }
            // ③sensor-3在右侧接点附近
            else if (draggedTwoThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4 + thumbHeight / 3)
            {
                hostOne.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.LEFT;
                context.ChangeState(new ThreeHostVerticalState());
            }
            else if (draggedTwoThumb.centerPoint.YPos < context.CanvasCenter.YPos + 4 + thumbHeight * 2 / 3)
            {
                draggedTwoThumb.Direction = HostItem.LEFT;
                hostOne.Direction = HostItem.MIDDLE;
                AdjustLayout(false);
            }
            else
            {
                draggedTwoThumb.Direction = HostItem.RIGHT;
                hostOne.Direction = HostItem.MIDDLE;
                hostThree.Direction = HostItem.LEFT;
                context.ChangeState(new ThreeHostVerticalState());
            }

        }

        /// <summary>
        /// Routes by the current Direction, which the handlers may rewrite during a drag.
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

        public void DragFinish()
        {
            AdjustLayout(false);
        }

        /// <summary>
        /// Places each slot host not being dragged; if any slot is empty, it returns without
        /// logging or placing.
        /// </summary>
        private void RepositionThumb()
        {
            hostOne = context.GetHostItemByDirection(HostItem.LEFT);
            hostTwo = context.GetHostItemByDirection(HostItem.MIDDLE);
            hostThree = context.GetHostItemByDirection(HostItem.RIGHT);
            if (hostOne == null || hostTwo == null || hostThree == null)
            {
                return;
            }

            if (!hostThree.isDragging)
            {
                // Subtracting the half-size offset puts this host's centre up and to the left of
                // the canvas centre, one interval away from its neighbours.
                context.SetPosition(hostThree, context.CanvasCenter - new CanvasPoint((thumbWidth + CommonType.THUMB_INTERVAL) / 2, (thumbHeight + CommonType.THUMB_INTERVAL) / 2));
            }
            if (!hostOne.isDragging)
            {
                context.SetPosition(hostOne, context.CanvasCenter - new CanvasPoint((thumbWidth + CommonType.THUMB_INTERVAL) / 2, (thumbHeight + CommonType.THUMB_INTERVAL) / 2 * (-1)));
            }
            if (!hostTwo.isDragging)
            {
                context.SetPosition(hostTwo, context.CanvasCenter + new CanvasPoint((thumbWidth + CommonType.THUMB_INTERVAL) / 2, (thumbHeight + CommonType.THUMB_INTERVAL) / 2));
            }
        }

        private void AdjustLayout(bool resize)
        {
            if (resize)
            {
                thumbWidth = context.CanvasWidth * CommonType.THREE_THUMB_WEIGHT;
                thumbHeight = context.CanvasHeight * CommonType.THREE_THUMB_WEIGHT;
                // 每个host的宽高变化
                context.Resize(thumbWidth, thumbHeight);
            }
            RepositionThumb();
        }

        /// <summary>
        /// Hot zones face neighbours: up and right for the lower-left slot, left for the
        /// lower-right slot, and down for the upper-left slot.
        /// </summary>
        public void ShowLocalThumbHotZone()
        {
            if (hostOne.IsLocalHost)
                CrossHotZoneManager.Instance.ShowTwoHotZone(UP, RIGHT);
            else if (hostTwo.IsLocalHost)
                CrossHotZoneManager.Instance.ShowOneHotZone(LEFT);
            else if (hostThree.IsLocalHost)
                CrossHotZoneManager.Instance.ShowOneHotZone(DOWN);
        }

        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_THREE_L;
        }

        public int GetHostNum()
        {
            return CommonType.THREE_THUMB_NUM;
        }
    }
}
