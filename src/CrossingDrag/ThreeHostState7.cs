/*
 * Lays out three host thumbnails as a 2x2 grid with its lower-left cell empty, taking smaller Y as
 * higher: LEFT sits upper left, MIDDLE upper right and RIGHT lower right. Each thumbnail is offset
 * from the canvas centre by half a thumbnail plus half of THUMB_INTERVAL. SetContext sizes the
 * thumbnails and fills the slot fields, and DraggingHostThumb then routes each drag by the dragged
 * host's Direction. Each handler compares the host's centre with the canvas centre, using a 4-unit
 * margin and thirds of the thumbnail size. The result is no change, a role swap followed by a
 * layout pass, or a switch to another layout state after the Directions are rewritten.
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
     * 三屏幕"7"型状态：
     * 第三屏幕在第一屏幕下方，第二屏幕在第三屏幕右侧
     * 由于1和2高度相等，所以1下边缘和2的下边缘是相等线段
     * 1
     * 2|3
     * 
     * 拖动和删除操作
     * 删除View后，会将哪些View复制到哪块区域.
     * 所有区域均删除，包括幕布，fallback到默认状态.
     * 删除2:
     * ①3离开
     * 1|3
     * ②1离开
     * 2|3
     * ③1、3均离开
     * 2
     * 删除1：
     * 2
     * 删除3:
     * 1
     * 2
     * 已经知道width了 
     3000: 768 * 1024 ratio: 0.25
     5760: 2135 * 1424 ratio: 0.3
     7680: 2448 * 1632 ratio: 0.25
     1500: 614 * 560  ratio: 0.4
     2500: 1280 * 768 ratio: 0.28
    */

    public class ThreeHostState7 : ILayoutState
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
        /// These slot fields are refreshed by RepositionThumb on each layout pass, so after a swap
        /// they point at different hosts.
        /// </summary>
        HostItem hostTwo;
        HostItem hostOne;

        public void SetContext(LayoutCanvasViewModel context)
        {
            this.context = context;
            AdjustLayout(true);
        }

        /// <summary>
        /// Deleting LEFT leaves the right-hand column, which goes to the vertical layout with the
        /// upper host as LEFT and the lower one as MIDDLE. The other two cases go to the horizontal
        /// layout, and only deleting MIDDLE needs the lower host renamed to MIDDLE.
        /// </summary>
        public void DelHostItem(int direction)
        {
            switch (direction)
            {
                case HostItem.LEFT: //删除第1屏
                    hostTwo.Direction = HostItem.LEFT; // 第2屏改变为LEFT
                    hostThree.Direction = HostItem.MIDDLE; // 第3屏改变为MIDDLE
                    context.ChangeState(new TwoHostVerticalState());
                    break;
                case HostItem.MIDDLE: // 删除第2屏
                    hostThree.Direction = HostItem.MIDDLE; // 第3屏改变为MIDDLE
                    context.ChangeState(new TwoHostHorizontalState());
                    break;
                case HostItem.RIGHT: //删除第3屏
                    context.ChangeState(new TwoHostHorizontalState());
                    break;
            }
        }

        /// <summary>
        /// Handles the lower-right thumbnail. Moving it down past centre plus thumbHeight + 4 does
        /// nothing. While it stays below the centre line, only a move left by more than
        /// thumbWidth/3 + 4 counts, and that gives R7. Once it is raised into the top row, X
        /// decides: with thumbWidth 300 and centre X 600, X below 704 gives a row with it in the
        /// middle, X below 804 swaps it with the upper-right host here, and further right gives the
        /// row with roles unchanged.
        /// </summary>
        private void DraggingThreeThumb(HostItem draggedThreeThumb)
        {
            // 第3个host大于y中心点 + h + 4: 第3个host未离开
            if (draggedThreeThumb.centerPoint.YPos > context.CanvasCenter.YPos + (thumbHeight + 4))
            {
                return;
            }

            // ①sensor-2未接边，拖动sensor-3离开
            if (draggedThreeThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4) // 在第3个Host 在中心线的下面
            {
                if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4 - thumbWidth / 3) // 第3个host的中心点距离左host是否有足够的距离触发切换
                {
                    context.ChangeState(new ThreeHostStateR7());
                }
                return;
            }
            // ②sensor-3向右离开
            if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4 + thumbWidth / 3) // 第3个host的中心点距离左host是否有足够的距离触发切换
            {
                // The row then reads LEFT, the dragged host, and the old upper-right host.
                draggedThreeThumb.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.RIGHT;
                context.ChangeState(new ThreeHostHorizontalState()); // 由L3改变为XH3X
            }
            // ②sensor-3向右离开到sensor-2的左侧处
            else if (draggedThreeThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4 + thumbWidth * 2 / 3)
            {
                // The swap stays in this layout: the layout pass moves the old upper-right host
                // down into the lower-right slot.
                draggedThreeThumb.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.RIGHT;
                AdjustLayout(false);
            }
            else
            {
                context.ChangeState(new ThreeHostHorizontalState());  //L3 -> XH2X
            }
        }

        /// <summary>
        /// Handles the upper-right thumbnail, where the first test that matches wins. If it drops
        /// below the centre line, X decides in thirds of a width: the near third gives L with roles
        /// rotated, the middle third swaps it with the lower host here, and the far third gives the
        /// horizontal row. Otherwise, a move right beyond a full width, a move left of centre, or a
        /// large lift each has its own outcome, and any other position changes nothing.
        /// </summary>
        private void DraggingTwoThumb(HostItem draggedTwoThumb)
        {
            // ①拖动sensor-2
            // ①b sensor-2的中心点在sensor-1的下面
            //          2下边了   2上边了1的上边了
            // 1|2|3 => 1/2/3 => 1/2|3
            if (draggedTwoThumb.centerPoint.YPos > context.CanvasCenter.YPos + 4)
            { // 第2个host的坐标在中心线的下面

                if (draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4 + thumbWidth / 3) // 离第2个host的中心点距离左host是否有足够的距离触发切换
                {
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostStateL()); // 由7改变到L
                }
                else if (draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4 + thumbWidth * 2 / 3)
                {
                    draggedTwoThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                    AdjustLayout(false);
                }
                else
                {
                    draggedTwoThumb.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostHorizontalState());
                }
            }
            // ①a sensor-2的中心点在sensor-3的左边 / sensor-2的中心点在sensor-3的上面
            // 1|2|3  =>   1|3/2
            else if (draggedTwoThumb.centerPoint.XPos > context.CanvasCenter.XPos + 4 + thumbWidth)
            {
                // Pushed right past a full width while still in the upper half, it takes RIGHT and
                // the lower host takes MIDDLE, giving a horizontal row.
                draggedTwoThumb.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostHorizontalState());
            }
            // ②拖动sensor-1
            // ②a sensor-2处于中心线x左侧，拖拽向左下
            else if (draggedTwoThumb.centerPoint.XPos < context.CanvasCenter.XPos - 4)
            {
                // ③x中间
                if (draggedTwoThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4 - thumbHeight / 3)
                {
                    // Left of centre, the height decides in thirds: with thumbHeight 180 and
                    // centre Y 400, Y above 336 gives L, Y above 276 swaps it with the upper-left
                    // host here, and anything higher gives the vertical layout.
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostThree.Direction = HostItem.MIDDLE;
                    hostOne.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostStateL());
                }
                else if (draggedTwoThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4 - thumbHeight * 2 / 3)
                {
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                    AdjustLayout(false);
                }
                else
                {
                    draggedTwoThumb.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                    context.ChangeState(new ThreeHostVerticalState());
                }
            }
            // ②b sensor-2处于中心线x右侧，拖拽向右上
            else if (draggedTwoThumb.centerPoint.YPos < context.CanvasCenter.YPos - 4 - thumbHeight)
            {
                // Still right of centre but lifted more than thumbHeight + 4, the dragged host
                // becomes LEFT and the upper-left host MIDDLE before the vertical layout takes
                // over.
                draggedTwoThumb.Direction = HostItem.LEFT;
                hostOne.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostVerticalState());
            }
        }

        /// <summary>
        /// Handles the upper-left thumbnail, which is ignored while still left of centre minus
        /// (thumbWidth + 4). Up to centre X + 4, only a drop more than thumbHeight/3 + 4 below the
        /// centre counts, and it gives RL. Further right, the height above the centre decides: near
        /// the centre line the vertical layout takes over with it as MIDDLE, the next third swaps
        /// it with the upper-right host here, and higher up gives the vertical layout with roles
        /// unchanged.
        /// </summary>
        private void DraggingOneThumb(HostItem draggedOneThumb)
        {
            // 第1个host小于x中心点 - w - 4: 第1个host未离开
            if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos - (thumbWidth + 4))
            {
                return;
            }
            if (draggedOneThumb.centerPoint.XPos < context.CanvasCenter.XPos + 4)
            {
                // XH3X
                if (draggedOneThumb.centerPoint.YPos > context.CanvasCenter.YPos + 4 + thumbHeight / 3)
                {
                    // Only the other two hosts trade roles here; the dragged host keeps LEFT.
                    hostThree.Direction = HostItem.MIDDLE;
                    hostTwo.Direction = HostItem.RIGHT;
                    context.ChangeState(new ThreeHostStateRL());
                }
                return;
            }

            // 鼠标拖拽在1/2界面之上
            // y中心线到h/3
            if (draggedOneThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4 - thumbHeight / 3)
            {
                draggedOneThumb.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.LEFT;
                context.ChangeState(new ThreeHostVerticalState());
            }
            else if (draggedOneThumb.centerPoint.YPos > context.CanvasCenter.YPos - 4 - thumbHeight * 2 / 3) // 第1个host的中心点y大于(y中心点 - 2/3h - 4)
            {
                draggedOneThumb.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.LEFT;
                AdjustLayout(false);
            }
            else
            {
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
                case HostItem.MIDDLE:
                    DraggingTwoThumb(draggedHost);
                    break;
                case HostItem.LEFT:
                    DraggingOneThumb(draggedHost);
                    break;
                case HostItem.RIGHT:
                    DraggingThreeThumb(draggedHost);
                    break;
            }
        }

        public void DragFinish()
        {
            AdjustLayout(false);
        }

        /// <summary>
        /// Places every slot host that is not being dragged; if a slot is empty, it logs and places
        /// none.
        /// </summary>
        private void RepositionThumb()
        {
            hostOne = context.GetHostItemByDirection(HostItem.LEFT);
            hostTwo = context.GetHostItemByDirection(HostItem.MIDDLE);
            hostThree = context.GetHostItemByDirection(HostItem.RIGHT);
            if (hostOne == null || hostTwo == null || hostThree == null)
            {
                LoggerManager.WriteInfo("three host L3 state has wrong position");
                return;
            }

            if (!hostThree.isDragging)
            {
                // With a 300 by 180 thumbnail, this centre sits at the canvas centre plus (150,
                // 90) plus half of THUMB_INTERVAL on each axis, so neighbouring thumbnails are one
                // interval apart.
                context.SetPosition(hostThree, context.CanvasCenter + new CanvasPoint((thumbWidth + CommonType.THUMB_INTERVAL) / 2, (thumbHeight + CommonType.THUMB_INTERVAL) / 2));
            }
            if (!hostTwo.isDragging)
            {
                context.SetPosition(hostTwo, context.CanvasCenter + new CanvasPoint((thumbWidth + CommonType.THUMB_INTERVAL) / 2, (thumbHeight + CommonType.THUMB_INTERVAL) / 2 * (-1)));
            }
            if (!hostOne.isDragging)
            {
                context.SetPosition(hostOne, context.CanvasCenter - new CanvasPoint((thumbWidth + CommonType.THUMB_INTERVAL) / 2, (thumbHeight + CommonType.THUMB_INTERVAL) / 2));
            }
        }

        /// <summary>
        /// As in the other three-host states, only SetContext resizes; drag passes only reposition.
        /// </summary>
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
        /// Hot zones face neighbours: right for the upper-left slot, down and left for the
        /// upper-right slot, and up for the lower-right slot.
        /// </summary>
        public void ShowLocalThumbHotZone()
        {
            LoggerManager.WriteInfo("ShowLocalThumbHotZone");

            if (hostOne.IsLocalHost)
                CrossHotZoneManager.Instance.ShowOneHotZone(RIGHT);
            else if (hostTwo.IsLocalHost)
                CrossHotZoneManager.Instance.ShowTwoHotZone(DOWN, LEFT);
            else if (hostThree.IsLocalHost)
                CrossHotZoneManager.Instance.ShowOneHotZone(UP);
        }

        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_THREE_7;
        }

        public int GetHostNum()
        {
            return CommonType.THREE_THUMB_NUM;
        }
    }
}
