// Stand-in for the maker's shared library GalvorioPCSoft.Common (not available here): only the
// message type the program uses.
namespace GalvorioPCSoft.Common.Crossing
{
    /// <summary>
    /// Message types of the crossing UI; passed to UITimer.UIInvoke.
    /// </summary>
    public enum CrossingMsgType
    {
        CROSSING_UPDATE_LAYOUT
    }
}
