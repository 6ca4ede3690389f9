using System.Runtime.InteropServices;

namespace MouseCrossingUI.Models
{
    /// <summary>
    /// One host around a device as RpcGetHostList fills it. position is the layout slot (1-3),
    /// index the host's channel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct HostInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string name;
        public int type;
        public byte index;
        public int position;
        public int isLocalHost;
        public int layoutCaseId;
        public bool isShow;
    }
}
