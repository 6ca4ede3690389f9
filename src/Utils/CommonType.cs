/*
 * Shared constant values used across the UI. They cover layout case ids, host types, crossing and
 * focus states, message codes, delay values, and thumbnail sizes and weights. The class only holds
 * constants, so it is never needed as an instance.
 */
namespace MouseCrossingUI.Utils
{
    public class CommonType
    {
        /// <summary>
        /// Also used as the starting capacity of the view model's pre-drag snapshot list.
        /// </summary>
        public const int MAX_HOST_NUM = 6;  // 最大主机数目为6个

        public const int SWITCH_TYPE_CROSSING = 1;           //穿越拖拽
        public const int SWITCH_TYPE_KEYBOARD_MOUSE_SYNERY = 2;    //键盘鼠标随动

        public const int EVENT_TYPE_REQUEST = 1;     //请求
        public const int EVENT_TYPE_NOTIFY = 2;     //通知

        public const int OFF = 0;    // 关闭 
        public const int ON  = 1;   // 打开

        public const int EVENT_TYPE_MOUSE_FOCUS = 1;    //焦点转移

        public const int ABILITY_CROSSING_TIMEOUT =  -1 ; /* 超时异常        */
        public const int ABILITY_CROSSING_OFF     =   0 ; /* 穿越异常bOpenFlag*/
        public const int ABILITY_CROSSING_ON      =   1 ; /* 穿越正常bOpenFlag*/
        public const int ABILITY_CROSSING_PC_SYNERY  =   2 ; /* PC模式生效  */
        public const int ABILITY_CROSSING_MOUSE_CONFLICT = 3;/* 鼠标焦点冲突  */

        public const int FOCUS_LOCAL_OFF   =   0 ;    /*   焦点不在本机 */
        public const int FOCUS_LOCAL_ON    =   1 ;    /*   焦点在本机 */

        /// <summary>
        /// GetStateByType maps this id, like any unknown id, to NoneHostState. When layout is sent
        /// to the service, this value is replaced by case id 10, because -1 cannot be converted to
        /// a byte.
        /// </summary>
        public const int HOST_LAYOUT_TYPE_NONE = -1;    /*   无主机 */
        /// <summary>
        /// The ids 0 to 8 below each select one ILayoutState class in
        /// LayoutCanvasViewModel.GetStateByType, and the chosen value is also sent to the service
        /// as the layout case id.
        /// </summary>
        public const int HOST_LAYOUT_TYPE_ONE = 0;      /*   单主机 */
        public const int HOST_LAYOUT_TYPE_TWO_H = 1;    /*   横屏双主机 */
        public const int HOST_LAYOUT_TYPE_TWO_V = 2;    /*   竖屏双主机 */
        public const int HOST_LAYOUT_TYPE_THREE_H = 3;  /*   横屏三主机 */
        public const int HOST_LAYOUT_TYPE_THREE_V = 4;  /*   竖屏三主机 */

        public const int HOST_LAYOUT_TYPE_THREE_L = 5;  /*   L型三主机 */
        public const int HOST_LAYOUT_TYPE_THREE_RL = 6;  /*   反L型三主机 */
        public const int HOST_LAYOUT_TYPE_THREE_7 = 7;  /*   7型三主机 */
        public const int HOST_LAYOUT_TYPE_THREE_R7 = 8;  /*   反7型三主机 */

        public const int HOST_TYPE_MATEBOOK = 25;//平板
        public const int HOST_TYPE_PC = 17;//笔记本
        public const int HOST_TYPE_PAD = 33;//平板
        public const int HOST_TYPE_OTHER = 4;//其他

        public const int CROSS_STATE_EXIT = 1;              //  推出穿越
        public const int CROSS_STATE_CLOSED = 2;            //  双端都关闭       
        public const int CROSS_STATE_OUTFOCUS_ASYNERY = 3;  //  鼠标脱离，非随动模式
        public const int CROSS_STATE_OUTFOCUS_SYNERY = 4;   //  鼠标脱离，随动模式
        public const int CROSS_STATE_FOCUS_ASYNERY = 5;     //  鼠标聚焦，非随动模式
        public const int CROSS_STATE_FOCUS_SYNERY = 6;      //  鼠标聚焦，随动模式

        /// <summary>
        /// These opacity values are strings, not numbers, so callers must parse them before doing
        /// arithmetic.
        /// </summary>
        public const string OPACITY_100 = "1.0";
        public const string OPACITY_40 = "0.4";

        public const int MSG_CROSSING_ENABLE = 1;   //端端穿越状态位置使能
        public const int MSG_CROSSING_DISABLE = 2;   // 端端穿越状态位置禁止
        public const int MSG_FOCUS_ENABLE = 3;               // 焦点位置使能
        public const int MSG_FOCUS_DISABLE = 4;              // 焦点位置禁止
        public const int MSG_KM_SYNERY_ENABLE = 5;           // 键盘鼠标随动模式使能
        public const int MSG_KM_SYNERY_DISABLE = 6;          // 键盘鼠标随动模式禁止

        // add for layout react
        public const int REFRESH_HOST_REPLY_NEWDEVICE = 0;      // 对端来发现本端
        public const int REFRESH_HOST_REPLY_FAIL = 1;            // 请求发现失败
        public const int CROSS_SWITCH_DELAY_TIME = 500;
        public const int SYNERY_SWITCH_DELAY_TIME = 500;
        /// <summary>
        /// LayoutCanvasViewModel passes this as the interval of the timer whose callback sends
        /// layout info to the service.
        /// </summary>
        public const int LAYOUT_DELAY_TIME = 500;
        public const int REQUEST_CROSSING_WAIT_TIME = 50;      // 请求穿越服务返回时间（50ms）

        // 布局位置:只有三个位置，其中没有本机方位，因为本机只考虑处于中间位置，不需要使用到
        public const int HOST_DIRECTION_ONE = 1;
        public const int HOST_DIRECTION_TWO = 2;
        public const int HOST_DIRECTION_THREE = 3;

        public const int UI_HIDE = 0; // 隐藏本机缩略图
        public const int UI_SHOW = 1; // 显示本机缩略图

        public const int ZONE_WIN_SIZE = 48;      // 热区窗口大小
        /// <summary>
        /// Dragging keeps a thumbnail at least this far from every canvas edge. For example, with a
        /// canvas width of 400 and a thumbnail width of 80, Left stays between 8 and 312.
        /// </summary>
        public const int THUMB_EDGE_OVERLAP = 8;  // 缩略图边界重合大小

        /// <summary>
        /// Multiplier in the drag-snapshot key ChannelIndex * 10 + Direction, so channel 2 at
        /// direction 3 gives 23.
        /// </summary>
        public const int DECIMAL_VAL = 10;

        public const double ONE_THUMB_WEIGHT = 0.4;
        public const double TWO_THUMB_WEIGHT = 0.33;
        public const double THREE_THUMB_WEIGHT = 0.28;

        public const double THUMB_INTERVAL = 8.0;

        public const int ONE_THUMB_NUM = 1;
        public const int TWO_THUMB_NUM = 2;
        public const int THREE_THUMB_NUM = 3;

        public const int NORMAL_ANIMATION_KEYTIME = 25;
        public const int COMPRESS_ANIMATION_KEYTIME = 45;

        public CommonType(){}
    }
}
