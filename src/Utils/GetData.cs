/*
 * Wraps two RpcClient.dll calls for the UI: it copies the device list out of an unmanaged buffer
 * into DeviceInfo structs, and it formats a device's firmware version as hex.
 */
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils.LogMgr;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace MouseCrossingUI.Utils
{
    public static class GetData
    {
        public static Models.DeviceInfo[] GetDeviceList()
        {
            LoggerManager.WriteInfo("GetDeviceList start");
            // Buffer holds 16 DeviceInfo structs; the list is copied in before the count is read,
            // and no more than 16 are read back.
            int count = 16;
            IntPtr dataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Models.DeviceInfo)) * count);
            LoadDll.RpcGetDeviceList(dataPtr, count);
            count = Math.Min(LoadDll.RpcGetDeviceCount(), count);
            Models.DeviceInfo[] deviceInfo = new Models.DeviceInfo[count];
            LoggerManager.WriteInfo(String.Format("DeviceListView Devicecount={0}", count));
            // An empty list returns null rather than an empty array, so callers must check for
            // null.
            if (count == 0)
            {
                Marshal.FreeHGlobal(dataPtr);
                return null;
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    // Each element sits at the base address plus i times the struct size; for i =
                    // 2 and a 40-byte struct, that is offset 80.
                    IntPtr element = new IntPtr(dataPtr.ToInt64() + Marshal.SizeOf(typeof(Models.DeviceInfo)) * i);
                    deviceInfo[i] = (Models.DeviceInfo)Marshal.PtrToStructure(element, typeof(Models.DeviceInfo));
                 }
                Marshal.FreeHGlobal(dataPtr);
                return deviceInfo;
            }
        }

        public static string GetFWVersion(uint deviceid)
        {
            LoggerManager.WriteInfo(String.Format("FUNCTION RpcGetFWVersion START:{0}", deviceid));
            int version = CrossingServiceHelper.WhenServiceReadyRunInt(LoadDll.RpcGetFWVersion, deviceid);
            // x4 gives lowercase hex padded to four digits: 0x12 becomes 0012 and 300 becomes
            // 012c; a negative result prints all eight digits, so -1 becomes ffffffff.
            String hexFwVersion = version.ToString("x4");
            LoggerManager.WriteInfo("GetFwversion =" + hexFwVersion);
            return hexFwVersion;
        }
    }
}
