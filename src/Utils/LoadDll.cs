/*
 * Binds the UI to RpcClient.dll: it declares the native RPC calls, turns native event callbacks
 * into page navigation and string messages, and reads and writes settings in an ini file through
 * kernel32. RegisterAllEvents hands both callback delegates to the DLL and then starts event
 * registration on a separate thread. The callbacks share two static values: Index, an integer they
 * branch on, and midData, the payload last sent through PageNavigate. Most branches compare the
 * event's device id with midData before sending the UI to page index 1. HostUpdate and CrossEnable
 * messages go out only while MainView is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils.LogMgr;
using System.Windows;

namespace MouseCrossingUI.Utils
{
    /// <summary>
    /// Each extern method binds to RpcClient.dll through the usual DLL search; a missing DLL or
    /// entry point fails only when that method is first called.
    /// </summary>
    public static class LoadDll
    {

        /// <summary>
        /// Signature of the plug, unplug, quit and synergy events; StdCall has to match how
        /// RpcClient.dll calls it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void DeviceCallback(int type, uint deviceID, uint deviceType);

        /// <summary>
        /// Signature of the general events; for the DPI events handled below, parameter carries the
        /// DPI value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CommonCallback(int type, uint deviceID, uint parameter);

        #region 1 客户端通信指令集

        /// <summary>
        /// 初始化RPC
        /// </summary>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public static extern Int64 RpcClientInitialize();

        /// <summary>
        /// RPC Get Device List
        /// </summary>
        /// <param name="deviceList"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcGetDeviceList(IntPtr deviceList, int count);

        /// <summary>
        /// Rpc updatelist
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcUpdateList(uint deviceId);

        /// <summary>
        /// Rpc getdeviceCount
        /// </summary>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static int RpcGetDeviceCount();

        /// <summary>
        /// Rpc enableCross
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="isEnable"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcEnableCross(uint deviceId, bool isEnable);

        /// <summary>
        /// Rpc enableSynergy
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcEnableSynergy(uint deviceId, bool isEnable);

        /// <summary>
        /// RpcEnableDPI
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcEnableDPI(uint deviceId, bool isEnable);

        /// <summary>
        /// RPC专门查询DEVICE的DPI开关状态
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static bool RPCQueryDPIStatus(uint deviceId);

        /// <summary>
        /// Rpc hasFocus
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcHasFocus(uint deviceId);

        /// <summary>
        /// Rpc getHostlist
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="hostList"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcGetHostList(uint deviceId, IntPtr hostList, int count);

        /// <summary>
        /// Rpc gethostcount
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static int RpcGetHostCount(uint deviceId);

        /// <summary>
        /// Rpc set layout
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="caseId"></param>
        /// <param name="pos1Index"></param>
        /// <param name="pos2Index"></param>
        /// <param name="pos3Index"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static void RpcSetLayoutInfo(uint deviceId, byte caseId, byte pos1Index, byte pos2Index, byte pos3Index);

        /// <summary>
        /// Rpc Remove host
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcRemoveHost(uint deviceId, byte index);

        /// <summary>
        /// Rpc GetFocusIndex
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static byte RpcGetFocusIndex(uint deviceId);

        /// <summary>
        /// ResigterEvent
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcRegisterEvent();

        /// <summary>
        /// UnresigterEvent
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcUnregisterEvent();

        /// <summary>
        /// 查询Boot标志位
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcIsFirstBoot();

        /// <summary>
        /// 清除BOOT标志位
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcSetFirstBoot();

        /// <summary>
        /// 获取软件版本号
        /// </summary>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static uint RpcGetSWVersion();

        /// <summary>
        /// query fw version
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static int RpcGetFWVersion(uint deviceId);

        /// <summary>
        /// get auto start flag
        /// </summary>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcGetAutoStartFlag();


        /// <summary>
        /// set auto start flag
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcSetAutoStartFlag(bool autoStart);

        /// <summary>
        /// 获取多语言id
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static int RpcGetLanguage();

        /// <summary>
        /// 设置多语言id
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcSetLanguage(uint langId);

        /// <summary>
        /// SET  PRIVACY
        /// </summary>
        /// <param name="privacy"></param>
        [DllImport("RpcClient.dll")]
        public extern static void RpcSetPrivacy(bool privacy);

        /// <summary>
        /// RpcSetDPIValue
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcSetDPIValue(uint device, Int32 value);

        /// <summary>
        /// RpcGetDPIValue
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static Int32 RpcGetDPIValue(uint device);

        /// <summary>
        /// RpcClientClose
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcClientClose();

        /// <summary>
        /// 获取当前被控状态
        /// </summary>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static uint RpcGetActiveDeviceId();

        /// <summary>
        /// 获取当前服务状态
        /// </summary>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static uint RpcGetServiceStatus();

        /// <summary>
        /// 重置HostList
        /// </summary>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static void RpcResetHostList(uint device);

        /// <summary>
        /// 查询是否需要升级
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        [DllImport("RpcClient.dll")]
        public extern static bool RpcNeedUpgrade(uint device);

        #endregion

        #region 设置私有属性

        /// <summary>
        /// Both ini paths sit next to the executable; whenever crossconfig.ini exists, it takes
        /// precedence over config.ini for reads and writes.
        /// </summary>
        public static string iniPath = AppDomain.CurrentDomain.BaseDirectory + @"config.ini";
        public static string iniCrossPath = AppDomain.CurrentDomain.BaseDirectory + @"crossconfig.ini";

        /// <summary>
        /// IniWriteValue ignores the result, so a failed write leaves only the log lines behind.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);  //写Ini文件

        /// <summary>
        /// Copies the value into retVal, up to size characters including the terminator, and
        /// returns def when the key is missing.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath); //读Ini文件

        #endregion

        #region 软件回调接口

        /// <summary>
        /// The DLL keeps the function pointer, so the delegate must stay reachable; the static
        /// deviceCallback and callback fields below keep it reachable.
        /// </summary>
        [DllImport("RpcClient.dll")]
        public extern static void RpcSetDeviceCallback([MarshalAs(UnmanagedType.FunctionPtr)] DeviceCallback deviceCb);

        [DllImport("RpcClient.dll")]
        public extern static void RpcSetCallback([MarshalAs(UnmanagedType.FunctionPtr)] CommonCallback cb);

        /// <summary>
        /// Raised with a plain string tag: MouseCrossingOut, MouseCrossingIn, CrossingOn,
        /// HostUpdate or CrossEnable. The handlers invoke it without a null check, so a subscriber
        /// must exist before events arrive.
        /// </summary>
        public static event EventHandler<string> DataSend;
        /// <summary>
        /// Raised only for host update, host sync and layout sync events, with the tag HostUpdate;
        /// it is null-checked, so it may have no subscribers.
        /// </summary>
        public static event EventHandler<string> LayoutDataSend;
        /// <summary>
        /// Nothing in this class assigns Index after it starts at 0; the callbacks only read it. A
        /// value of 1 sends the UI straight to page index 1, 5 blocks that navigation, and 0 skips
        /// the quit and synergy handling.
        /// </summary>
        public static int Index = 0;
        /// <summary>
        /// Each navigation replaces midData with a fresh MidData whose Index is 1, so later device
        /// id checks read that new object, not the device that was shown before.
        /// </summary>
        public static MidData midData;
        /// <summary>
        /// A plain delegate field, not an event, invoked without a null check; it must be set
        /// before any callback that navigates.
        /// </summary>
        public static EventHandler<MidData> PageNavigate;

        /// <summary>
        /// Receives a DpiInfo tagged UpdateDpi or UpdateDpiValue from the DPI events.
        /// </summary>
        public static event EventHandler<object> ShortCutUpdate;
     
        /// <summary>
        /// Handles device events. On plug or unplug, device type 4287 navigates only when Index is
        /// 1 and then always asks for a host update. The two PermissionDevice screen types and all
        /// other types navigate when Index is 1, or when the event's device is the one in midData
        /// and Index is not 5; the screen types also show an offline dialog.
        /// </summary>
        public static DeviceCallback deviceCallback = new DeviceCallback((type, deviceID, deviceType) =>
        {
            LoggerManager.WriteInfo(String.Format("Device CallBack {0}", (CrossAppEvent)type));
            switch (type)
            {
                case (int)CrossAppEvent.TPCrossOperatorUnplugCallback:
                case (int)CrossAppEvent.TPCrossOperatorPlugCallback:
                    // Only the plug and unplug branch is wrapped; an exception here, such as from
                    // an unset PageNavigate, is logged and swallowed.
                    try
                    {
                        if (deviceType == 4287)
                        {
                            if (Index == 1)
                            {
                                midData = new MidData();
                                midData.Index = 1;
                                PageNavigate(null, midData);
                            }
                            // Runs whether or not Index is 1; NavigateHostUpdate itself drops the
                            // message unless MainView is shown.
                            NavigateHostUpdate();
                        }
                        else if (deviceType == PermissionDevice.轻量右屏 || deviceType == PermissionDevice.轻量左屏)
                        {
                           
                            if (Index == 1)
                            {                                
                                //UI跳转至index
                                midData = new MidData();
                                midData.Index = 1;
                                PageNavigate(null, midData);
                            }
                            else
                            {
                                // Compares against the device in the shared midData, so unplugging
                                // a device other than the one being shown leaves the page alone.
                                if (midData.DeviceInfo.deviceId == deviceID)
                                {
                                    // An Index of 5 suppresses both the navigation and the offline
                                    // dialog.
                                    if (Index != 5)
                                    {
                                        //UI跳转至index
                                        midData = new MidData();
                                        midData.Index = 1;
                                        PageNavigate(null, midData);

                                        // 最后调用MSG
                                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            // BeginInvoke queues the modal dialog, so this
                                            // callback returns without waiting for it.
                                            Utils.Util.GetCurrentResourceDictionary();

                                            // The dialog is built on the UI thread inside the
                                            // queued action, after
                                            // Util.GetCurrentResourceDictionary runs.
                                            Dialogs.MyMessageBox msg = new Dialogs.MyMessageBox();
                                            msg.ShowDialog("1", Dialogs.MessageBoxContextType.DIALOG_CONTENT_OFFLINE, Dialogs.MessageBoxButton.None);

                                        }));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // All other device types follow the same navigation rules, without the
                            // dialog.
                            if (Index == 1)
                            {
                                midData = new MidData();
                                midData.Index = 1;
                                PageNavigate(null, midData);
                            }
                            else
                            {
                                if (midData.DeviceInfo.deviceId == deviceID)
                                {
                                    if (Index != 5)
                                    {
                                        midData = new MidData();
                                        midData.Index = 1;
                                        PageNavigate(null, midData);
                                    }
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {
                        LoggerManager.WriteError("Device CallBack Error " + e.Message);
                    }
                    break;
                // Quit and synergy switch events: with Index 1 the UI goes to page index 1 and the
                // handler stops; with Index 0 nothing happens.
                case (int)CrossAppEvent.TPCrossQuitCallback:
                case (int)CrossAppEvent.TPSynergyStatusSwitchCallback:
                    if (Index == 1)
                    {
                        midData = new MidData();
                        midData.Index = 1;
                        PageNavigate(null, midData);
                        return;
                    }
                    if (Index != 0 && Index != 1)
                    {
                        // Dispatcher.Invoke blocks this callback until NavigateHostUpdate finishes
                        // on the UI thread.
                        if (deviceID == midData.DeviceInfo.deviceId)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                NavigateHostUpdate();
                            }));
                        }
                        // This check is separate from the device id match, so a matching device
                        // whose type is not 4287 sends HostUpdate twice while MainView is shown:
                        // once through the dispatcher and once directly here.
                        if (midData.DeviceInfo.deviceType != 4287)
                        {
                            NavigateHostUpdate();
                        }
                    }
                    break;
                default:
                    break;
            }
        });

        /// <summary>
        /// Handles general events. Crossing events become DataSend tags, host and layout events
        /// trigger a host update, and DPI events go to ShortCutUpdate. A server reconnect sends the
        /// UI to page index 1 unless the index view is already shown or Index is 5. The whole
        /// switch is wrapped, so a throwing subscriber is logged instead of the exception passing
        /// back into the DLL.
        /// </summary>
        public static CommonCallback callback = new CommonCallback((type, deviceID, parameter) =>
        {
            LoggerManager.WriteInfo(String.Format("Common CallBack {0}", (CrossAppEvent)type));
            try
            {
                switch (type)
                {
                    case (int)CrossAppEvent.TPCrossOutCallback:
                        DataSend(null, "MouseCrossingOut");
                        break;
                    case (int)CrossAppEvent.TPCrossOnCallback:
                        DataSend(null, "CrossingOn");
                        break;
                    case (int)CrossAppEvent.TPCrossInCallback:
                        DataSend(null, "MouseCrossingIn");
                        break;
                    // NavigateHostUpdate sends only while MainView is shown, whereas
                    // LayoutDataSend fires whatever view is current.
                    case (int)CrossAppEvent.TPCrossHostUpdateCallback:
                    case (int)CrossAppEvent.TPCrossHostSyncCallback:
                    case (int)CrossAppEvent.TPCrossLayoutSyncCallback:
                        NavigateHostUpdate();
                        if (LayoutDataSend != null)
                        {
                            LayoutDataSend(null, "HostUpdate");
                        }
                        break;
                    // Success sends the same CrossingOn tag as the crossing-on event.
                    case (int)CrossAppEvent.TPCrossSuccessCallback:
                        DataSend(null, "CrossingOn");
                        break;
                    case (int)CrossAppEvent.TPCrossEnableCallback:
                        NavigateCrossEnable();
                        break;
                    case (int)CrossAppEvent.TPCrossOperatorCallback:
                        NavigateHostUpdate();
                        break;
                    // Both DPI events use the same DpiInfo type; subscribers tell them apart by
                    // tagName, and parameter is passed through unchanged as dpiValue.
                    case (int)CrossAppEvent.TPDpiStatusCallback:
                        if (ShortCutUpdate != null)
                        {
                            ShortCutUpdate(null, new DpiInfo() { tagName = "UpdateDpi", dpiValue = parameter, deviceId = deviceID });
                        }
                        break;
                    case (int)CrossAppEvent.TPDpiValueCallback:
                        if (ShortCutUpdate != null)
                        {
                            ShortCutUpdate(null, new DpiInfo() { tagName = "UpdateDpiValue", dpiValue = parameter, deviceId = deviceID });
                        }
                        break;
                    case (int)CrossAppEvent.TPDpiServerreconnectCallback:
                        {
                            // With no main window there is nothing to navigate, so the event is
                            // dropped.
                            if (MainWindow.Current == null)
                            {
                                return;
                            }
                            // When IndexView is already shown, no navigation happens.
                            if (MainWindow.Current.Body.ToString() == "MouseCrossingUI.Views.IndexView")
                            {
                                return;
                            }
                            else
                            {
                                if (Index != 5)
                                {
                                    //UI跳转至index
                                    midData = new MidData();
                                    midData.Index = 1;
                                    PageNavigate(null, midData);
                                }
                            }
                            break;
                        }
                        
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogMgr.LoggerManager.WriteError("Device CommonBack Error " + ex.Message);
            }
        });

        /// <summary>
        /// Sends HostUpdate through DataSend only while the string form of MainWindow.Current.Body
        /// equals the full MainView type name; any other view, or no window, drops it.
        /// </summary>
        private static void NavigateHostUpdate()
        {
            if (MainWindow.Current is null)
            {
                return;
            }
            if (MainWindow.Current.Body.ToString() == "MouseCrossingUI.Views.MainView")
            {
                DataSend(null, "HostUpdate");
            }
        }

        /// <summary>
        /// Uses the same view check as NavigateHostUpdate, but sends CrossEnable.
        /// </summary>
        private static void NavigateCrossEnable()
        {
            if (MainWindow.Current is null)
            {
                return;
            }
            if (MainWindow.Current.Body.ToString() == "MouseCrossingUI.Views.MainView")
            {
                DataSend(null, "CrossEnable");
            }
        }

        #endregion

        /// <summary>
        /// 注册所有事件
        /// </summary>
        public static void RegisterAllEvents()
        {
            LoggerManager.WriteInfo(String.Format("FUNCTION RpcSetDeviceCallback START:{0}", deviceCallback));
            // Both callbacks are handed over before RpcRegisterEvent runs, so events raised once
            // registration starts already have a handler.
            RpcSetDeviceCallback(deviceCallback);
            LoggerManager.WriteInfo(String.Format("FUNCTION RpcSetCallback START:{0}", callback));

            RpcSetCallback(callback);
            // RpcRegisterEvent runs on its own thread named CALL BACK and is not joined, so this
            // method returns at once, and the END log lines below do not mean registration has
            // finished.
            Thread th = new Thread(() =>
            {
                LoggerManager.WriteInfo("RpcRegisterEvent START");
                RpcRegisterEvent();
                LoggerManager.WriteInfo("RpcRegisterEvent END");
            });
            th.Name = "CALL BACK";
            th.Start();

            LoggerManager.WriteInfo(String.Format("FUNCTION RpcSetCallback END:{0}", callback));
            LoggerManager.WriteInfo(String.Format("FUNCTION RpcSetDeviceCallback END:{0}", deviceCallback));
        }

        public static void IniWriteValue(string Section, string Key, string Value)
        {
            string path = iniPath;
            // Unlike IniReadValue, writing does not check that config.ini exists; the Win32 call
            // is made with that path either way.
            if (File.Exists(iniCrossPath))
            {
                path = iniCrossPath;
            }
            LoggerManager.WriteInfo("FUNCTION WritePrivateProfileString:" + Section + ", " + Key + ", " + Value + ", " + path);
            WritePrivateProfileString(Section, Key, Value, path);
            LoggerManager.WriteInfo("FUNCTION WritePrivateProfileString:" + Section + ", " + Key + ", " + Value + ", " + path);
        }

        public static string IniReadValue(string Section, string Key)
        {
            string path = iniPath;
            // crossconfig.ini wins when both files exist; with neither, an empty string is
            // returned without calling the Win32 function.
            if (File.Exists(iniCrossPath))
            {
                path = iniCrossPath;
            }
            else if (File.Exists(iniPath))
            {
                path = iniPath;
            }
            else
            {
                return "";
            }

            LoggerManager.WriteInfo("FUNCTION WritePrivateProfileString:" + path);

            // The value is limited to 500 characters; a longer value comes back truncated, and a
            // missing key yields the empty default.
            StringBuilder temp = new StringBuilder(500);
            LoggerManager.WriteInfo("FUNCTION GetPrivateProfileString");
            GetPrivateProfileString(Section, Key, "", temp, 500, path);
            return temp.ToString();
        }
    }
}
