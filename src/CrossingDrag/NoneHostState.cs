/*
 * Layout state for an empty canvas. It reports layout type HOST_LAYOUT_TYPE_NONE and a host count
 * of 0, stores and logs the context it is given, and leaves every delete, drag and hot-zone call
 * as a no-op.
 */
using MouseCrossingUI.CrossingHotZone;
using MouseCrossingUI.Models;
using MouseCrossingUI.Utils.LogMgr;
using MouseCrossingUI.ViewModels;

namespace MouseCrossingUI.CrossingDrag
{
    public class NoneHostState : ILayoutState
    {
        private LayoutCanvasViewModel context;
        public int GetLayoutType()
        {
            return CommonType.HOST_LAYOUT_TYPE_NONE;
        }

        public void SetContext(LayoutCanvasViewModel context)
        {
            LoggerManager.WriteInfo("NoneHostState SetContext");
            this.context = context;
        }

        public void DelHostItem(int direction)
        {
            
        }

        public void DraggingHostThumb(HostItem draggedHost)
        {
        }

        public void DragFinish()
        {
            
        }

        /// <summary>
        /// Zero here is distinct from the layout type, which is -1 for this state.
        /// </summary>
        public int GetHostNum()
        {
            return 0;
        }
        
        public void ShowLocalThumbHotZone()
        {
            
        }
    }
}
