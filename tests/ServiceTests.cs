/*
 * Exercises the device list, firmware version, DPI gear and service gate through GetData, LoadDll,
 * CrossingServiceHelper and the DPI view model against RpcClient.dll. The Stub exports of
 * RpcClient.dll reset its state, set the service status, add devices and count service calls. That
 * state is shared by all tests, so parallel runs are disabled and each test starts from the
 * constructor's reset.
 */
using System.Runtime.InteropServices;
using MouseCrossingUI.Models;
using MouseCrossingUI.Service;
using MouseCrossingUI.Utils;
using MouseCrossingUI.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MouseCrossingUI.Tests
{
    /// <summary>
    /// The program's service-facing code against the RpcClient stand-in in stubs/.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Status that the gate treats as not ready; the gate test uses 2 as a ready status.
        /// </summary>
        private const uint NOT_READY = 0;
        private const uint MOUSE_ID = 0x11;
        private const uint KEYBOARD_ID = 0x22;

        [DllImport("RpcClient.dll")]
        private static extern void StubReset();

        [DllImport("RpcClient.dll")]
        private static extern void StubSetServiceStatus(uint status);

        [DllImport("RpcClient.dll", CharSet = CharSet.Unicode)]
        private static extern void StubAddDevice(uint deviceId, int deviceType, int deviceColor, string name,
            bool online, bool crossEnable, bool synergyEnable, int fwVersion, bool needUpgrade);

        [DllImport("RpcClient.dll")]
        private static extern uint StubCallCount();

        /// <summary>
        /// xUnit builds a fresh instance for every test, so each test sees exactly these two
        /// devices, mouse first.
        /// </summary>
        public ServiceTests()
        {
            StubReset();
            StubAddDevice(MOUSE_ID, PermissionDevice.轻量左屏, 0x21, "Mouse A", true, true, false, 0xA1F, false);
            StubAddDevice(KEYBOARD_ID, 0x10BF, 0x41, "Keyboard B", true, false, true, 0x203, true);
        }

        private static DpiAdjustViewModel ViewModelFor(uint deviceId)
        {
            // Only deviceId is filled in, which is all the view model needs to write or read a
            // gear.
            return new DpiAdjustViewModel { midData = new MidData { DeviceInfo = new DeviceInfo { deviceId = deviceId } } };
        }

        [Fact]
        public void DeviceListComesBackWithEveryFieldAndNullWhenEmpty()
        {
            DeviceInfo[] list = GetData.GetDeviceList();

            // Every field of both entries must survive marshaling unchanged, the names included.
            Assert.Equal(2, list.Length);
            Assert.Equal((MOUSE_ID, PermissionDevice.轻量左屏, 0x21, "Mouse A", true, true, false),
                (list[0].deviceId, list[0].deviceType, list[0].deviceColor, list[0].deviceName,
                    list[0].onlineStatus, list[0].crossEnable, list[0].synergyEnable));
            Assert.Equal((KEYBOARD_ID, 0x10BF, 0x41, "Keyboard B", true, false, true),
                (list[1].deviceId, list[1].deviceType, list[1].deviceColor, list[1].deviceName,
                    list[1].onlineStatus, list[1].crossEnable, list[1].synergyEnable));

            StubReset();
            // With no devices the list comes back null, not as an empty array.
            Assert.Null(GetData.GetDeviceList());
        }

        [Fact]
        public void FirmwareVersionIsFourHexDigitsAndZeroWhenServiceNotReady()
        {
            // The device's firmware value comes back as four lower-case hex digits.
            Assert.Equal("0a1f", GetData.GetFWVersion(MOUSE_ID));

            StubSetServiceStatus(NOT_READY);
            uint calls = StubCallCount();
            Assert.Equal("0000", GetData.GetFWVersion(MOUSE_ID));
            // An unchanged call count shows that "0000" was answered without reaching the service.
            Assert.Equal(calls, StubCallCount());
        }

        [Theory]
        [InlineData(Dpi.First, 0, "800")]
        [InlineData(Dpi.Second, 1, "1200")]
        [InlineData(Dpi.Third, 2, "2000")]
        [InlineData(Dpi.Fourth, 3, "3000")]
        public void DpiGearIsStoredAndReadBackWithItsTooltip(Dpi dpi, int gear, string toolTip)
        {
            // The gears are stored as 0 to 3 for First to Fourth. A second view model reads the
            // gear back, so the value comes from the service, not from instance state.
            ViewModelFor(MOUSE_ID).SetCurrentValue(dpi);
            Assert.Equal(gear, LoadDll.RpcGetDPIValue(MOUSE_ID));

            DpiAdjustViewModel reader = ViewModelFor(MOUSE_ID);
            Assert.Equal(dpi, reader.GetCurrentDpiValue());
            Assert.Equal(toolTip, reader.DpiToolTip);
        }

        [Fact]
        public void UnknownDpiGearGivesFirst()
        {
            ViewModelFor(MOUSE_ID).SetCurrentValue(Dpi.Third);
            // Gear 7 lies outside 0 to 3 and falls back to First even though Third is stored.
            Assert.Equal(Dpi.First, ViewModelFor(MOUSE_ID).GetCurrentDpiValue(7));
        }

        [Fact]
        public void ServiceGateKeepsCallsFromAServiceThatIsNotReady()
        {
            StubSetServiceStatus(NOT_READY);
            uint calls = StubCallCount();
            // The gate returns false and the call count stays put, so RpcEnableSynergy never ran.
            Assert.False(CrossingServiceHelper.WhenServiceReadyRun(LoadDll.RpcEnableSynergy, MOUSE_ID, true));
            Assert.Equal(calls, StubCallCount());

            StubSetServiceStatus(2);
            Assert.True(CrossingServiceHelper.WhenServiceReadyRun(LoadDll.RpcEnableSynergy, MOUSE_ID, true));
            // Synergy was off for the mouse at setup, so true here proves the call reached the
            // service.
            Assert.True(GetData.GetDeviceList()[0].synergyEnable);
        }
    }
}
