/*
 * Keeps three host thumbnails in one row on the layout canvas and turns each drag into a reorder
 * within the row or a switch to another three-host layout state. SetContext must run first:
 * AdjustLayout(true) sizes the thumbnails from the canvas, and RepositionHost then looks up the
 * hosts holding LEFT, MIDDLE and RIGHT. DraggingHostThumb routes each drag by the dragged host's
 * Direction. The handler it picks compares the host's centre point with thresholds built from
 * thumbWidth and thumbHeight, rewrites Direction values, and then either re-lays out the row or
 * calls ChangeState.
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
     * 三屏幕横屏状态：
     * 1|2|3
     * 
     * 同时拖动2|1和2|3：
     * ①从1\(2)\3变成1/(2)/3
     * ②从1|(2)|3变成1/(2)\3
     * ③从1|(2)|3变成1\(2)/3
     * 
     * 两个缩略图连接边的中点时分离：
     * ①从1/(2)/3分离成两个双屏、单屏
     * 
     * 拖动两个屏幕的连接边分离：
     * 1|(2)/3 ,1/(2)/3,1/(2)|3
     * ①|1\2/3,1/2/3，1/(2)\3
     * 拖动一个屏幕并且越过另一个屏幕：
     * ①（1）|2|3
     * ②1|2|（3）
     * 
     * 
     * 5/7|2(1)|3(3)(1)
     * 1|5/7(3)|2(2)
     * 
     *                                     (2)
        1|2|3               3              1
        1/(2)|3             2|1         1/(2)/3
        1(3)/2              1|(2)
        1(3)\(2)/3
        1/(2)\3
     */
    public class ThreeHostHorizontalState : ILayoutState
    {
        /// <summary>
        /// Set by SetContext and used by every method for canvas size and centre, host lookup by
        /// Direction, moving, resizing and state changes, so nothing here works before SetContext.
        /// </summary>
        private LayoutCanvasViewModel context;
        // ###########################################
        // brush  thumb 2x effect 3x effect
        // 3000   1280       1.0         1.0
        // 5760   1780       0.739       1.91
        // 7680   1860       0.69        2.36
        // 1500   720        1.14        0.62
        // 2500   480        1.0         1.49
        private double thumbWidth = 0; // 0.28屏幕宽度
        /// <summary>
        /// Both sizes stay zero until AdjustLayout(true) runs; every drag threshold and slot offset
        /// is a fraction or multiple of these two values.
        /// </summary>
        private double thumbHeight = 0; // 0.28屏幕高度

        //################################
        HostItem hostOne;
        /// <summary>
        /// These fields are refreshed from Direction on every layout pass, and Directions are
        /// swapped during drags, so each field names a slot rather than a fixed host.
        /// </summary>
        HostItem hostTwo;
        HostItem hostThree;

        public void SetContext(LayoutCanvasViewModel context)
        {
            this.context = context;
            AdjustLayout(true);
        }

        /// <summary>
        /// Moves the surviving hosts into LEFT and MIDDLE before the two-host horizontal layout
        /// takes over: deleting LEFT shifts both others down one role, deleting MIDDLE moves only
        /// the right host, and deleting RIGHT needs no change; any other value is ignored.
        /// </summary>
        public void DelHostItem(int direction)
        {
            switch (direction)
            {
                case HostItem.LEFT: // 删除第1屏
                    hostTwo.Direction = HostItem.LEFT; // 第2屏改变为LEFT
                    hostThree.Direction = HostItem.MIDDLE; // 第3屏改变为MIDDLE
                    context.ChangeState(new TwoHostHorizontalState());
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
        /// Nothing happens until the left thumbnail's centre passes half a width left of the canvas
        /// centre (X 450 for thumbWidth 300 and centre X 600); past that, a vertical offset beyond
        /// thumbHeight/6 switches state and anything inside that band swaps it with the middle
        /// host.
        /// </summary>
        private void DraggingHostOne(HostItem draggedhostOne)
        {
            // 第1个host小于x中心点
            if (draggedhostOne.centerPoint.XPos < context.CanvasCenter.XPos - thumbWidth / 2)
                return;

            // 第1个host小于y中心点
            if (draggedhostOne.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 6)
            {
                // The dragged host becomes RIGHT, the old middle host LEFT and the old right host
                // MIDDLE, so the roles already match the L layout when it is handed over.
                draggedhostOne.Direction = HostItem.RIGHT;
                hostTwo.Direction = HostItem.LEFT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostStateL());
            }
            // 第1个host大于y中心点
            else if (draggedhostOne.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 6)
            {
                draggedhostOne.Direction = HostItem.RIGHT;
                hostTwo.Direction = HostItem.LEFT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostStateR7());
            }
            else
            {
                // A plain reorder: the two hosts trade LEFT and MIDDLE, and the layout pass moves
                // the old middle host into the left slot while the dragged one stays under the
                // pointer.
                draggedhostOne.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.LEFT;
                AdjustLayout(false);
            }
        }

        /// <summary>
        /// The canvas is split into four corners around the centre, reached either by a vertical
        /// offset beyond thumbHeight/2 on that side, or by one beyond thumbHeight/6 while also past
        /// a neighbour by thumbWidth/2 plus THUMB_INTERVAL. The corners give L (upper left), R7
        /// (lower left), RL (upper right) and 7 (lower right). The ±thumbHeight/6 band is tested
        /// last, so a point between the h/6 and h/2 offsets that has not crossed a neighbour
        /// changes nothing.
        /// </summary>
        private void DraggingHostTwo(HostItem draggedhostTwo)
        {
            // ②a中间缩略图中心点在左半屏的上部 -> 从123变为窗6|1/5|234
            if ((draggedhostTwo.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 2 // 第2个host的y坐标小于 y中心点 - h/2
                    && draggedhostTwo.centerPoint.XPos <= context.CanvasCenter.XPos)     // 第2个host的x坐标小于x中心点
                ||(draggedhostTwo.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 6
                    && draggedhostTwo.centerPoint.XPos <= context.CanvasCenter.XPos - thumbWidth/2 - CommonType.THUMB_INTERVAL))
            {
                // Every corner case gives the same roles (dragged host RIGHT, old right host
                // MIDDLE, left host unchanged); only the target state differs.
                draggedhostTwo.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostStateL());
            }
            // ②b中间缩略图中心点在左半屏的下部 -> 从123变为234|1/5|窗6
            else if ((draggedhostTwo.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 2 // 第2个host的y坐标大于 y中心点 +  h/2
                    && draggedhostTwo.centerPoint.XPos <= context.CanvasCenter.XPos)
                ||(draggedhostTwo.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 6
                    && draggedhostTwo.centerPoint.XPos <= context.CanvasCenter.XPos - thumbWidth/2 - CommonType.THUMB_INTERVAL))
            {
                draggedhostTwo.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostStateR7());
            }
            // ③a 中间缩略图中心点在右半屏的上部 -> 从123变为16/5|窗3|2x4
            else if ((draggedhostTwo.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 2 // 第2个host的y坐标小于 y中心点 - h/2
                    && draggedhostTwo.centerPoint.XPos > context.CanvasCenter.XPos)            // 第2个host的x坐标大于x中心点
                ||(draggedhostTwo.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 6
                    && draggedhostTwo.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth/2 + CommonType.THUMB_INTERVAL))
            {
                draggedhostTwo.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostStateRL());
            }
            // ③b 中间缩略图中心点在右半屏的下部 -> 从123变为2|窗3|16/5
            // 第2个host的y坐标大于 y中心点 +  h/2 并且第2个host的x坐标大于x中心点
            else if ((draggedhostTwo.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 2
                    && draggedhostTwo.centerPoint.XPos > context.CanvasCenter.XPos)
                ||(draggedhostTwo.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 6
                    && draggedhostTwo.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth/2 + CommonType.THUMB_INTERVAL))
            {
                draggedhostTwo.Direction = HostItem.RIGHT;
                hostThree.Direction = HostItem.MIDDLE;
                context.ChangeState(new ThreeHostState7());
            }
            else if(draggedhostTwo.centerPoint.YPos >= context.CanvasCenter.YPos - thumbHeight / 6
                && draggedhostTwo.centerPoint.YPos <= context.CanvasCenter.YPos + thumbHeight / 6)
            {
                // Inside the band, crossing a neighbour's edge plus the interval swaps roles with
                // that neighbour; with thumbWidth 300 and centre X 600, the left swap needs X at
                // or below 450 minus THUMB_INTERVAL.
                if(draggedhostTwo.centerPoint.XPos <= context.CanvasCenter.XPos - thumbWidth/2 - CommonType.THUMB_INTERVAL)
                {
                    draggedhostTwo.Direction = HostItem.LEFT;
                    hostOne.Direction = HostItem.MIDDLE;
                }
                else if(draggedhostTwo.centerPoint.XPos >= context.CanvasCenter.XPos + thumbWidth/2 + CommonType.THUMB_INTERVAL)
                {
                    draggedhostTwo.Direction = HostItem.RIGHT;
                    hostThree.Direction = HostItem.MIDDLE;
                }
                // Runs even without a swap, which keeps the other thumbnails in their slots during
                // the drag.
                AdjustLayout(false);
            }
        }

        /// <summary>
        /// Mirrors the left-thumbnail handler: there is no effect until the centre passes
        /// thumbWidth/2 right of the canvas centre heading left. After that, above the band gives
        /// RL, below gives 7 with no Direction change, and inside the band it swaps with the middle
        /// host.
        /// </summary>
        private void DraggingHostThree(HostItem draggedhostThree)
        {
            // 第3个host大于x中心点
            if (draggedhostThree.centerPoint.XPos > context.CanvasCenter.XPos + thumbWidth / 2)
                return;

            // 第3个host小于y中心点
            if (draggedhostThree.centerPoint.YPos < context.CanvasCenter.YPos - thumbHeight / 6)
            {
                context.ChangeState(new ThreeHostStateRL());
            }
            // 第3个host大于y中心点
            else if (draggedhostThree.centerPoint.YPos > context.CanvasCenter.YPos + thumbHeight / 6)
            {
                context.ChangeState(new ThreeHostState7());
            }
            else
            {
                draggedhostThree.Direction = HostItem.MIDDLE;
                hostTwo.Direction = HostItem.RIGHT;
                AdjustLayout(false);
            }
        }

        /// <summary>
        /// Each call routes by the Direction the host has at that moment, and the handlers rewrite
        /// Direction, so one continuous drag can reach different handlers on later calls.
        /// </summary>
        public void DraggingHostThumb(HostItem draggedHost)
        {
            switch (draggedHost.Direction)
            {
                case HostItem.LEFT: // 第1屏的缩略图
                    DraggingHostOne(draggedHost);
                    break;
                case HostItem.MIDDLE: // 第2屏的缩略图
                    DraggingHostTwo(draggedHost);
                    break;
                case HostItem.RIGHT: // 第3屏的缩略图
                    DraggingHostThree(draggedHost);
                    break;
            }
        }

        /// <summary>
        /// Re-places the thumbnails without resizing; a host still flagged isDragging is left where
        /// it is.
        /// </summary>
        public void DragFinish()
        {
            AdjustLayout(false);
        }

        /// <summary>
        /// If any slot lookup returns null, it logs and places nothing, but the three fields
        /// already hold the lookup results.
        /// </summary>
        private void RepositionHost()
        {
            hostOne = this.context.GetHostItemByDirection(HostItem.LEFT);
            hostTwo = this.context.GetHostItemByDirection(HostItem.MIDDLE);
            hostThree = this.context.GetHostItemByDirection(HostItem.RIGHT);
            if (hostOne == null || hostTwo == null || hostThree == null)
            {
                LoggerManager.WriteInfo("three host horizontal state has wrong position.");
                return;
            }

            // The side slots sit one thumbnail width plus THUMB_INTERVAL from the centre, for
            // example 300 plus the interval when thumbWidth is 300.
            CanvasPoint centerOffset = new CanvasPoint(thumbWidth + CommonType.THUMB_INTERVAL, 0); // thumb宽度 + 8
            if (!hostOne.isDragging)
            {
                context.SetPosition(hostOne, context.CanvasCenter - centerOffset);
            }
            if (!hostTwo.isDragging)
            {
                context.SetPosition(hostTwo, context.CanvasCenter);
            }
            if (!hostThree.isDragging)
            {
                context.SetPosition(hostThree, context.CanvasCenter + centerOffset);
            }
        }

        /// <summary>
        /// Only SetContext passes true; drag handling passes false, so the size stays fixed and
        /// only positions are recomputed.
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
            RepositionHost();
        }

        /// <summary>
        /// Shows crossing hot zones on the sides where the local host touches a neighbour: the
        /// right side for the left slot, both sides for the middle slot and the left side for the
        /// right slot; nothing is shown if no slot holds the local host.
        /// </summary>
        public void ShowLocalThumbHotZone()
        {
            if (hostOne.IsLocalHost)
                CrossHotZoneManager.Instance.ShowOneHotZone(RIGHT);
            else if (hostTwo.IsLocalHost)
                CrossHotZoneManager.Instance.ShowTwoHotZone(LEFT, RIGHT);
            else if (hostThree.IsLocalHost)
                CrossHotZoneManager.Instance.ShowOneHotZone(LEFT);
        }

        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_THREE_H;
        }

        public int GetHostNum()
        {
            return CommonType.THREE_THUMB_NUM;
        }
    }
}
