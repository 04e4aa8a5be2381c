/*
 * Register encodings shared by the binary UI config and the logic-scheme serializer: texts as
 * two characters a register (low byte first) closed by a 0, and block parameters tagged with
 * their eParameterType name.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Utils
{
    public static class Common
    {
        /// <summary>Two characters a register, the first in the low byte; the text ends with a 0
        /// character, so it takes Length / 2 + 1 registers.</summary>
        public static ushort[] makeModbusRegsFromTxt(string txt)
        {
            txt = txt ?? "";
            ushort[] regs = new ushort[txt.Length / 2 + 1];
            for (int i = 0; i < txt.Length; i++)
                regs[i / 2] |= (ushort)((byte)txt[i] << (i % 2 == 0 ? 0 : 8));
            return regs;
        }

        /// <summary>Reads the text that starts at register start, up to its 0 character.</summary>
        public static string makeTxtFromModbusRegs(ushort[] regs, int start)
        {
            var chars = new List<char>();
            for (int i = start; i < regs.Length; i++)
            {
                byte lo = (byte)regs[i], hi = (byte)(regs[i] >> 8);
                if (lo == 0) break;
                chars.Add((char)lo);
                if (hi == 0) break;
                chars.Add((char)hi);
            }
            return new string(chars.ToArray());
        }

        public static ushort[] SerializeParameter(string value)
        {
            return makeModbusRegsFromTxt(value);
        }

        /// <summary>Two registers, the low word first.</summary>
        public static ushort[] SerializeParameter(int value)
        {
            return new ushort[] { (ushort)value, (ushort)(value >> 16) };
        }

        public static ushort[] SerializeParameter(string value, out string typeName)
        {
            typeName = nameof(eParameterType.System_String);
            return SerializeParameter(value);
        }

        /// <summary>The float's two registers, the low word first.</summary>
        public static ushort[] SerializeParameter(float value, out string typeName)
        {
            typeName = nameof(eParameterType.System_Single);
            return SerializeParameter(BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
        }

        /// <summary>A time goes as its seconds in a float.</summary>
        public static ushort[] SerializeParameter(TimeSpan value, out string typeName)
        {
            return SerializeParameter((float)value.TotalSeconds, out typeName);
        }

        public static ushort[] SerializeParameter(ushort value, out string typeName)
        {
            typeName = nameof(eParameterType.System_UInt16);
            return new ushort[] { value };
        }

        /// <summary>An enum value goes as its number in one register.</summary>
        public static ushort[] SerializeParameter(Enum value, out string typeName)
        {
            return SerializeParameter((ushort)Convert.ToInt32(value), out typeName);
        }

        /// <summary>Serializes a value of any of the types above by its runtime type.</summary>
        public static ushort[] SerializeParameter(object value, out string typeName)
        {
            switch (value)
            {
                case string s: return SerializeParameter(s, out typeName);
                case float f: return SerializeParameter(f, out typeName);
                case TimeSpan t: return SerializeParameter(t, out typeName);
                case ushort u: return SerializeParameter(u, out typeName);
                case Enum e: return SerializeParameter(e, out typeName);
                default: throw new NotSupportedException(value == null ? "null" : value.GetType().Name);
            }
        }

        /// <summary>Reads a value of the given type from the registers that begin at start.</summary>
        public static object DeserializeParameter(eParameterType type, ushort[] data, int start)
        {
            switch (type)
            {
                case eParameterType.System_String:
                    return makeTxtFromModbusRegs(data, start);
                case eParameterType.System_Int32:
                    return data[start] | (data[start + 1] << 16);
                case eParameterType.System_Single:
                    return BitConverter.ToSingle(BitConverter.GetBytes(data[start] | (data[start + 1] << 16)), 0);
                case eParameterType.System_UInt16:
                    return data[start];
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>True for four dotted decimal numbers of 0..255.</summary>
        public static bool ValidateIPv4(string ip)
        {
            if (string.IsNullOrWhiteSpace(ip) || ip.Split('.').Length != 4) return false;
            return IPAddress.TryParse(ip, out _);
        }
    }
}
