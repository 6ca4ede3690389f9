/*
 * Shows the devices reported by the crossing service as a list of menu entries and sends clicks on
 * them to other pages. When the control loads, GetDeviceList copies up to 16 DeviceInfo structs
 * out of unmanaged memory filled by LoadDll.RpcGetDeviceList, reorders them and keeps them in
 * deviceList. Create then turns each online entry into a MenuDto with a culture-dependent name, a
 * color-dependent image URL and an enabled state. A click looks the device up in deviceList by the
 * id shown on the button, so the list must be loaded first. Navigation goes through the static
 * PageNavigate event, carrying a MidData whose Index selects the target page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using MouseCrossingUI.Utils.LogMgr;
using LogMgr = MouseCrossingUI.Utils.LogMgr;

namespace MouseCrossingUI.Views
{
    /// <summary>
    ///     DeviceListView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceListView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for DeviceStatus, written only through the property so every change raises
        /// PropertyChanged.
        /// </summary>
        private Visibility _deviceStatus;



        /// <summary>
        /// 暂存设备列表
        /// </summary>
        private DeviceInfo[] deviceList;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so the CallerMemberName default is not relied on.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// GetDeviceList sets this to Visible when the service reports zero devices; after a
        /// successful load it passes through Collapsed and ends at Hidden.
        /// </summary>
        public Visibility DeviceStatus
        {
            get { return _deviceStatus; }
            set
            {
                _deviceStatus = value;
                OnPropertyChanged(nameof(DeviceStatus));
            }
        }

        public DeviceListView()
        {
            InitializeComponent();
            // The XAML bindings (MenuDtos, DeviceStatus) resolve against this control's own
            // properties.
            DataContext = this;
        }

        private ObservableCollection<MenuDto> _menuDtos;

        /// <summary>
        /// GetDeviceList replaces this with an empty collection on every load and raises
        /// PropertyChanged so the binding moves to the new instance. Create appends to it, so
        /// Create must only run after GetDeviceList.
        /// </summary>
        public ObservableCollection<MenuDto> MenuDtos
        {
            get => _menuDtos;
            set
            {
                _menuDtos = value;
                OnPropertyChanged(nameof(MenuDtos));
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            //获取deviceid
            var deviceIdText = ((sender as Button).Content as StackPanel).Children[3] as TextBlock;

            // The device id comes from the text of the fourth child (index 3) of the button's
            // StackPanel content. It is parsed as UInt32 and matched against deviceId in the
            // cached deviceList.
            var device =
                deviceList.FirstOrDefault(o => o.deviceId == Convert.ToUInt32(deviceIdText.Text));
            // isMouse is true only for the PermissionDevice.轻量左屏 type; both flags are used only
            // when an upgrade is needed.
            bool isKeyBoard = device.deviceType == 0x10bf;//键盘
            bool isMouse = device.deviceType == PermissionDevice.轻量左屏;
            // Asks the service through RpcNeedUpgrade whether this device id needs an upgrade;
            // when it does, the dialog is shown and no navigation happens.
            var isNeedUpgrade = CrossingServiceHelper
                .WhenServiceReadyRunBool(LoadDll.RpcNeedUpgrade,
                    Convert.ToUInt32(deviceIdText.Text));
            LogMgr.LoggerManager.WriteInfo($"isNeedUpgrade:{isNeedUpgrade} deviceid:{deviceIdText.Text}");
            if (isNeedUpgrade)
            {
                Util.IsCanCrossShowDialog(isMouse, isKeyBoard);
            }
            else if (device.deviceType == 0x10bf)//键盘进入键盘页面
            {
                // Index 3 is used for 0x10bf devices and Index 2 for all others. The selected
                // DeviceInfo travels in the MidData so the target page receives it.
                PageNavigate(null, new MidData { Index = 3, Title = device.deviceName, DeviceInfo = device }); //进入配置页面
            }
            else
            {
                LogMgr.LoggerManager.WriteInfo($"DeviceListView_DeviceId:{device.deviceId}");
                PageNavigate(null, new MidData { Index = 2, Title = device.deviceName, DeviceInfo = device }); //进入配置页面
            }
        }

        /// <summary>
        /// 页面跳转
        /// </summary>
        public static event EventHandler<MidData> PageNavigate;

        /// <summary>
        ///     创建菜单
        /// </summary>
        private void Create()
        {
            //获取文化信息


            string cultureInfoName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;



            // Each entry gets a name by culture: the zh-CN constant only when the UI culture name
            // is exactly "zh-CN", otherwise the EN constant. It also gets an image URL picked by
            // deviceColor and an enabled flag. url and _isBtnEnable are fields that each type
            // branch overwrites before the MenuDto is built.
            for (var i = 0; i < deviceList.Length; i++)
            {
                if (deviceList[i].deviceType == PermissionDevice.标准双屏)//cd23
                {
                    if (cultureInfoName == "zh-CN")
                    {
                        deviceList[i].deviceName = ConstantParam.MOUSE_CN_NAME_CD23;
                    }
                    else
                    {
                        deviceList[i].deviceName = ConstantParam.MOUSE_EN_NAME_CD23;
                    }

                    _isBtnEnable = true;

                    // Colors 16 to 22 each select one CD23 image. For example, deviceColor 18
                    // gives CD23_COLOR_INTERSTELLAR_BLUE_URL, and any other value falls back to
                    // the default image.
                    switch (deviceList[i].deviceColor)
                    {
                        case 16:
                            url = ConstantParam.CD23_COLOR_DEFAULT_URL;
                            break;
                        case 17:
                            url = ConstantParam.CD23_COLOR_FOREST_GREEN_URL;
                            break;
                        case 18:
                            url = ConstantParam.CD23_COLOR_INTERSTELLAR_BLUE_URL;
                            break;
                        case 19:
                            url = ConstantParam.CD23_COLOR_MYSTIC_SILVER_URL;
                            break;
                        case 20:
                            url = ConstantParam.CD23_COLOR_OLIVE_GREEN_URL;
                            break;
                        case 21:
                            url = ConstantParam.CD23_COLOR_SAKURA_PINK_URL;
                            break;
                        case 22:
                            url = ConstantParam.CD23_COLOR_SPACE_GRAY_URL;
                            break;
                        default:
                            url = ConstantParam.CD23_COLOR_DEFAULT_URL;

                            break;
                    }
                }

                if (deviceList[i].deviceType == PermissionDevice.轻量右屏 || deviceList[i].deviceType == PermissionDevice.轻量左屏)
                {
                    url = ConstantParam.CD26_COLOR_DEFAULT_URL;

                    if (cultureInfoName == "zh-CN")
                    {
                        deviceList[i].deviceName = ConstantParam.MOUSE_CN_NAME_CD26;
                    }
                    else
                    {
                        deviceList[i].deviceName = ConstantParam.MOUSE_EN_NAME_CD26;
                    }

                    // For these two types the entry is enabled only while the device is online;
                    // the PermissionDevice.标准双屏 and 0x10bf branches always enable it.
                    _isBtnEnable = deviceList[i].onlineStatus;

                    // Colors 32 to 35 select the CD26 images; any other value uses the default
                    // one.
                    switch (deviceList[i].deviceColor)
                    {
                        case 32:
                            url = ConstantParam.CD26_COLOR_DEFAULT_URL;
                            break;
                        case 33:
                            url = ConstantParam.CD26_COLOR_WHITE_URL;
                            break;
                        case 34:
                            url = ConstantParam.CD26_COLOR_INK_BLUE_URL;
                            break;
                        case 35:
                            url = ConstantParam.CD26_COLOR_SPACE_GREY_URL;
                            break;
                        default:
                            url = ConstantParam.CD26_COLOR_DEFAULT_URL;
                            break;
                    }
                }

                if (deviceList[i].deviceType == 0x10bf)
                {
                    url = ConstantParam.KEYBOARD_COLOR_SPACE_GREY_URL;
                    if (cultureInfoName == "zh-CN")
                    {
                        deviceList[i].deviceName = ConstantParam.MOUSE_CN_NAME_CD34;
                    }
                    else
                    {
                        deviceList[i].deviceName = ConstantParam.MOUSE_EN_NAME_CD34;
                    }

                    _isBtnEnable = true;

                    // 0x31 to 0x33 select the KEYBOARD_ images and 0x41 and 0x42 the US_KEYBOARD_
                    // ones; other values use the space grey image.
                    switch (deviceList[i].deviceColor)
                    {
                        case 0x31:
                            url = ConstantParam.KEYBOARD_COLOR_SPACE_GREY_URL;
                            break;
                        case 0x32:
                            url = ConstantParam.KEYBOARD_COLOR_OLIVE_GREEN_URL;
                            break;
                        case 0x33:
                            url = ConstantParam.KEYBOARD_COLOR_SAKURA_PINK_URL;
                            break;
                        case 0x41:
                            url = ConstantParam.US_KEYBOARD_COLOR_SPACE_GREY_URL;
                            break;
                        case 0x42:
                            url = ConstantParam.US_KEYBOARD_COLOR_OLIVE_GREEN_URL;
                            break;
                        default:
                            url = ConstantParam.KEYBOARD_COLOR_SPACE_GREY_URL;
                            break;
                    }
                }

                var menuDto = new MenuDto
                {
                    DeviceName = deviceList[i].deviceName,
                    IsOnline = deviceList[i].onlineStatus,
                    DeviceId = deviceList[i].deviceId
                };
                
                menuDto.ImageUri = url;
                menuDto.IsBtnEnable = _isBtnEnable;
                // Disabled entries are drawn at 0.6 opacity and enabled ones fully opaque.
                if (_isBtnEnable)
                {
                    menuDto.BtnOpacity = 1;
                }
                else
                {
                    menuDto.BtnOpacity = 0.6;
                }
                // The MenuDto is fully built before this check, so offline devices go through the
                // name and image lookup but are dropped here.
                if (!menuDto.IsOnline) //只显示连接设备记录
                {
                    continue;
                }
                MenuDtos.Add(menuDto);
            }
         
        }
        /// <summary>
        /// Make sure call in background
        /// </summary>
        private void InitDeviceList()
        {
            // WhenServiceReadyRunBool runs GetDeviceList through CrossingServiceHelper and returns
            // its result. A false result means no devices, so MenuDtos stays as the empty
            // collection and Create is skipped.
            bool getResult = CrossingServiceHelper.WhenServiceReadyRunBool(GetDeviceList);
            if (getResult)
            {
                Create();
            }
        }

        private bool GetDeviceList()
        {
            LogMgr.LoggerManager.WriteInfo("Start IntiDeviceList ");
            MenuDtos = new ObservableCollection<MenuDto>();
            var count = 16;
            // Room for 16 DeviceInfo structs is allocated in unmanaged memory for the service to
            // fill. The count is read afterwards and capped at 16, so if the service reports 20
            // devices, only the first 16 are read.
            var buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DeviceInfo))* count);
            LoadDll.RpcGetDeviceList(buffer, count);
            count = Math.Min(LoadDll.RpcGetDeviceCount(), count);
            LogMgr.LoggerManager.WriteInfo($"DeviceListView Devicecount={count}");
            if (count == 0)
            {
                // Both return paths free the unmanaged buffer; the success path frees it after all
                // structs have been copied out.
                Marshal.FreeHGlobal(buffer);
                DeviceStatus = Visibility.Visible;
                return false;
            }

            DeviceStatus = Visibility.Collapsed;


            deviceList = new DeviceInfo[count];

            //用于存放已连接未配对鼠标索引
            var offlineMouseIndexList = new List<int>();
            //用于存放已连接已配对鼠标索引
            var onlineMouseIndexList = new List<int>();

            //用于存放键盘的索引
            var keyboardIndexList = new List<int>();

            

            //先遍历链表，将每个设备赋值
            for (int i = 0; i < count; i++)
            {
                // Entry i starts SizeOf(DeviceInfo) * i bytes after the buffer start. For a struct
                // of size s, entry 2 is read at offset 2s.
                var pointer = new IntPtr(buffer.ToInt64() + Marshal.SizeOf(typeof(DeviceInfo))* i);
                deviceList[i] = (DeviceInfo)Marshal.PtrToStructure(pointer, typeof(DeviceInfo));

                //如果为键盘索引
                if (deviceList[i].deviceType == 0x10bf)
                {
                    
                    // Devices are sorted by type into three index lists. Types other than 0x10bf
                    // and the three PermissionDevice types checked below go into no list.
                    keyboardIndexList.Add(i);
                }
                else if(deviceList[i].deviceType == PermissionDevice.标准双屏 || deviceList[i].deviceType == PermissionDevice.轻量右屏||deviceList[i].deviceType == PermissionDevice.轻量左屏)
                {
                    if (deviceList[i].onlineStatus) //判断是否在线
                    {
                        onlineMouseIndexList.Add(i);
                    }
                    else
                    {
                        offlineMouseIndexList.Add(i);
                    }
                }
            }


            // tempList is filled in the order onlineStatus-true mice, onlineStatus-false mice,
            // then 0x10bf devices, each group keeping its original relative order. For example,
            // [0x10bf, offline mouse, online mouse] becomes [online mouse, offline mouse, 0x10bf].
            var tempList = new DeviceInfo[count];

            //在线已配对
            for (var i = 0; i < onlineMouseIndexList.Count; i++)
                tempList[i] = deviceList[onlineMouseIndexList[i]];

            //在线未配对
            for (var i = 0; i < offlineMouseIndexList.Count; i++)
                tempList[onlineMouseIndexList.Count + i] = deviceList[offlineMouseIndexList[i]];

            //键盘
            for (var i = 0; i < keyboardIndexList.Count; i++)
                tempList[onlineMouseIndexList.Count + offlineMouseIndexList.Count + i] =
                    deviceList[keyboardIndexList[i]];

            // deviceList now holds the reordered array that Create and the click handler read.
            deviceList = tempList;
            DeviceStatus = Visibility.Hidden;
            Marshal.FreeHGlobal(buffer);
            return true;
        }


        private void DeviceListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // This runs on every Loaded event, so each load rebuilds MenuDtos and deviceList from
            // the service.
            InitDeviceList();
        }


        /// <summary>
        /// Image URL of the entry Create is building; set by the type and color branches and copied
        /// into the MenuDto.
        /// </summary>
        private string url;

        /// <summary>
        /// This field is static, so every instance of the view shares and changes the same MidData.
        /// </summary>
        public static MidData _midData = new MidData();
        /// <summary>
        /// Enabled state of the entry Create is building; it also decides the entry's opacity.
        /// </summary>
        private bool _isBtnEnable;

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Sets Index 4 and IsFromDeviceList on the shared MidData, then raises PageNavigate
            // with a null sender like the other navigations.
            _midData.Index = 4;
            _midData.IsFromDeviceList = true;
            PageNavigate(null, _midData);
        }


    }
}
