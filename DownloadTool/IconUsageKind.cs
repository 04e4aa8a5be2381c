/*
 * Lists the two picture-id slots an icon can be used for.
 */
namespace DownloadTool
{
    public enum IconUsageKind
    {
        WidgetPictureId,
        StandbyPictureId
    }
}
