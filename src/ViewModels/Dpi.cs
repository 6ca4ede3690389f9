namespace MouseCrossingUI.ViewModels
{
    /// <summary>
    /// DPI gears; the value is the DPI figure shown in the tooltip.
    /// </summary>
    public enum Dpi
    {
        First = 800,
        Second = 1200,
        Third = 2000,
        Fourth = 3000
    }
}
