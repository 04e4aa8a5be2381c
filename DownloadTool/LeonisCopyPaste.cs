/*
 * Packs a list of ViewElement widgets into UTF-8 text for the clipboard and rebuilds them from
 * those bytes. toArray has each widget write itself with WriteToStream. fromArray splits the text
 * with ProjectFile.ReadSections and rebuilds each section through ReadWidget against a new
 * DisplayPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

namespace DownloadTool
{
    /// <summary>
    /// Класс упаковки объектов для буфера обмена
    /// </summary>
    [Serializable]
    public class LeonisCopyPaste
    {
        public List<ViewElement> list;
        public LeonisCopyPaste(List<ViewElement> copylist)
        {
            list = new List<ViewElement>();
            if (copylist != null) list.AddRange(copylist);
        }
        // The widgets travel as the text their WriteToStream writes: a UserControl cannot be serialized.
        public byte[] toArray()
        {
            using (var ms = new MemoryStream())
            {
                // The writer is disposed before ToArray so its buffered text reaches the stream;
                // ToArray still works after the stream is closed.
                using (var sw = new StreamWriter(ms, Encoding.UTF8))
                    foreach (ViewElement el in list) el.WriteToStream(sw);
                return ms.ToArray();
            }
        }
        public static LeonisCopyPaste fromArray(byte[] arr)
        {
            var panel = new DisplayPanel();
            using (var sr = new StreamReader(new MemoryStream(arr), Encoding.UTF8))
                return new LeonisCopyPaste(ProjectFile.ReadSections(sr).Select(s => ProjectFile.ReadWidget(s, panel)).ToList());
        }
    }
}
