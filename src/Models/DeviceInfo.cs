using System.Runtime.InteropServices;

namespace MouseCrossingUI.Models
{
    /// <summary>
    /// One device as RpcGetDeviceList fills it; read field by field with Marshal.PtrToStructure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DeviceInfo
    {
        public uint deviceId;
        public int deviceType;
        public int deviceColor;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string deviceName;
        public bool onlineStatus;
        public bool crossEnable;
        public bool synergyEnable;
    }
}
