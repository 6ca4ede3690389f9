/*
 * Shows borderless, topmost, blurred strips along edges of the primary screen and hides them all
 * together about a second later. One window per edge is created on first use, cached in
 * zoneWindows and only ever hidden, so later shows reuse it. Each show request restarts a single
 * DispatcherTimer, so the strips disappear HOT_ZONE_SHOW_MILLIS after the last request.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace MouseCrossingUI.CrossingHotZone
{
    /// <summary>
    /// Shows the hot zones of the local host while a thumb is dragged: a blurred strip
    /// ZONE_WIN_SIZE wide along an edge of the screen, hidden again shortly after. Call on the UI
    /// thread.
    /// </summary>
    public class CrossHotZoneManager
    {
        public enum HotZonePosition
        {
            LEFT,
            RIGHT,
            UP,
            DOWN
        }

        public static readonly CrossHotZoneManager Instance = new CrossHotZoneManager();

        // 热区显示时长
        private const int HOT_ZONE_SHOW_MILLIS = 1000;

        private readonly Dictionary<HotZonePosition, Window> zoneWindows = new Dictionary<HotZonePosition, Window>();
        private readonly DispatcherTimer hideTimer;

        private CrossHotZoneManager()
        {
            hideTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(HOT_ZONE_SHOW_MILLIS) };
            // The timer stops itself so it fires once per restart. It hides every cached strip,
            // not just the last one shown.
            hideTimer.Tick += (s, e) =>
            {
                hideTimer.Stop();
                foreach (Window zone in zoneWindows.Values)
                {
                    zone.Hide();
                }
            };
        }

        public void ShowOneHotZone(HotZonePosition position)
        {
            ShowZone(position);
            // Stop followed by Start restarts the countdown, so repeated calls during a drag keep
            // the zones visible.
            hideTimer.Stop();
            hideTimer.Start();
        }

        public void ShowTwoHotZone(HotZonePosition first, HotZonePosition second)
        {
            // The first strip goes through ShowZone alone, so the timer restarts only once, from
            // the second call.
            ShowZone(first);
            ShowOneHotZone(second);
        }

        private void ShowZone(HotZonePosition position)
        {
            if (!zoneWindows.TryGetValue(position, out Window zone))
            {
                zone = CreateZone(position);
                zoneWindows[position] = zone;
            }
            zone.Show();
        }

        private static Window CreateZone(HotZonePosition position)
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            // LEFT and RIGHT are full-height columns, UP and DOWN full-width rows, and only RIGHT
            // and DOWN move away from 0. With a ZONE_WIN_SIZE of 10 on a 1920 by 1080 screen,
            // RIGHT is 10 by 1080 at Left 1910, and DOWN is 1920 by 10 at Top 1070.
            bool isVertical = position == HotZonePosition.LEFT || position == HotZonePosition.RIGHT;

            var zone = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true,
                ShowInTaskbar = false,
                ShowActivated = false,
                Background = Brushes.Transparent,
                Width = isVertical ? CommonType.ZONE_WIN_SIZE : screenWidth,
                Height = isVertical ? screenHeight : CommonType.ZONE_WIN_SIZE,
                Left = position == HotZonePosition.RIGHT ? screenWidth - CommonType.ZONE_WIN_SIZE : 0,
                Top = position == HotZonePosition.DOWN ? screenHeight - CommonType.ZONE_WIN_SIZE : 0
            };
            new CrossingHotZoneBlurCompositor(zone).IsEnabled = true;
            return zone;
        }
    }
}
