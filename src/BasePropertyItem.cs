/*
 * Base for items that name one property of an Element.PropertyElement and access it by reflection:
 * reading, writing, resetting to a stored default and building grid attributes. The bound element
 * is not serialized and must be assigned through BaseProperty; without it, GetValue returns null
 * and the setters throw. ResetValueToDefault walks nested dictionaries of
 * ArrayProperty.PropertyItem, matching children by name, so a dictionary default resets a whole
 * nested structure. Equality and hashing combine the name with the parent element's unique id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    public abstract class BasePropertyItem
    {
        /// <summary>
        /// Имя свойства.
        /// </summary>
        protected string _name;

        /// <summary>
        /// Атрибуты свойства.
        /// </summary>
        protected ICollection<Attribute> _attributes;

        /// <summary>
        /// Базовое свойство.
        /// </summary>
        [NonSerialized]
        protected Element.PropertyElement _baseProperty;

        /// <summary>
        /// Путь к родительскому элементу.
        /// </summary>
        protected NestedElementPath _pathToParentElement;

        /// <summary>
        /// Holds either a plain value or, for nested elements, a dictionary of items whose own
        /// defaults are applied recursively by ResetValueToDefault.
        /// </summary>
        private object _defaultValue;

        public object DefaultValue
        {
            get => _defaultValue;
            protected set => _defaultValue = value;
        }

        /// <summary>
        /// Базовое свойство.
        /// </summary>
        internal Element.PropertyElement BaseProperty
        {
            get => _baseProperty;
            // Assigning the same object does nothing, and null is rejected, so this setter cannot
            // unbind an item.
            set
            {
                if (_baseProperty == value)
                {
                    return;
                }
                _baseProperty = value ?? throw new ArgumentNullException(nameof(value));
            }
        }

        /// <summary>
        /// Имя свойства.
        /// </summary>
        internal string Name
        {
            get => _name;
            set => _name = value;
        }

        protected BasePropertyItem() 
        { }

        protected BasePropertyItem(string name) 
        {
            _name = name;
        }
        
        internal NestedElementPath GetPathToRootElement()
        {
            // An explicit parent path wins; otherwise the path comes from the bound element's
            // parent, and an unbound or parentless item gets NestedElementPath.Empty.
            if (!_pathToParentElement.IsValueEmpty())
            {
                return _pathToParentElement;
            }

            return (_baseProperty == null || _baseProperty.ParentElement == null) ? NestedElementPath.Empty 
                : _baseProperty.ParentElement.GetPathToRootElement();
        }

        internal IEnumerable<Attribute> GetAttributes()
        {
            // Attributes are built once and cached, so an item read before BaseProperty is set
            // caches an empty array and keeps it after binding.
            return _attributes ?? (_attributes = CreatePropertyAttributes());
        }

        /// <summary>
        /// Copies the attributes of the same-named public property. MyDisplayNameAttribute becomes
        /// a DisplayNameAttribute when the bound element lists a new display name for that
        /// property, and DescriptionAttribute is replaced with an empty description.
        /// </summary>
        private ICollection<Attribute> CreatePropertyAttributes()
        {
            PropertyInfo info = _baseProperty?.GetType().GetProperty(_name);
            if (info == null)
            {
                return new Attribute[0];
            }
            Attribute[] res = info.GetCustomAttributes(true).Cast<Attribute>().ToArray();
            for (int i = 0; i < res.Length; i++)
            {
                Attribute att = res[i];
                if (att is MyDisplayNameAttribute)
                {
                    var item = _baseProperty.ListDisplayNameProperties.Find(item => string.Equals(item.Name, _name, StringComparison.Ordinal));
                    if (item != null)
                    {
                        res.SetValue(new System.ComponentModel.DisplayNameAttribute(item.NewDisplayName), i);
                    }
                }
                // The type comparison is exact, so subclasses of DescriptionAttribute are kept
                // unchanged.
                if (att.GetType() == typeof(System.ComponentModel.DescriptionAttribute))
                {
                    res.SetValue(new System.ComponentModel.DescriptionAttribute(string.Empty), i);
                }
            }
            return res;
        }

        public object GetValue()
        {
            // Returns null when the item is unbound or when no public property has this name.
            PropertyInfo info = _baseProperty?.GetType().GetProperty(_name);
            return info?.GetValue(_baseProperty, null);
        }
        
        /// <summary>
        /// Unlike GetValue, this also searches non-public instance properties and throws instead of
        /// returning null.
        /// </summary>
        public object GetValue(string propertyName)
        {
            if (_baseProperty == null)
            {
                throw new InvalidOperationException();
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException(nameof(propertyName));
            }
            PropertyInfo info = _baseProperty.GetType().GetProperty(propertyName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (info == null)
            {
                throw new InvalidOperationException();
            }
            return info.GetValue(_baseProperty, null);
        }

        public void SetValue(object value)
        {
            // An unbound item throws ChildPropertyMacroException, distinct from the
            // InvalidOperationException used for a missing property.
            if (_baseProperty == null)
            {
                throw new ChildPropertyMacroException();
            }
            PropertyInfo info = _baseProperty.GetType().GetProperty(_name);
            if (info == null)
            {
                throw new InvalidOperationException();
            }
            info.SetValue(_baseProperty, value, null);
        }

        /// <summary>
        /// A null default leaves the value untouched. A dictionary default is never assigned
        /// directly; instead, it drives a reset of the live nested items one by one.
        /// </summary>
        public void ResetValueToDefault()
        {
            if (_defaultValue == null)
            {
                return;
            }
            if (_baseProperty == null)
            {
                throw new InvalidOperationException();
            }
            PropertyInfo info = _baseProperty.GetType().GetProperty(_name);
            if (info == null)
            {
                throw new InvalidOperationException();
            }
            if (_defaultValue is IDictionary<string, ArrayProperty.PropertyItem> properties)
            {
                var realProperties = GetValue(_name) as IDictionary<string, ArrayProperty.PropertyItem>;
                if (realProperties == null)
                {
                    throw new InvalidOperationException();
                }
                InitializeNestedElementProperties(realProperties, properties);
            }
            else
            {
                info.SetValue(_baseProperty, _defaultValue, null);
            }
        }

        /// <summary>
        /// Each live item's Name is looked up as a key in the default dictionary, and a missing
        /// entry throws. The method recurses for dictionary defaults and otherwise sets the default
        /// value; default entries without a live counterpart are ignored.
        /// </summary>
        void InitializeNestedElementProperties(IDictionary<string, ArrayProperty.PropertyItem> realProperties, IDictionary<string, ArrayProperty.PropertyItem> defaultPropertyDictionary)
        {
            if (realProperties == null)
            {
                throw new ArgumentNullException(nameof(realProperties));
            }
            foreach (var realProperty in realProperties.Values)
            {
                if (!defaultPropertyDictionary.TryGetValue(realProperty.Name, out var defaultProperty))
                {
                    throw new InvalidOperationException();
                }
                if (defaultProperty._defaultValue is IDictionary<string, ArrayProperty.PropertyItem> defaultElementProperties)
                {
                    var nestedElementProperties = realProperty.GetValue(realProperty._name) as IDictionary<string, ArrayProperty.PropertyItem>;
                    InitializeNestedElementProperties(nestedElementProperties, defaultElementProperties);
                }
                else
                {
                    realProperty.SetValue(defaultProperty._defaultValue);
                }
            }
        }

        /// <summary>
        /// Uses the runtime type of the current value, so a null value throws because no type can
        /// be derived from it.
        /// </summary>
        public static Type GetValueType(BasePropertyItem property)
        {
            object value = property.GetValue();
            if (value == null)
            {
                throw new InvalidOperationException();
            }
            return value.GetType();
        }

        public override string ToString()
        {
            // Produces, for example, "Value, " followed by the parent element's id, or the empty
            // Guid when the item is unbound.
            return _name + ", " + GetParentElementUniqueId(_baseProperty).ToString();
        }

        static protected Guid GetParentElementUniqueId(Element.PropertyElement propertyElement)
        {
            if (propertyElement == null)
            {
                return Guid.Empty;
            }
            Element parent = propertyElement.ParentElement;
            return parent == null ? Guid.Empty : parent.UniqueId;
        }

        /// <summary>
        /// Items with the same name and the same parent element hash alike; without a parent id,
        /// only the name is hashed.
        /// </summary>
        public override int GetHashCode()
        {
            string unique = _name;
            Guid id = GetParentElementUniqueId(_baseProperty);
            if (id != Guid.Empty)
            {
                unique += id.ToString();
            }
            return unique.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var item = obj as BasePropertyItem;
            if (item == null)
            {
                return false;
            }
            // Equality compares hash codes only, so items bound to the same parent are equal by
            // name alone, and unbound items compare by name only.
            return GetHashCode() == item.GetHashCode();
        }
    }
}
