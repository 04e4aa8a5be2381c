/*
 * The project file: the device, its screens with their passwords and texts, and every widget in
 * the text format that the widgets' WriteToStream write ("***** Name *****", "$Name", then
 * Key=Value lines), followed by the logic schemes where they are present. The reader puts each
 * Key=Value back into the property that its writer took it from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Utils;

namespace DownloadTool
{
    public static class ProjectFile
    {
        /// <summary>Keys that a writer names otherwise than its property.</summary>
        private static readonly Dictionary<string, string> KeyAliases = new Dictionary<string, string>
        {
            { "ButtonArray.ButtonType", "ButtonArrayType" },
        };

        /// <summary>One "$Name" section with its Key=Value lines.</summary>
        public class Section
        {
            public string Name;
            public List<KeyValuePair<string, string>> Values = new List<KeyValuePair<string, string>>();
        }

        /// <summary>Reads the sections of a stream up to its end or up to a line of only "***".</summary>
        public static IEnumerable<Section> ReadSections(TextReader reader)
        {
            Section current = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim() == "***") break;
                if (line.StartsWith("*****")) continue;
                if (line.StartsWith("$"))
                {
                    if (current != null) yield return current;
                    current = new Section { Name = line.Substring(1).Trim() };
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current != null && eq > 0)
                    current.Values.Add(new KeyValuePair<string, string>(line.Substring(0, eq), line.Substring(eq + 1)));
            }
            if (current != null) yield return current;
        }

        /// <summary>The widget kind from a name such as "Button_3"; None for another section.</summary>
        public static WidgetType TypeOfName(string name)
        {
            int us = name.LastIndexOf('_');
            WidgetType type;
            if (us > 0 && Enum.TryParse(name.Substring(0, us), out type) && Enum.IsDefined(typeof(WidgetType), type))
                return type;
            return WidgetType.None;
        }

        /// <summary>A detached widget made from its section, in load mode until it is added.</summary>
        public static ViewElement ReadWidget(Section section, DisplayPanel panel)
        {
            WidgetType type = TypeOfName(section.Name);
            ViewElement el = panel.NewWidget(type);
            el.Name = section.Name;
            el.LoadMode = true;
            foreach (var kv in section.Values)
            {
                string key;
                if (!KeyAliases.TryGetValue(type + "." + kv.Key, out key)) key = kv.Key;
                SetValue(el, key, kv.Value);
            }
            return el;
        }

        /// <summary>Sets the most derived public property of that name from its text.</summary>
        public static void SetValue(object target, string name, string text)
        {
            PropertyInfo prop = null;
            for (Type t = target.GetType(); t != null && prop == null; t = t.BaseType)
                prop = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (prop == null || !prop.CanWrite) return;
            prop.SetValue(target, FromText(prop.PropertyType, text), null);
        }

        private static object FromText(Type type, string text)
        {
            if (type == typeof(string))
                return text.Length >= 2 && text.StartsWith("'") && text.EndsWith("'") ? text.Substring(1, text.Length - 2) : text;
            if (type == typeof(Color)) return MainVar.RGB565_to_Color(ushort.Parse(text, CultureInfo.InvariantCulture));
            long number;
            if (type.IsEnum)
                return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? Enum.ToObject(type, number) : Enum.Parse(type, text);
            if (type == typeof(bool)) return bool.Parse(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string ColorText(Color c)
        {
            return MainVar.Color_to_RGB565(c).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Writes the device, each screen with its texts and widgets.</summary>
        public static void Write(StreamWriter f)
        {
            Device3 main = Device3.Screens[0];
            f.WriteLine("***** Device *****");
            f.WriteLine("$Device");
            f.WriteLine("UIBackgroundColor=" + ColorText(main.UIBackgroundColor));
            f.WriteLine("UIDefaultTextColor=" + ColorText(main.UIDefaultTextColor));
            f.WriteLine("RS485Baudrate=" + main.RS485Baudrate);
            f.WriteLine("RS485Parity=" + main.RS485Parity);
            f.WriteLine("RS485StopBits=" + main.RS485StopBits);
            f.WriteLine("RS485Timeout=" + main.RS485Timeout);
            for (int i = 0; i < Device3.Screens.Count; i++)
            {
                DisplayPanel panel = Device3.Screens[i].DisplayPanel;
                f.WriteLine("***** Screen_{0} *****", i);
                f.WriteLine("$Screen_{0}", i);
                f.WriteLine("ScreenPassword=" + panel.ScreenPassword);
                for (int t = 1; t <= 100; t++)
                {
                    string txt = (string)typeof(DisplayPanel).GetProperty("Text_" + t).GetValue(panel, null);
                    if (!string.IsNullOrEmpty(txt)) f.WriteLine("Text_{0}={1}", t, txt);
                }
                foreach (ViewElement el in panel.Widgets) el.WriteToStream(f);
            }
        }

        /// <summary>Reads a project into the emptied device; the logic schemes' section goes to
        /// readLogicScheme, or is skipped where there is none. A file without the $Device section
        /// before its schemes is refused.</summary>
        public static void Read(StreamReader f, Action<StreamReader> readLogicScheme = null)
        {
            Device3 main = Device3.Screens[0];
            Device3 screen = main;
            string line;
            var pending = new StringBuilder();
            bool hasDevice = false;
            while ((line = f.ReadLine()) != null)
            {
                if (line.Trim() == "$Device") hasDevice = true;
                if (line.Trim() == "$Logic_scheme")
                {
                    ReadSectionsText(pending.ToString(), hasDevice, ref screen);
                    pending.Clear();
                    if (readLogicScheme != null) readLogicScheme(f);
                    else while ((line = f.ReadLine()) != null && line.Trim() != "***") { }
                    continue;
                }
                pending.AppendLine(line);
            }
            ReadSectionsText(pending.ToString(), hasDevice, ref screen);
            main.ShowScreen();
            MainVar.SetChanged(false);
        }

        private static void ReadSectionsText(string text, bool hasDevice, ref Device3 screen)
        {
            if (!hasDevice) throw new InvalidDataException("the file has no $Device section");
            Device3 main = Device3.Screens[0];
            foreach (Section s in ReadSections(new StringReader(text)))
            {
                if (s.Name == "Device")
                {
                    foreach (var kv in s.Values) SetValue(main, kv.Key, kv.Value);
                }
                else if (s.Name.StartsWith("Screen_"))
                {
                    if (s.Name != "Screen_0")
                    {
                        screen = new Device3();
                        screen.SetTheme(Config.Instance.DeviceTheme);
                        screen.propertyGrid = main.propertyGrid;
                        main.AddScreen(screen);
                    }
                    foreach (var kv in s.Values) SetValue(screen.DisplayPanel, kv.Key, kv.Value);
                }
                else if (TypeOfName(s.Name) != WidgetType.None)
                {
                    ViewElement el = ReadWidget(s, screen.DisplayPanel);
                    screen.DisplayPanel.AddWidjet(el.wType, el.PositionX, el.PositionY, el.Width, el.Height, null, el, true);
                }
            }
        }
    }
}
