/*
 * Same resource lookup as LDisplayNameAttribute, feeding EnumDisplayNameAttribute: the key's
 * localized text plus optional extra text and MainVar.GetUserSuffix output.
 */
namespace DownloadTool
{
    class LEnumDisplayNameAttribute : EnumDisplayNameAttribute
    {
        private static string Localize(string key)
        {
            try
            {
                return Properties.Resources.ResourceManager.GetString(key);
            }
            catch
            {
                // Falls back to the key only on an exception, not for a missing key.
                return key;
            }
        }

        public LEnumDisplayNameAttribute(string key)
            : base(Localize(key)) { }

        public LEnumDisplayNameAttribute(string key, string add)
            : base(Localize(key) + add) { }

        public LEnumDisplayNameAttribute(string key, string add, string suffixName)
            : base(Localize(key) + add + MainVar.GetUserSuffix(suffixName)) { }
    }
}
