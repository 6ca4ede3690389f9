/*
 * Shared integer, double and string constants for crossing switches, event and message kinds,
 * crossing and focus states, host types, directions, timing and the thumb layout. The layout type
 * values match the values the layout states return from GetLayoutType.
 */
namespace MouseCrossingUI.CrossingHotZone
{
    public class CommonType
    {
        /// <summary>
        /// Upper bound on the number of hosts, kept separate from the one to three thumb counts
        /// below.
        /// </summary>
        public const int MAX_HOST_NUM = 6; 
        
        /*crossing type*/
        public const int SWITCH_TYPE_CROSSING = 1;
        public const int SWITCH_TYPE_KEYBOARD_MOUSE_SYNERY = 2;

        /*event type*/
        public const int EVENT_TYPE_REQUEST = 1;
        public const int EVENT_TYPE_NOTIFY = 2;

        public const int OFF = 0;
        public const int ON = 1;

        public const int EVENT_TYPE_MOUSE_FOCUS = 1;

        public const int FOCUS_LOCAL_OFF = 0;
        public const int FOCUS_LOCAL_ON = 1;

        /// <summary>
        /// Ability values include -1 for a timeout, alongside off, on and the conflict cases.
        /// </summary>
        public const int ABILITY_CROSSING_TIMEOUT = -1;
        public const int ABILITY_CROSSING_OFF = 0;
        public const int ABILITY_CROSSING_ON = 1;
        public const int ABILITY_CROSSING_PC_SYNERY = 2;
        public const int ABILITY_CROSSING_MOUSE_CONFLICT = 3;
        /// <summary>
        /// The empty layout is -1, so the single-host layout starts at 0. Values 1 to 8 distinguish
        /// two- and three-host arrangements.
        /// </summary>
        public const int HOST_LAYOUT_TYPE_NONE = -1;
        public const int HOST_LAYOUT_TYPE_ONE = 0;
        public const int HOST_LAYOUT_TYPE_TWO_H = 1;
        public const int HOST_LAYOUT_TYPE_TWO_V = 2;
        public const int HOST_LAYOUT_TYPE_THREE_H = 3;
        public const int HOST_LAYOUT_TYPE_THREE_V = 4;
        public const int HOST_LAYOUT_TYPE_THREE_L = 5;
        public const int HOST_LAYOUT_TYPE_THREE_RL = 6;
        public const int HOST_LAYOUT_TYPE_THREE_7 = 7;
        public const int HOST_LAYOUT_TYPE_THREE_R7 = 8;

        public const int HOST_TYPE_MATEBOOK = 1;
        public const int HOST_TYPE_PC = 2;
        public const int HOST_TYPE_PAD = 3;
        public const int HOST_TYPE_OTHER = 4;

        /* Corssing Status */
        public const int CROSS_STATE_EXIT = 1;
        /// <summary>
        /// Crossing status values run from 1 to 6 and pair focus or out-of-focus with synergy or
        /// asynergy.
        /// </summary>
        public const int CROSS_STATE_CLOSED = 2;
        public const int CROSS_STATE_OUTFOCUS_ASYNERY = 3;
        public const int CROSS_STATE_OUTFOCUS_SYNERY = 4;
        public const int CROSS_STATE_FOCUS_ASYNERY = 5;
        public const int CROSS_STATE_FOCUS_SYNERY = 6;

        /// <summary>
        /// Opacity values are held as strings, with full opacity at 1.0 and a dimmed value at 0.4.
        /// </summary>
        public const string OPACITY_100 = "1.0";
        public const string OPACITY_40 = "0.4";

        /*local crossing property*/
        public const int MSG_CROSSING_ENABLE = 1;
        /// <summary>
        /// Enable and disable messages alternate: odd values enable and even values disable.
        /// </summary>
        public const int MSG_CROSSING_DISABLE = 2;
        public const int MSG_FOCUS_ENABLE = 3;
        public const int MSG_FOCUS_DISABLE = 4;
        public const int MSG_KM_SYNERY_ENABLE = 5;
        public const int MSG_KM_SYNERY_DISABLE = 6;

        public const int REFRESH_HOST_REPLY_NEWDEVICE = 0;
        public const int REFRESH_HOST_REPLY_FAIL = 1;

        /// <summary>
        /// Switch and crossing-request waits are in milliseconds according to their comments.
        /// LAYOUT_DELAY_TIME gives no unit.
        /// </summary>
        public const int CROSS_SWITCH_DELAY_TIME = 500; //ms
        public const int SYNERY_SWITCH_DELAY_TIME = 500; //ms
        public const int LAYOUT_DELAY_TIME = 500;
        public const int REQUEST_CROSSING_WAIT_TIME = 50; //ms

        /// <summary>
        /// Host directions start at 1. OneHostState looks up its host with HOST_DIRECTION_ONE.
        /// </summary>
        public const int HOST_DIRECTION_ONE = 1;
        public const int HOST_DIRECTION_TWO = 2;
        public const int HOST_DIRECTION_THREE = 3;

        public const int UI_HIDE = 0;
        public const int UI_SHOW = 1;

        public const int ZONE_WIN_SIZE = 48;
        public const int THUMB_EDGE_OVERLAP = 8;
        public const int DECIMAL_VAL = 10;

        /*layout change start*/
        public const double ONE_THUMB_WEIGHT = 0.4;
        /// <summary>
        /// Each weight is the fraction of the canvas size given to one thumb, and it shrinks as the
        /// host count grows.
        /// </summary>
        public const double TWO_THUMB_WEIGHT = 0.33;
        public const double THREE_THUMB_WEIGHT = 0.28;
        public const double THUMB_INTERVAL = 8;

        /// <summary>
        /// OneHostState reports ONE_THUMB_NUM from GetHostNum.
        /// </summary>
        public const int ONE_THUMB_NUM = 1;
        public const int TWO_THUMB_NUM = 2;
        public const int THREE_THUMB_NUM = 3;

        public const int NORMAL_ANIMATION_KEYTIME = 25;
        public const int COMPRESS_ANIMATION_KEYTIME = 45;
    }
}
