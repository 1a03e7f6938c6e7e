using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OBMETRO.SharedInterfaces.Specification;

namespace OBMETRO.SharedInterfaces.Realization
{
    /// <summary>
    /// Shows a settings object in a PropertyGrid: its setting properties (those without
    /// NonSettingProperty, and with the filter attribute when one is given), with names,
    /// categories and descriptions localized under the plugin's name.
    /// </summary>
    public class SettingsWrapper : ICustomTypeDescriptor
    {
        protected readonly object _wrapped;
        protected readonly string _pluginName;
        protected PropertyDescriptorCollection _propsCollection = new PropertyDescriptorCollection(null);

        public SettingsWrapper(object obj, string pluginName) : this(obj, pluginName, null)
        {
        }

        public SettingsWrapper(object obj, string pluginName, Attribute filter)
        {
            _wrapped = obj;
            _pluginName = pluginName;
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(obj, new Attribute[] { new BrowsableAttribute(true) }))
            {
                if (pd.Attributes.OfType<NonSettingProperty>().Any())
                    continue;
                if (filter != null && !pd.Attributes.Contains(filter))
                    continue;
                AddWrappedProperty(pd);
            }
        }

        /// <summary>
        /// The settings object itself.
        /// </summary>
        public object Unwrap
        {
            get { return _wrapped; }
        }

        protected virtual void AddWrappedProperty(PropertyDescriptor pd)
        {
            _propsCollection.Add(new MyPropDesc(pd, _pluginName));
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return _propsCollection;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return _propsCollection;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return _wrapped;
        }

        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(_wrapped, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(_wrapped, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(_wrapped, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(_wrapped, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(_wrapped, true); }
        public PropertyDescriptor GetDefaultProperty() { return null; }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(_wrapped, editorBaseType, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(_wrapped, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(_wrapped, attributes, true); }
    }

    /// <summary>
    /// A property descriptor to which attributes (such as an editor) can be added.
    /// </summary>
    public class ExtPropDesc : PropertyDescriptor
    {
        protected readonly PropertyDescriptor _pd;
        private readonly List<Attribute> _added = new List<Attribute>();

        public ExtPropDesc(PropertyDescriptor pd) : base(pd)
        {
            _pd = pd;
        }

        public void AddAttribute(Attribute attribute)
        {
            _added.Add(attribute);
            AttributeArray = _pd.Attributes.Cast<Attribute>().Concat(_added).ToArray();
        }

        public override Type ComponentType { get { return _pd.ComponentType; } }
        public override bool IsReadOnly { get { return _pd.IsReadOnly; } }
        public override Type PropertyType { get { return _pd.PropertyType; } }
        public override bool CanResetValue(object component) { return _pd.CanResetValue(component); }
        public override object GetValue(object component) { return _pd.GetValue(component); }
        public override void ResetValue(object component) { _pd.ResetValue(component); }
        public override void SetValue(object component, object value) { _pd.SetValue(component, value); }
        public override bool ShouldSerializeValue(object component) { return _pd.ShouldSerializeValue(component); }
    }

    /// <summary>
    /// A property of a settings object, with its name, category and description looked up in the
    /// localized texts of the plugin; a text not found there stays as the code names it.
    /// </summary>
    public class MyPropDesc : ExtPropDesc
    {
        private readonly string _pluginName;

        public MyPropDesc(PropertyDescriptor pd, string pluginName) : base(pd)
        {
            _pluginName = pluginName;
        }

        private string Localize(string key)
        {
            return string.IsNullOrEmpty(key) ? key : ResourcesManager.Instance().GetMember(_pluginName, key, false);
        }

        public override string DisplayName { get { return Localize(_pd.Name); } }
        public override string Category { get { return Localize(_pd.Category); } }
        public override string Description { get { return Localize(_pd.Description); } }
    }

    /// <summary>
    /// A plugin could not start (for example, a store it needs is missing).
    /// </summary>
    public class InitPluginException : Exception
    {
        public InitPluginException(string message) : base(message)
        {
        }
    }
}
