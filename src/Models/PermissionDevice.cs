namespace MouseCrossingUI.Models
{
    /// <summary>
    /// Device types that may cross screens.
    /// </summary>
    public class PermissionDevice
    {
        public const int 标准双屏 = 0x10BC;
        public const int 轻量左屏 = 0x10C8;
        public const int 轻量右屏 = 0x10C4;
    }
}
