/*
 * Packs and unpacks configuration data as 16-bit words. ToByteArray and FromByteArray turn a word
 * array into bytes and back, two bytes per word in the machine's byte order. PropertyList collects
 * typed values: Add serializes each one through Common.SerializeParameter into a type code and one
 * or more data words. ToArray lays the entries out as a count followed by type-and-data pairs.
 * FromArray walks such a list from an index passed by ref, so the caller can keep reading the
 * words that follow the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Utils;


namespace DownloadTool
{
    public static partial class BinaryUIConfig
    {
        /// <summary>
        /// Collapses each doubled percent sign into one, so "10%%" becomes "10%"; the loader
        /// applies it to the text stored before and after a displayed value.
        /// </summary>
        private static string RemoveDblProc(string s)
        {
            return s.Replace("%%", "%");
        }

        /// <summary>
        /// Doubles every percent sign, the reverse of RemoveDblProc: "10%" becomes "10%%", and an
        /// existing "%%" becomes "%%%%".
        /// </summary>
        private static string AddDblProc(string s)
        {
            return s.Replace("%","%%");
        }

        /// <summary>
        /// Null or empty input gives an empty array. Each word adds two bytes through BitConverter
        /// in machine byte order, so on a little-endian machine 0x1234 yields 0x34 then 0x12, and
        /// three words give six bytes.
        /// </summary>
        public static byte[] ToByteArray(ushort[] conf)
        {
            if ((conf == null) || (conf.Length == 0))
                return new byte[0];

            List<byte> res = new List<byte>();
            for (int i = 0; i < conf.Length; i++)
            {
                res.AddRange(BitConverter.GetBytes(conf[i]));
            }
            return res.ToArray();
        }

        /// <summary>
        /// Reads one word for every two bytes, the reverse of ToByteArray. The input must have even
        /// length; with an odd length the last read finds only one byte and BitConverter throws.
        /// </summary>
        public static ushort[] FromByteArray(byte[] b)
        {
            if ((b == null) || (b.Length == 0))
                return new ushort[0];

            List<ushort> lb = new List<ushort>();
            for (int i = 0; i < b.Length; i += 2)
            {
                lb.Add(BitConverter.ToUInt16(b, i));
            }
            return lb.ToArray();
        }

        // Конфигурация устройства на базовом языке
        private static PropertyList plist = new PropertyList();
    }

    public class PropertyList
    {
        /// <summary>
        /// Each entry pairs a type code with either a single UInt16 or a UInt16 array, and ToArray
        /// handles only those two shapes.
        /// </summary>
        private List<KeyValuePair<UInt16, object>> plist = new List<KeyValuePair<UInt16, object>>();

        public PropertyList()
        {
        }

        public void Add(object data)
        {
            // SerializeParameter supplies the data and a type name. Enum.TryParse maps the name to
            // eParameterType; when the name matches no member, the out value stays at the enum's
            // zero value and that code is stored.
            var ret = Common.SerializeParameter(data, out string typeName);
            Utils.eParameterType dataType;
            Enum.TryParse(typeName, out dataType);
            plist.Add(new KeyValuePair<ushort, object>((ushort)dataType, ret));
        }

        public void Clear()
        {
            plist.Clear();
        }

        /// <summary>
        /// Layout is one count word, then for each entry its type code and its data words. For two
        /// entries, a single word 7 with type A and a three-word array with type B, the result is
        /// {2, A, 7, B, w0, w1, w2}.
        /// </summary>
        public ushort[] ToArray()
        {
            List<UInt16> retval = new List<UInt16>();
            // The count is cast to UInt16, so more than 65535 entries make it wrap.
            retval.Add((UInt16)plist.Count()); // Len
            foreach (var parameter in plist)
            {
                retval.Add(parameter.Key); // TypeName
                if (parameter.Value is UInt16)
                    retval.Add((UInt16)(parameter.Value)); // data
                else
                    retval.AddRange((UInt16[])parameter.Value); // data
            }
            return retval.ToArray();
        }

        /// <summary>
        /// Reads a count at idx, then that many type-tagged values, and leaves idx on the first
        /// word after the list; a count of 0 gives an empty list and moves idx by one. Boolean,
        /// Byte, SByte, Char, Int16 and UInt16 take one word each. Int32, UInt32, Single, IntPtr
        /// and UIntPtr take two words. Int64, UInt64, Double and Decimal take four.
        /// </summary>
        public static List<KeyValuePair<eParameterType, object>> FromArray(UInt16[] data, ref int idx)
        {
            List<KeyValuePair<eParameterType, object>> retval = new List<KeyValuePair<eParameterType, object>>();

            UInt16 len = data[idx++];
            while (len > 0)
            {
                eParameterType t = (eParameterType)data[idx++];
                // Scratch buffer for the multi-word cases. Buffer.BlockCopy counts in bytes, which
                // is why the source offset is idx * 2.
                byte[] bData = new byte[8];
                switch (t)
                {
                    case eParameterType.System_Boolean:
                        // Any nonzero word reads as true.
                        retval.Add(new KeyValuePair<eParameterType, object>(t, (data[idx++] != 0) ? true : false));
                        break;
                    case eParameterType.System_Byte:
                        retval.Add(new KeyValuePair<eParameterType, object>(t, (Byte)(data[idx])));
                        idx++;
                        break;
                    case eParameterType.System_SByte:
                        retval.Add(new KeyValuePair<eParameterType, object>(t, (sbyte)(data[idx])));
                        idx++;
                        break;
                    case eParameterType.System_Char:
                        retval.Add(new KeyValuePair<eParameterType, object>(t, (char)(data[idx])));
                        idx++;
                        break;
                    case eParameterType.System_Int16:
                        // One-word signed values reinterpret the raw word, so 0xFFFF gives -1 as
                        // Int16.
                        retval.Add(new KeyValuePair<eParameterType, object>(t, (short)(data[idx])));
                        idx++;
                        break;
                    case eParameterType.System_Int32:
                        // With idx at 10, bytes 20 to 23 of data form the Int32 and idx moves on
                        // to 12.
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 4);
                        Int32 Int32_val = BitConverter.ToInt32(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, Int32_val));
                        idx += 2;
                        break;
                    case eParameterType.System_Int64:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 8);
                        Int64 Int64_val = BitConverter.ToInt64(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, Int64_val));
                        idx += 4;
                        break;
                    case eParameterType.System_UInt16:
                        retval.Add(new KeyValuePair<eParameterType, object>(t, data[idx]));
                        idx++;
                        break;
                    case eParameterType.System_UInt32:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 4);
                        UInt32 UInt32_val = BitConverter.ToUInt32(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, UInt32_val));
                        idx += 2;
                        break;
                    case eParameterType.System_UInt64:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 8);
                        UInt64 UInt64_val = BitConverter.ToUInt64(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, UInt64_val));
                        idx += 4;
                        break;
                    case eParameterType.System_Single:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 4);
                        float dataF = BitConverter.ToSingle(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, dataF));
                        idx += 2;
                        break;
                    case eParameterType.System_Double:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 8);
                        double Double_val = BitConverter.ToDouble(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, Double_val));
                        idx += 4;
                        break;
                    // A Decimal entry is read as the raw UInt64 of its four words and is returned
                    // as a UInt64, not as a decimal.
                    case eParameterType.System_Decimal:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 8);
                        UInt64 Decimal_val = BitConverter.ToUInt64(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, Decimal_val));
                        idx += 4;
                        break;
                    case eParameterType.System_Object:
                        // Object data is a length word followed by that many words, returned as a
                        // byte array twice as long: a length of 3 copies 6 bytes and moves idx 3
                        // words past the length word.
                        UInt16 length = data[idx++];
                        byte[] b = new byte[length * 2];
                        Buffer.BlockCopy(data, idx * 2, b, 0, length * 2);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, b));
                        idx += length;
                        break;
                    case eParameterType.System_String:
                        // Common.makeTxtFromModbusRegs decodes the text that starts at idx. The
                        // cursor then moves strVal.Length / 2 + 1 words, so a text of 4 or 5
                        // characters takes 3 words.
                        string strVal = Common.makeTxtFromModbusRegs(data, idx);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, strVal));
                        idx += strVal.Length / 2 + 1;
                        break;
                    case eParameterType.System_IntPtr:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 4);
                        Int32 IntPtr_val = BitConverter.ToInt32(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, IntPtr_val));
                        idx += 2;
                        break;
                    case eParameterType.System_UIntPtr:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 4);
                        UInt32 UIntPtr_val = BitConverter.ToUInt32(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, UIntPtr_val));
                        idx += 2;
                        break;
                    default:
                        // An unrecognised type code stops decoding, and the message shows the code
                        // as four hex digits.
                        throw new Exception(string.Format("Unknown parameter type={0:X4}", (UInt16)t));
                }
                len--; // Декремент количества оставшихся переменных
            }
            return retval;
        }
    }
}
