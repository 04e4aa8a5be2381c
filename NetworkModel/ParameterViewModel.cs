/*
 * Holds one named block parameter with a display name, a value of any type and a back-reference to
 * its node. Each change to the value raises PropertyChanged and then ParameterValueChanged, which
 * the node routes to editor handlers.
 */
using System;
using Utils;
using System.Windows;

namespace NetworkModel
{
    /// <summary>
    /// Represents a parameter on a given Node.
    /// This is a MVVM model class.
    /// </summary>
    public sealed class ParameterViewModel : AbstractModelBase
    {
        private object _value;
        /// <summary>
        /// Back-reference filled in by the node's SetBlockParametersParent; setting it raises no
        /// notification.
        /// </summary>
        private NodeViewModel _parent;

        // --------------------------------------------------------------
        // Constructor
        // --------------------------------------------------------------
        public ParameterViewModel(string name, string displayName, object value)
        {
            this.Name = name;
            this.DisplayName = displayName;
            this.Value = value;            
        }

        // --------------------------------------------------------------
        // Properties
        // --------------------------------------------------------------
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public dynamic Value 
        { 
            get 
            { 
                return _value; 
            }
            set
            {
                // The comparison is bound at runtime. When it holds, the setter returns without
                // raising either event; the constructor also goes through this path, before any
                // handler can be attached.
                if ((dynamic)_value == value)
                    return;

                _value = value;
                OnPropertyChanged("Value");
                OnParameterValueChanged();
            }
        }

        // --------------------------------------------------------------
        // Parameter value changed event
        // --------------------------------------------------------------
        public event EventHandler<EventArgs> ParameterValueChanged;
        private void OnParameterValueChanged()
        {
            if (ParameterValueChanged != null)
            {
                ParameterValueChanged(this, EventArgs.Empty);
            }
        }

        public NodeViewModel Parent
        {
            get { return _parent; }
            set 
            { 
                if (_parent == value) return;                
                _parent = value; 
            }
        }
    }
}
