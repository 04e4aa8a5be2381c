using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

using Utils;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Drawing;


namespace DownloadTool
{
    public static partial class BinaryUIConfig
    {
        private static string RemoveDblProc(string s)
        {
            return s.Replace("%%", "%");
        }

        private static string AddDblProc(string s)
        {
            return s.Replace("%","%%");
        }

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
        private List<KeyValuePair<UInt16, object>> plist = new List<KeyValuePair<UInt16, object>>();

        public PropertyList()
        {
        }

        public void Add(object data)
        {
            var ret = Common.SerializeParameter(data, out string typeName);
            Utils.eParameterType dataType;
            Enum.TryParse(typeName, out dataType);
            plist.Add(new KeyValuePair<ushort, object>((ushort)dataType, ret));
        }

        public void Clear()
        {
            plist.Clear();
        }

        public ushort[] ToArray()
        {
            List<UInt16> retval = new List<UInt16>();
            retval.Add((UInt16)plist.Count()); // Len
            foreach (var parameter in plist)
            {
                retval.Add((UInt16)parameter.Key); // TypeName
                if (parameter.Value is UInt16)
                    retval.Add((UInt16)(parameter.Value)); // data
                else
                    retval.AddRange((UInt16[])parameter.Value); // data
            }
            return retval.ToArray();
        }

        public static List<KeyValuePair<eParameterType, object>> FromArray(UInt16[] data, ref int idx)
        {
            List<KeyValuePair<eParameterType, object>> retval = new List<KeyValuePair<eParameterType, object>>();

            UInt16 len = data[idx++];
            while (len > 0)
            {
                eParameterType t = (eParameterType)data[idx++];
                byte[] bData = new byte[8];
                switch (t)
                {
                    case eParameterType.System_Boolean:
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
                        retval.Add(new KeyValuePair<eParameterType, object>(t, (short)(data[idx])));
                        idx++;
                        break;
                    case eParameterType.System_Int32:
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
                        retval.Add(new KeyValuePair<eParameterType, object>(t, (UInt16)data[idx]));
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
                    case eParameterType.System_Decimal:
                        Buffer.BlockCopy(data, idx * 2, bData, 0, 8);
                        UInt64 Decimal_val = BitConverter.ToUInt64(bData, 0);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, Decimal_val));
                        idx += 4;
                        break;
                    case eParameterType.System_Object:
                        UInt16 length = data[idx++];
                        byte[] b = new byte[length * 2];
                        Buffer.BlockCopy(data, idx * 2, b, 0, length * 2);
                        retval.Add(new KeyValuePair<eParameterType, object>(t, b));
                        idx += length;
                        break;
                    case eParameterType.System_String:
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
                        throw new Exception(string.Format("Unknown parameter type={0:X4}", (UInt16)t));
                }
                len--; // Декремент количества оставшихся переменных
            }
            return retval;
        }
    }

    public class Config
    {
        private static bool conf_read_error = false;
        private static Config instance;
        private static readonly object lockFlag = new object();
        public string ActiveLanguage = "en";

        // Данные для COM порта
        public string ComName = "";
        public int parity = 0;
        public int stopbits = 0;
        public int baudid = 1;
        public int databits = 3;
        public bool cbRTS = true;
        public bool cbDTR = false;
        public bool cbXON = false;
        public int ReadWriteTimeout = 100;
        // Общие данные для Ethernet и COM порта
        public byte slaveId = 1;
        public bool Broadcast = false;
        public ushort FileSystemVers = 1;
        public bool StoreSlaveAddressInDeviceConfig = false;
        public bool StoreThemeInDeviceConfig = false;
        private ushort _currentId = MainVar._hardwareIdMaster;
        // Переменные для управления данными процесса прошивки
        public bool UseGateway = false;
        public string IpAddr = "127.0.0.1";
        public int IpPort = 502;
        public int baudIP = 9600;
        public int RepeatCntOnError = 50;
        public int BootloaderTimeoutSec = 30;
        // Данные для сохранения последних папок открывания и сохранения
        public string BinDir = "";
        public string ImgDir = "";
        public string CfgDir = "";
        // Данные для журнала
        public bool useLog = false;
        public string LogDir = ".\\Log";
        // Данные для сохранения последних папок открывания и сохранения
        public string SaveBinDir = "";
        public Decimal BroadcastTimeout = 5000; // ms
        public int EraseInternalTimeout = 5; // s
        public int EraseExternalTimeout = 10; // s
        public int CommandTimeout = 0; // ms
        public int MinBlockTimeoutMs = 5; // ms

        public int DeviceTheme = 0;

        public ushort HardwareId
        {
            get
            {
                return _currentId;
            }
            set
            {
                _currentId = value;
            }
        }


        public ushort NeededSoftwareIdLeonis
        {
            get
            {
                return MainVar._neededSoftwareIdLeonisMaster;
            }
            set
            {
            }
        }

        public float FontCoeff = 0.7f;

        // Параметры формы
        public Size wSize;
        public Point wPoint;

        // Параметры протокола
        public Size wSizeSF;
        public Point wPointSF;

        [XmlIgnore]
        public static Config Instance
        {
            get
            {
                lock (lockFlag)
                {
                    if (instance == null)
                    {
                        // Пробуем загрузить
                        try
                        {
                            using (FileStream conffile = new FileStream(getConfName(), FileMode.Open))
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(Config));
                                instance = (Config)serializer.Deserialize(conffile);
                            }
                        }
                        catch
                        {
                            conf_read_error = File.Exists(getConfName());
                            instance = new Config();
                        }
                    }
                }
                return instance;
            }
        }

        public static void Reload()
        {
            instance = null;
        }

        public void Save()
        {
            // Сохраняем в файл
            using (FileStream conffile = new FileStream(getConfName(), FileMode.Create))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Config));
                serializer.Serialize(conffile, instance);
            }
        }

        private static string getConfName()
        {
            return Application.StartupPath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".cfg";
        }

        public static bool isLoadError()
        {
            return conf_read_error;
        }
    }

    /// <summary>
    /// Класс-индикатор достоверности
    /// </summary>
    public class ConnectionBadIndicator
    {
    }

    /// <summary>
    /// Класс-индикатор достоверности
    /// </summary>
    public class ConnectionOkIndicator
    {
    }
}
