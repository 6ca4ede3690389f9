/*
 * Turns a WPF window's background blur on or off through the undocumented user32
 * SetWindowCompositionAttribute call. Setting IsEnabled makes sure the window has a native handle
 * and calls Composite. Composite picks plain or acrylic blur from the OS build, packs a fixed
 * translucent colour, copies an accent policy into unmanaged memory and passes it to the window.
 * The DwmSetWindowAttribute import is only declared here and has no caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace MouseCrossingUI.CrossingHotZone
{
    public class CrossingHotZoneBlurCompositor
    {
        private readonly Window win;
        private bool isEnabled;
        /// <summary>
        /// Last packed gradient colour, in the A-B-G-R bit order used by the accent policy.
        /// </summary>
        private int blurColor;

        #region PInvoke

        /// <summary>
        /// Sequential layout keeps the field order the same as the native accent policy that user32
        /// reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AccentPolicy
        {
            public AccentState AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WindowCompositionAttributeData
        {
            public WindowCompositionAttribute Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        private enum AccentState
        {
            ACCENT_DISABLED,
            ACCENT_ENABLE_GRADIENT,
            ACCENT_ENABLE_TRANSPARENTGRADIENT,
            ACCENT_ENABLE_BLURBEHIND,
            ACCENT_ENABLE_ACRYLICBLURBEHIND,
            ACCENT_INVALID_STATE,
        }

        /// <summary>
        /// 19 is the attribute id that selects the accent policy.
        /// </summary>
        private enum WindowCompositionAttribute
        {
            WCA_ACCENT_POLICY = 19,
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(
            IntPtr hwnd, ref WindowCompositionAttributeData data);

        [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern long DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute,
            ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);
        #endregion

        public CrossingHotZoneBlurCompositor(Window window)
        {
            win = window ?? throw new ArgumentNullException("window");
        }

        [DefaultValue(false)]
        public bool IsEnabled
        {
            get => isEnabled;
            // Every assignment re-applies the composition, even when the value is unchanged.
            set
            {
                isEnabled = value;
                OnIsEnabledChanged(value);
            }
        }

        private void OnIsEnabledChanged(bool isEnabled)
        {
            // EnsureHandle creates the native window handle if the window has not been shown yet,
            // so blur can be set before display.
            var handle = new WindowInteropHelper(win).EnsureHandle();
            Composite(handle, isEnabled);
        }

        public void Composite(IntPtr handle, bool isEnabled)
        {
            var version = Environment.OSVersion.Version;
            var minBlurableVersion = new Version(10, 0, 17763);
            var accent = new AccentPolicy();

            // When blur is disabled, AccentState keeps its default of ACCENT_DISABLED, the first
            // enum member.
            if (isEnabled)
            {
                accent.AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND;
                // The comparison is strict, so build 10.0.17763 itself falls back to plain
                // blur-behind, and only later builds get acrylic.
                if (version > minBlurableVersion)
                {
                    accent.AccentState = AccentState.ACCENT_ENABLE_ACRYLICBLURBEHIND;
                }
            }

            var blurColor = Color.FromArgb(0xBF, 0xFA, 0xFA, 0xFA);

            // A, B, G and R are packed from the high byte down. A of 0xBF and 0xFA for each
            // channel give 0xBFFAFAFA, which is negative as an int.
            this.blurColor = blurColor.R + (blurColor.G << 8) + (blurColor.B << 16) + (blurColor.A << 24);
            accent.GradientColor = this.blurColor;
            var accentStructSize = Marshal.SizeOf(accent);
            // The policy is copied into unmanaged memory because the native call takes a pointer
            // and a size instead of a managed struct.
            var accentPtr = Marshal.AllocHGlobal(accentStructSize);

            Marshal.StructureToPtr(accent, accentPtr, false);

            var data = new WindowCompositionAttributeData();
            data.Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY;
            data.SizeOfData = accentStructSize;
            data.Data = accentPtr;

            SetWindowCompositionAttribute(handle, ref data);
            // The buffer is freed only after the native call returns, because the call reads the
            // policy through this pointer.
            Marshal.FreeHGlobal(accentPtr);
        }
    }
}
