/*
 * Carries one DPI notification: its tag, DPI value and device id.
 */
namespace MouseCrossingUI.Utils
{
    public class DpiInfo
    {
        public string tagName;
        public uint dpiValue;
        public uint deviceId;
    }
}
