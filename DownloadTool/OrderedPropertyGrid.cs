/*
 * Shows a block's own properties (category MainVar.cCategory) in the property grid, ordered by
 * their PropertyOrder attribute, then by name; properties without the attribute come last.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace OrderedPropertyGrid
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; private set; }
    }

    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) { return true; }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection props = new DownloadTool.ElementPropertiesConverter().GetProperties(context, value, attributes);
            string[] names = props.Cast<PropertyDescriptor>()
                .OrderBy(p => p.Attributes[typeof(PropertyOrderAttribute)] is PropertyOrderAttribute o ? o.Order : int.MaxValue)
                .ThenBy(p => p.Name)
                .Select(p => p.Name).ToArray();
            return props.Sort(names);
        }
    }
}
