/*
 * Makes property-grid category names localizable: the key is stored as the category and translated
 * through GetLocalizedString when the category is read.
 */
using System;
using System.ComponentModel;

namespace DownloadTool
{
    [AttributeUsage(AttributeTargets.All)]
    class LCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LCategoryAttribute"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        public LCategoryAttribute(string key) : base(key) { }

        /// <summary>
        /// Looks up the localized name of a given category.
        /// </summary>
        /// <param name="value">The identifer for the category to look up.</param>
        /// <returns>
        /// The localized name of the category, or 
        /// null if a localized name does not exist.
        /// </returns>
        protected override string GetLocalizedString(string value)
        {
            try
            {
                string localized = Properties.Resources.ResourceManager.GetString(value);
                // Every '#' is replaced, not only the leading one, so "#Main" becomes a tab
                // followed by Main, and tabs sort before letters. A missing key leaves localized
                // null, StartsWith throws, and the catch returns the key itself.
                if (localized.StartsWith("#")) localized = localized.Replace('#', '\t');
                return localized;
            }
            catch
            {
                return value;
            }
        }
    }
}
