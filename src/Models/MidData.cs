namespace MouseCrossingUI.Models
{
    /// <summary>
    /// Carried by PageNavigate: the page to show (Index) and the device it is about.
    /// </summary>
    public class MidData
    {
        public int Index { get; set; }
        public string Title { get; set; }
        public DeviceInfo DeviceInfo { get; set; }
        /// <summary>
        /// True when the add-device page was opened from the device list, so back returns there.
        /// </summary>
        public bool IsFromDeviceList { get; set; }
    }
}
