/*
 * Expands an object in a property grid and relabels every property whose name starts with
 * "UserVar" by appending MainVar.GetUserSuffix text in parentheses; other properties pass through
 * unchanged and in the same order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DownloadTool
{
    /// <summary>
    /// обработчик, добавляющий к отображаемым именам свойств UserVar пользовательский суффикс в скобках
    /// </summary>
    class PropNameTypeConverter : ExpandableObjectConverter
    {
     [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Calling method only needs a collection.")]
     public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] attributes)
        {
            var propC = base.GetProperties(context, value, attributes);

            // try to make inspector get displayname property values
            var properties = new List<PropertyDescriptor>(propC.Count);
            foreach (PropertyDescriptor prop in propC)
            {
                if (prop.Name.StartsWith("UserVar"))
                {
                    var stUserCaption = MainVar.GetUserSuffix(prop.Name).Trim();
                    // The trimmed suffix is wrapped only when non-empty: display name "Var 1" with
                    // suffix " Temp " becomes "Var 1 (Temp)", while an empty suffix leaves the
                    // name as is.
                    properties.Add(new DisplayNamePropertyDescriptor(prop, prop.DisplayName + (stUserCaption == "" ? "" : " (") + stUserCaption + (stUserCaption == "" ? "" : ")")));
                }
                else
                    properties.Add(prop);
            }
            return new PropertyDescriptorCollection(properties.ToArray(), true);
        }
    }
}
