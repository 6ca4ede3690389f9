/*
 * Layout state for a canvas holding a single host thumb. Receiving a context sizes the thumb from
 * the canvas and centres the host at direction one. Finishing a drag re-centres the host without
 * resizing it. Deleting the host hands the context a new NoneHostState. SetContext must run before
 * the other calls, since they read the stored context.
 */
using MouseCrossingUI.CrossingHotZone;
using MouseCrossingUI.Models;
using MouseCrossingUI.ViewModels;

namespace MouseCrossingUI.CrossingDrag
{
    public class OneHostState : ILayoutState
{
    private LayoutCanvasViewModel context;
    /// <summary>
    /// Thumb size computed by AdjustLayout(true) and passed to the context's Resize.
    /// </summary>
    private double thumbWidth;
    private double thumbHeight;

    public int GetLayoutType()
    {
        return CommonType.HOST_LAYOUT_TYPE_ONE;
    }

    public void SetContext(LayoutCanvasViewModel context)
    {
        this.context = context;
        this.AdjustLayout(true);
    }

    /// <summary>
    /// The direction is ignored, because removing the only host always leaves an empty canvas.
    /// </summary>
    public void DelHostItem(int direction)
    {
        context.ChangeState(new NoneHostState());
    }

    public void DraggingHostThumb(HostItem draggedHost)
    {
        // Do nothing in state 1
    }

    public void DragFinish()
    {
        /* adjust layout */
        AdjustLayout(false);
    }

    public int GetHostNum()
    {
        return CommonType.ONE_THUMB_NUM;
    }

    public void ShowLocalThumbHotZone()
    {
    }

    /// <summary>
    /// With resize true, each thumb side is 40% of the canvas; a 500x300 canvas gives a 200x120
    /// thumb. Either way, the host at direction one is placed at the canvas centre if the context
    /// finds one.
    /// </summary>
    private void AdjustLayout(bool resize)
    {
        if (resize)
        {
            // Adjust the thumb size,when the first thumb added
            this.thumbWidth = this.context.CanvasWidth * CommonType.ONE_THUMB_WEIGHT;
            this.thumbHeight = this.context.CanvasHeight * CommonType.ONE_THUMB_WEIGHT;

            this.context.Resize(thumbWidth, thumbHeight);
        }

        var tempItem = this.context.GetHostItemByDirection(CommonType.HOST_DIRECTION_ONE);
        if (tempItem != null)
        {
            this.context.SetPosition(tempItem, this.context.CanvasCenter);
        }

    }

}
}
