/*
 * Property-grid helpers that TypeEditors.cs and PropNameTypeConverter.cs use: the converter that
 * shows a user variable as "User_Var_{n+1}_HR{n}", the value/description pair of
 * EnumTypeConverter, a property descriptor with another display name, and the converter that
 * shows a widget's own properties (category MainVar.cCategory) without those of its control.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using Utils;

namespace DownloadTool
{
    /// <summary>Shows eUserVarId values as the UserVarIDEditor lists them, and reads them back.</summary>
    public class UserVarIDConverter : EnumConverter
    {
        /// <summary>
        /// Keeps EnumConverter's handling of eUserVarId names for every case that ConvertTo and
        /// ConvertFrom below do not handle themselves.
        /// </summary>
        public UserVarIDConverter() : base(typeof(eUserVarId)) { }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any IConvertible value goes through Convert.ToInt32, so a plain int shows the same
            // text as the enum member with that number.
            if (destinationType == typeof(string) && value != null && (value is eUserVarId || value is IConvertible))
            {
                int i = Convert.ToInt32(value);
                // The register number n shows as user variable n+1: value 4 gives
                // "User_Var_5_HR4".
                return "User_Var_" + (i + 1) + "_HR" + i;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
            {
                // Only the number after the last "_HR" is read; the "User_Var_" number before it
                // is ignored.
                int hr = s.LastIndexOf("_HR", StringComparison.Ordinal);
                int n;
                // Text after the first space is dropped, so "User_Var_5_HR4 Speed" also reads back
                // as 4.
                if (hr >= 0 && int.TryParse(s.Substring(hr + 3).Trim().Split(' ')[0], out n))
                    return (eUserVarId)n;
            }
            // Text without a readable "_HR" number, such as an enum member name, is left to
            // EnumConverter.
            return base.ConvertFrom(context, culture, value);
        }
    }

    public class ElementPropertiesConverter : TypeConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) { return true; }

        /// <summary>
        /// PropertySorter in OrderedPropertyGrid calls this and then sorts the result; here the
        /// properties keep the order that TypeDescriptor returns them in.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Only properties whose Category equals MainVar.cCategory are kept, so the base
            // control's own properties never reach the grid.
            return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(value, attributes).Cast<PropertyDescriptor>()
                .Where(p => p.Category == MainVar.cCategory).ToArray());
        }
    }

    /// <summary>
    /// Pairs an enum value with the text shown for it.
    /// </summary>
    public class EnumMapper
    {
        public EnumMapper(object enumValue, string description)
        {
            Enum = enumValue;
            Description = description;
        }

        public object Enum { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>Passes everything to the wrapped descriptor but the display name.</summary>
    public class DisplayNamePropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor _inner;
        private readonly string _displayName;

        /// <summary>
        /// base(inner) copies the wrapped descriptor's name and attributes, so only DisplayName
        /// needs overriding.
        /// </summary>
        public DisplayNamePropertyDescriptor(PropertyDescriptor inner, string displayName) : base(inner)
        {
            _inner = inner;
            _displayName = displayName;
        }

        /// <summary>
        /// Name stays the inner one; only the label in the grid changes, while reads and writes
        /// still go to the same property.
        /// </summary>
        public override string DisplayName => _displayName;
        public override Type ComponentType => _inner.ComponentType;
        public override bool IsReadOnly => _inner.IsReadOnly;
        public override Type PropertyType => _inner.PropertyType;
        public override bool CanResetValue(object component) => _inner.CanResetValue(component);
        public override object GetValue(object component) => _inner.GetValue(component);
        public override void ResetValue(object component) => _inner.ResetValue(component);
        public override void SetValue(object component, object value) => _inner.SetValue(component, value);
        public override bool ShouldSerializeValue(object component) => _inner.ShouldSerializeValue(component);
    }
}
