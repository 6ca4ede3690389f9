using System.Windows.Controls;

namespace MouseCrossingUI.Styles
{
    /// <summary>
    /// The text buttons of the pages (refresh, add device).
    /// </summary>
    public class TextButton : Button
    {
    }
}
