/*
 * Declares a generic property bag. Each property carries a name, category, description, default
 * and current value, and attributes, and points back to its owning collection through
 * PropertyParent. The collection finds properties by name and category, clones itself as a whole
 * and exposes a PropertyDescriptorCollection, so the set can be shown through the standard
 * ComponentModel descriptor model.
 */
using System;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

using DownloadTool;

namespace DownloadTool
{
    public delegate void DelegatePropertyValueChanged(IGenericProperty gp);

    public interface IGenericProperty
    {
        string PropertyName { get; set; }

        object DefaultValue { get; set; }

        object Value { get; set; }

        string Category { get; set; }

        string Description { get; set; }

        IGenericPropertyCollection PropertyParent { get; set; }

        Attribute[] Attributes { get; set; }

        void AddAttribute(Attribute a);

        IGenericProperty CloneProperty();
        
        event DelegatePropertyValueChanged PropertyValueChanged;

        void RaisePropertyValueChanged();
    }

    public interface IGenericPropertyCollection
    {
        void AddProperty(IGenericProperty gp);

        IGenericProperty this[int index] { get; }

        /// <summary>
        /// A property is located by the pair of name and category rather than by name alone.
        /// </summary>
        IGenericProperty GetProperty(string name, string category);

        void RemoveProperty(IGenericProperty gp);

        void ClearProperties();

        void PropertyChanged(IGenericProperty prop);

        IEnumerable PropertiesEnumerable { get; }

        IGenericPropertyCollection CloneProperties();

        /// <summary>
        /// This is the collection-wide counterpart of AddAttribute, applying one attribute to every
        /// contained property.
        /// </summary>
        void AddAttributeToAllProperties(Attribute a);

        PropertyDescriptorCollection PropertyDescriptorCollection { get; }

    }
}
