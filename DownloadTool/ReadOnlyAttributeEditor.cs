/*
 * Marker attribute with no data, applied to device descriptor fields.
 */
using System;

namespace DownloadTool
{
    // для задания аттрибутов полям дескриптеров устройств
    [Serializable]
    public class ReadOnlyAttributeEditor : Attribute
    {
       public ReadOnlyAttributeEditor() : base()
        { }
    }
}
