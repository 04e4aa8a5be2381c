/*
 * Packs image files into one binary block for a device and reads it back into an IconList. Layout:
 * a 7-byte header (size, version, count), an 8-byte address/length entry per image, a 2-byte
 * checksum, 0xFF padding to 0x1000, each image padded to a 4096-byte boundary, a trailing
 * checksum, then an optional table of original file names. Both methods hard-code the same
 * offsets, so a layout change must be made in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace DownloadTool
{
    public static class Img2Bin
    {
        /// <summary>
        /// Returns true with ImgBinPath set to the written path (a default path under SaveBinDir
        /// when "" is passed), or false with ImgBinPath replaced by the exception message. The
        /// arrays are indexed in step with ImgFileNames, and every image needs at least 9 bytes
        /// because byte 8 carries the transparency flag read back by Bin2IconList.
        /// </summary>
        public static bool Img2BinConvert(string[] ImgFileNames, string[] OriginalImgFileNames, bool[] imgChromaKeyTransparencyFlags, ushort version, ref string ImgBinPath)
        {
            try
            {
                List<byte> converted = new List<byte>();
                byte images_count = (byte)ImgFileNames.Length            ;
                // The placeholder is overwritten at the end with the total size, which the reader
                // uses as the start of the name section.
                converted.AddRange(BitConverter.GetBytes(0));  // reserved for uint size of img2bin.bin
                converted.AddRange(BitConverter.GetBytes(version));

                // total images
                converted.Add(images_count);
                int i = 0;
                int sz = 0;
                int addr = 0x1000;      // begin images data address

                // reserve offsets in background image lookup table (for filenames)
                while (i < images_count)
                {
                    FileInfo f = new FileInfo(ImgFileNames[i]);
                    int len = (int)f.Length;
                    converted.AddRange(BitConverter.GetBytes(addr));
                    converted.AddRange(BitConverter.GetBytes(len));
                    addr += len;
                    // Uses the same 4096 rounding as the data loop below, so each entry matches
                    // its image; e.g. a 5000-byte image at 0x1000 ends at 9096, so the next starts
                    // at 12288 (0x3000).
                    if (addr % 4096 != 0) addr += 4096 - (addr % 4096);
                    i++;
                }

                // fill background image lookup table checksum
                byte[] tableCrc = new byte[2];
                modbus.GetCRC(converted.ToArray(), converted.Count + 2, ref tableCrc);
                converted.AddRange(tableCrc);

                // The table is at most 7 + 8*255 + 2 = 2049 bytes, so the fill count stays
                // positive; with no images nothing is padded and no trailing checksum follows.
                if (images_count > 0)
                {
                    // pad to 4096 with 0xFF
                    int fill_count = 0x1000 - converted.Count;
                    byte[] fill = new byte[fill_count];
                    sz = 0;
                    for (sz = 0; sz < fill_count; sz++) fill[sz] = 0xFF;
                    converted.AddRange(fill);
                }

                // fill background image data
                i = 0;
                while (i < images_count)
                {
                    byte[] image_bytes = File.ReadAllBytes(ImgFileNames[i]);
                    if (imgChromaKeyTransparencyFlags[i])
                        image_bytes[8] = 0x01;
                    else
                        image_bytes[8] = 0x00;
                    converted.AddRange(image_bytes);
                    i++;
                    // Padding after every image, the last included, keeps each one on the boundary
                    // its table entry promised.
                    if (converted.Count % 4096 != 0)
                    {
                        // add trailing FFs
                        int paddingCount = 4096 - converted.Count % 4096;
                        byte[] ffs = new byte[paddingCount];
                        sz = 0;
                        for (sz = 0; sz < paddingCount; sz++) ffs[sz] = 0xFF;
                        converted.AddRange(ffs);
                    }
                }

                // set img2bin file length
                byte[] bsize = BitConverter.GetBytes(converted.Count + (images_count > 0 ? 2 : 0));
                converted[0] = bsize[0]; converted[1] = bsize[1]; converted[2] = bsize[2]; converted[3] = bsize[3];
                if (images_count > 0)
                {
                    // add images table checksum
                    byte[] crc = new byte[2];
                    modbus.GetCRC(converted.ToArray(), converted.Count + 2, ref crc);
                    converted.AddRange(crc);
                }

                //store original background images file names
                if (OriginalImgFileNames != null)
                {
                    // Name offsets are relative to the name section and start after its own 8-byte
                    // entries; names of 5 and 8 characters give entries (16,5) and (21,8).
                    addr = 8 * images_count;

                    i = 0;
                    // reserve addresses for names in namesind
                    while (i < images_count)
                    {
                        // A null name gets length 0 and adds no bytes, so later offsets stay
                        // right.
                        int len = OriginalImgFileNames[i] != null ? Encoding.UTF8.GetByteCount(OriginalImgFileNames[i]) : 0;
                        converted.AddRange(BitConverter.GetBytes(addr));
                        converted.AddRange(BitConverter.GetBytes(len));
                        addr += len;
                        i++;
                    }

                    i = 0;
                    // add file names into background images data
                    while (i < images_count)
                    {
                        if (OriginalImgFileNames[i] != null)
                        {
                            byte[] ofn = Encoding.UTF8.GetBytes(OriginalImgFileNames[i]);
                            converted.AddRange(ofn);
                        }
                        i++;
                    }

                }

                //сохраняем в файл img2bin.bin
                if (ImgBinPath == "")
                    ImgBinPath = Config.Instance.SaveBinDir + Path.DirectorySeparatorChar + "Img2Bin.bin";

                File.WriteAllBytes(ImgBinPath,converted.ToArray());

                return true;
            }
            catch (Exception exc)
            {
                ImgBinPath = exc.Message;
                return false;
            }
        }

        // загружает доступные изображения из файла img2bin.bin в iconList
        // параметр err содержит сообщение об ошибке при загрузке
        public static bool Bin2IconList(string binFile, IconList iconList, out string err, out ushort version)
        {
            // A missing file counts as success with an empty list. Any out-of-range offset throws
            // and returns false with the exception text; icons already added before the failure
            // are not removed here.
            try
            {
                iconList.Clear();
                err = "";
                version = 0;
                if (!File.Exists(binFile)) return true; 
                byte[] data = File.ReadAllBytes(binFile);
                int bimg_shift = BitConverter.ToInt32(data, 0);        // 4 байта размер таблицы с ссылками на картинки img2bin.bin
                if (bimg_shift <= 0)
                {
                    err = Properties.Resources.MsgNoIconsLoaded;
                    version = 0;
                    return false;
                }
                version = BitConverter.ToUInt16(data, 4);               // 2 версия таблицы ссылок на загружаемые изображения img2bin.bin
                byte images_count = data[6];                            // 1 число изображений
                String[] orig_filenames = new String[images_count];     // имена файлов, оригинальные

                // читаем имена файлов-источников изображений, если реальный размер файла больше чем должен быть
                FileInfo fi = new FileInfo(binFile);
                int tableOffset = bimg_shift;
                // Names are present only when the file is longer than the stored size; otherwise
                // every entry of orig_filenames stays null.
                if (bimg_shift < fi.Length)
                { 
                    for (byte i = 0; i < images_count; i++)
                    {
                        // The name table sits at bimg_shift and its addresses are relative to it,
                        // unlike the image table.
                        int addr = bimg_shift + BitConverter.ToInt32(data, tableOffset);
                        tableOffset += 4;
                        int len = BitConverter.ToInt32(data, tableOffset);
                        tableOffset += 4;
                        using (MemoryStream source = new MemoryStream(data, addr, len))
                        {
                            byte[] file_bytes = source.ToArray();
                            orig_filenames[i] = Encoding.UTF8.GetString(file_bytes);
                        }
                    }
                }

                // читаем иконки
                tableOffset = 7;
                // The image table starts right after the 7-byte header and holds absolute file
                // offsets.
                for (byte i = 0; i < images_count; i++)
                {
                    int addr = BitConverter.ToInt32(data, tableOffset);
                    tableOffset += 4;
                    int len = BitConverter.ToInt32(data, tableOffset);
                    tableOffset += 4;
                    using (MemoryStream source = new MemoryStream(data, addr, len))
                    {
                        byte[] file_bytes = new byte[len];
                        source.Read(file_bytes,0,len);
                        Boolean imgChromaKey = false;
                        // Any nonzero byte 8 means chroma-key transparency.
                        if (file_bytes[8] != 0x00) imgChromaKey = true;
                        iconList.AddItem(file_bytes, orig_filenames[i],imgChromaKey);
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                err = exc.Message;
                version = 0;
                return false;
            }
        }
    }
}
