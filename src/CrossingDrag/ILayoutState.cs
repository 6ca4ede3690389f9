/*
 * Defines the contract that each host-count layout state fulfils for LayoutCanvasViewModel,
 * covering deletion, dragging, drag completion and host count.
 */
using MouseCrossingUI.Models;
using MouseCrossingUI.ViewModels;

namespace MouseCrossingUI.CrossingDrag
{
    public interface ILayoutState
    {
        int GetLayoutType();

        void SetContext(LayoutCanvasViewModel context);
        void DelHostItem(int direction);
        void DraggingHostThumb(HostItem draggedItem);
        void DragFinish();
        int GetHostNum();
        void ShowLocalThumbHotZone();
    }
}
