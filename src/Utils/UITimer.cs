using System;
using System.Threading;

namespace MouseCrossingUI.Utils
{
    /// <summary>
    /// Debounces UI actions: each UIInvoke restarts the timer, so the handler runs once, on a pool
    /// thread, the given time after the last call.
    /// </summary>
    public class UITimer
    {
        private readonly int milliseconds;
        private readonly Timer timer;

        public UITimer(int milliseconds, EventHandler handler)
        {
            this.milliseconds = milliseconds;
            timer = new Timer(s => handler(this, EventArgs.Empty), null, Timeout.Infinite, Timeout.Infinite);
        }

        public void UIInvoke(int msgType, uint deviceId)
        {
            timer.Change(milliseconds, Timeout.Infinite);
        }
    }
}
