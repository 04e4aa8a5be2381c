/*
 * Holds the fixed set of UI languages the program offers and lets callers look one up by its
 * two-letter code. The static constructor fills the shared list once, before first use, with
 * English flagged first and German flagged last.
 */
using System.Collections.Generic;

namespace DownloadTool
{
    public interface ILanguageTemplate
    {
        string Name { get; }
        string NativeName { get; }
        string ISOCode { get; }            // язык
        bool IsFirst { get; }
        bool IsLast { get; }
        string Culture { get; }            // регион язык_регион (ru-RU)
    }

    public abstract class Languages
    {
        public static List<ILanguageTemplate> List = new List<ILanguageTemplate>();

        static Languages()
        {
            List.Add(new LanguageTemplate("ENGLISH", "English", "en", "en-US") { IsFirst = true });
            List.Add(new LanguageTemplate("GERMAN", "Deutsch", "de", "de-DE") { IsLast = true });
        }


        /// <summary>
        /// Compares ISOCode with ordinal, case-sensitive equality and returns the first match, or
        /// null for a code not in the list such as "fr" or "EN".
        /// </summary>
        public static ILanguageTemplate FindByCode(string code)
        {
            foreach (var v in List)
            {
                if (v.ISOCode == code)
                    return v;
            }

            return null;
        }
    }

    public class LanguageTemplate : ILanguageTemplate
    {
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }
        public string Name { get; set; }
        public string NativeName { get; set; }
        public string ISOCode { get; set; }
        public string Culture { get; set; }

        public LanguageTemplate(string name, string nativename, string isocode, string cult)
        {
            Name = name;
            NativeName = nativename;
            ISOCode = isocode;
            Culture = cult;
        }

        public override bool Equals(object obj)
        {
            var other = obj as LanguageTemplate;
            if (other == null)
                return false;
            return Name == other.Name;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
