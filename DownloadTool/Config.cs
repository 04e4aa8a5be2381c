/*
 * Holds the tool's settings as one shared object that XmlSerializer stores in a .cfg file beside
 * the executable, named after it. Instance loads the file on first use under a lock; any failure
 * yields a default object and records whether a file was there. Reload drops the cached object so
 * the next Instance read loads the file again. Save writes the cached object back, replacing the
 * file. Public fields and read/write properties are what get stored; Instance itself is excluded.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DownloadTool
{
    public class Config
    {
        /// <summary>
        /// True only when loading failed while the file existed; a missing file counts as a normal
        /// first start.
        /// </summary>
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
        /// <summary>
        /// The default comes from MainVar; HardwareId exposes this field as a read/write property,
        /// so it is saved and loaded with the other settings.
        /// </summary>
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
                // Always returns MainVar's value; the empty setter lets the XML round trip include
                // the property, while any value loaded from the file is discarded.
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
                // The lock ensures that concurrent first reads create only one instance.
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
                            // File.Exists tells a corrupt or unreadable file (true) apart from a
                            // missing one (false).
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
                // Writes the object held by Instance; FileMode.Create truncates an existing file
                // first.
                serializer.Serialize(conffile, instance);
            }
        }

        private static string getConfName()
        {
            // For an executable named Tool.exe, the result is Tool.cfg in the startup folder.
            return Application.StartupPath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".cfg";
        }

        public static bool isLoadError()
        {
            return conf_read_error;
        }
    }
}
