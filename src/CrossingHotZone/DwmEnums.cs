namespace MouseCrossingUI.CrossingHotZone
{
    /// <summary>
    /// Window attributes of DwmSetWindowAttribute (Windows' values).
    /// </summary>
    public enum DWMWINDOWATTRIBUTE
    {
        DWMWA_WINDOW_CORNER_PREFERENCE = 33
    }

    /// <summary>
    /// Corner rounding for DWMWA_WINDOW_CORNER_PREFERENCE (Windows' values).
    /// </summary>
    public enum DWM_WINDOW_CORNER_PREFERENCE
    {
        DWMWCP_DEFAULT = 0,
        DWMWCP_DONOTROUND = 1,
        DWMWCP_ROUND = 2,
        DWMWCP_ROUNDSMALL = 3
    }
}
