using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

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
        public byte[] toArray()
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, this);
                return ms.ToArray();
            }
        }
        public static LeonisCopyPaste fromArray(byte[] arr)
        {
            // convert the byte array back to a stream
            MemoryStream ms = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            ms.Write(arr, 0, arr.Length);
            ms.Seek(0, SeekOrigin.Begin);
            // construct the new object
            return (LeonisCopyPaste)bf.Deserialize(ms);
        }
    }
}
