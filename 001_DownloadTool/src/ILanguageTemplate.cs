/*
 * Describes a selectable interface language by its name, native name, ISO code and culture, and
 * requires value equality.
 */
namespace DownloadTool
{
    public interface ILanguageTemplate
    {
        string Name { get; set; }

        string NativeName { get; set; }

        string ISOCode { get; set; }

        string Culture { get; set; }

        bool Equals(object obj);

        int GetHashCode();
    }
}
