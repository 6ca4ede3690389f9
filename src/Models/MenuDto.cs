namespace MouseCrossingUI.Models
{
    /// <summary>
    /// One entry of the device list page.
    /// </summary>
    public class MenuDto
    {
        public string DeviceName { get; set; }
        public bool IsOnline { get; set; }
        public uint DeviceId { get; set; }
        public string ImageUri { get; set; }
        public bool IsBtnEnable { get; set; }
        public double BtnOpacity { get; set; }
    }
}
