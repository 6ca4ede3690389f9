/*
 * Holds compile-time settings shared across the UI: support-page addresses and display names for
 * each accessory in CN and EN pairs, relative image paths for each colour of the CD23, CD26 and
 * CD34 devices, retry counts and timeouts for watching the background service, and minimum version
 * strings for the dongle, mouse and keyboard. Every member is const, so its value is copied into
 * the code that uses it at compile time, and a change only takes effect once that code is rebuilt
 * as well.
 */
namespace MouseCrossingUI.Utils
{
    public class ConstantParam
    {
        public const string KEYBOARD_CN_UPDATE_URL = "https://consumer.galvorio.com/cn/support/accessories/ultrathin-keyboard/";
        public const string KEYBOARD_EN_UPDATE_URL = "https://consumer.galvorio.com/en/support/accessories/ultrathin-keyboard/";
        public const string MOUSE_CN_UPDATE_URL = "https://consumer.galvorio.com/cn/support/accessories/wireless-mouse/";
        public const string MOUSE_EN_UPDATE_URL = "https://consumer.galvorio.com/en/support/accessories/wireless-mouse/";
        public const string MOUSE_CN_UPDATE_URL_CD23 = "https://consumer.galvorio.com/cn/support/accessories/bluetooth-mouse-2nd-generation/";
        public const string MOUSE_EN_UPDATE_URL_CD23 = "https://consumer.galvorio.com/en/support/accessories/bluetooth-mouse-2nd-generation/";

        /// <summary>
        /// The SOFT pair points to the same pages as MOUSE_CN_UPDATE_URL and MOUSE_EN_UPDATE_URL.
        /// </summary>
        public const string SOFT_CN_UPDATE_URL = "https://consumer.galvorio.com/cn/support/accessories/wireless-mouse/";
        public const string SOFT_EN_UPDATE_URL = "https://consumer.galvorio.com/en/support/accessories/wireless-mouse/";

        public const string MOUSE_CN_NAME_CD23 = "GALVORIO 蓝牙鼠标(第二代)";
        public const string MOUSE_EN_NAME_CD23 = "GALVORIO Bluetooth Mouse(2nd Generation)";
        public const string MOUSE_CN_NAME_CD26 = "GALVORIO 无线鼠标";
        public const string MOUSE_EN_NAME_CD26 = "GALVORIO Wireless Mouse";
        /// <summary>
        /// The CD34 pair names the keyboard even though it keeps the MOUSE_ prefix of the other
        /// names.
        /// </summary>
        public const string MOUSE_CN_NAME_CD34 = "GALVORIO 高键程智能键盘";
        public const string MOUSE_EN_NAME_CD34 = "GALVORIO Ultrathin Keyboard";    //colorURL
        /// <summary>
        /// Image paths are relative and start with ../, so they resolve from wherever the consuming
        /// lookup starts; the folder is spelled Asserts, and that spelling must match the folder on
        /// disk.
        /// </summary>
        public const string CD23_COLOR_SPACE_GRAY_URL = "../Asserts/CD23/ID/Space_Gray.png";
        public const string CD23_COLOR_FOREST_GREEN_URL = "../Asserts/CD23/ID/Forest_Green.png";
        public const string CD23_COLOR_INTERSTELLAR_BLUE_URL = "../Asserts/CD23/ID/Interstellar_Blue.png";
        public const string CD23_COLOR_MYSTIC_SILVER_URL = "../Asserts/CD23/ID/Mystic_Silver.png";
        public const string CD23_COLOR_OLIVE_GREEN_URL = "../Asserts/CD23/ID/Olive_Green.png";
        public const string CD23_COLOR_SAKURA_PINK_URL = "../Asserts/CD23/ID/Sakura_Pink.png";
        public const string CD23_COLOR_DEFAULT_URL = "../Asserts/CD23/ID/default.png";

        public const string CD26_COLOR_DEFAULT_URL = "../Asserts/CD26/ID/CD26_Default.png";
        public const string CD26_COLOR_WHITE_URL = "../Asserts/CD26/ID/CD26_White.png";
        public const string CD26_COLOR_INK_BLUE_URL = "../Asserts/CD26/ID/CD26_Ink_Blue.png";
        public const string CD26_COLOR_SPACE_GREY_URL ="../Asserts/CD26/ID/CD26_Space_Grey.png";

        /// <summary>
        /// Keyboard images are split into CN and US folders; the US folder has only Space Gray and
        /// Olive Green, with no Sakura Pink counterpart.
        /// </summary>
        public const string KEYBOARD_COLOR_SPACE_GREY_URL = "../Asserts/CD34/CN/icon_D_Space_Gray_CN.png";
        public const string KEYBOARD_COLOR_OLIVE_GREEN_URL = "../Asserts/CD34/CN/icon_D_Olive_Green_CN.png";
        public const string KEYBOARD_COLOR_SAKURA_PINK_URL = "../Asserts/CD34/CN/icon_D_Sakura_Pink_CN.png";

        public const string US_KEYBOARD_COLOR_SPACE_GREY_URL = "../Asserts/CD34/US/icon_D_Space_Gray_US.png";
        public const string US_KEYBOARD_COLOR_OLIVE_GREEN_URL = "../Asserts/CD34/US/icon_D_Olive_Green_US.png";

        // 最长检测轮询时间1s
        public const int CHECK_SERVICE_INTERVAL = 1000;
        // 杀死UI进程需要重试10次，每次1s，如果失败则该进程还存在进程管理器中，需要手动杀死
        public const int KILL_UI_PROCESS_RETRY_TIME = 10;

        // 检测服务是否启动重试次数，设置为1，参考Task中使用
        public const int CHECK_SERVICE_RETRY_TIME = 1;

        // 检测服务是否Watchdog时间
        public const int CHECK_SERVICE_WATCHDOG_TIME = 2;

        // 初始化服务超时时间
        public const int CHECK_SERVICE_RPC_INIT = 5;

        // 初始化服务重试次数 Init_service
        public const int INIT_SERVICE_RETRY_TIME = 3;

        // 检测服务是否启动用时
        public const int CHECK_SERVICE_ON_INIT = 5;


        // 延迟关闭RPC系统
        public const int DELAY_CLOSE_RPC = 10;

        public const string COPYRIGHT_BEFORE = "2022";

        public const string COPYRIGHT_AFTER = "2022";


        /// <summary>
        /// The dongle and mouse values have three parts and the keyboard value has four; compared
        /// as plain text, 1.0.19 would sort before 1.0.9, so ordering them needs a numeric
        /// comparison part by part.
        /// </summary>
        public const string DONGLE_AVAILABLE_VERSION_USB = "1.0.19";
        public const string DONGLE_AVAILABLE_VERSION_MOUSE = "1.0.70";

        public const string BLUETOOTH_AVAILABLE_VERSION_MOUSE = "1.0.70";
        public const string BLUETOOTH_AVAILABLE_VERSION_KEYBOARD = "1.0.0.158";

    }

}
