/*
 * Connects the DPI adjuster to the device service. It translates between the Dpi enum and the gear
 * index 0 to 3 that the RPC calls use. SetCurrentValue pushes a chosen Dpi to the device.
 * GetCurrentDpiValue reads the gear from the device, or takes one from the caller, and maps it
 * back to a Dpi. Both paths refresh DpiToolTip, which raises PropertyChanged so a bound tooltip
 * shows the enum's integer value.
 */
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MouseCrossingUI.ViewModels;
using System.Windows;

namespace MouseCrossingUI.ViewModels
{
    public class DpiAdjustViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Read on every service call for DeviceInfo.deviceId, so it must be assigned before
        /// SetCurrentValue or GetCurrentDpiValue runs.
        /// </summary>
        public MidData midData;
        private string dpiToolTip;
        public string DpiToolTip
        {
            get => dpiToolTip;
            set
            {
                dpiToolTip = value;
                OnPropertyChanged("DpiToolTip");
            }
        }


        public void SetCurrentValue(Dpi dpi)
        {
            // The gear mapping is First to 0, Second to 1 and Third to 2. Every other value,
            // Fourth or an undefined cast, falls to 3, so the RPC never receives -1.
            int gear = -1;
            int dpiValue = (int)dpi;
            DpiToolTip = dpiValue.ToString();
            if (dpi == Dpi.First)
            {
                gear = 0;
            }
            else if (dpi == Dpi.Second)
            {
                gear = 1;
            }
            else if (dpi == Dpi.Third)
            {
                gear = 2;
            }
            else
            {
                gear = 3;
            }
            // The START and END lines bracket the service call, so a START with no END in the log
            // marks a call that did not return.
            LoggerManager.WriteInfo(string.Format("FUNCTION RpcSetDPIValue START:{0},{1}", midData.DeviceInfo.deviceId, gear));
            CrossingServiceHelper.WhenServiceReadyRunNoRet(LoadDll.RpcSetDPIValue, midData.DeviceInfo.deviceId, gear);
            LoggerManager.WriteInfo(string.Format("FUNCTION RpcSetDPIValue END:{0},{1}", midData.DeviceInfo.deviceId, gear));
        }

        /// <summary>
        /// Sets the tooltip to the First value locally without asking the device, for use before
        /// any gear has been read.
        /// </summary>
        public void InitDpiToolTip()
        {
            DpiToolTip = ((int)Dpi.First).ToString();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The default -1 means "ask the device". A caller that already knows the gear, for example
        /// from a callback, passes it in and skips the RPC.
        /// </summary>
        public Dpi GetCurrentDpiValue(int gear = -1)
        {
            if (gear == -1)
            {
                LoggerManager.WriteInfo(string.Format("FUNCTION RpcGetDPIValue START:{0}", midData.DeviceInfo.deviceId));
                gear = CrossingServiceHelper.WhenServiceReadyRunInt(LoadDll.RpcGetDPIValue, midData.DeviceInfo.deviceId);
                LoggerManager.WriteInfo($"CURRENT DEVICE ID IS :{midData.DeviceInfo.deviceId}" + "FUNCTION RpcGetDPIValue IS RUN");
            }
            switch (gear)
            {
                case 0:
                    DpiToolTip = ((int)Dpi.First).ToString();
                    return Dpi.First;
                case 1:
                    DpiToolTip = ((int)Dpi.Second).ToString();
                    return Dpi.Second;
                case 2:
                    DpiToolTip = ((int)Dpi.Third).ToString();
                    return Dpi.Third;
                case 3:
                    DpiToolTip = ((int)Dpi.Fourth).ToString();
                    return Dpi.Fourth;
                // An unrecognised gear is logged and reported as First, but DpiToolTip is left at
                // its previous text.
                default:
                    LoggerManager.WriteError("ERROR DPIValue");
                    return Dpi.First;
            }
        }
    }
}
