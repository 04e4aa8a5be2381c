/*
 * Lists mouse interaction states: idle, panning or zooming, each also by dragging.
 */
namespace DownloadTool
{
    enum MouseHandlingMode
    {
        None,
        Panning,
        DragPanning,
        Zooming,
        DragZooming,
    }
}
