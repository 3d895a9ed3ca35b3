/*
 * Exposes a dictionary of named property items, each bound by reflection to a property of some
 * PropertyElement, and presents them to a property grid through a custom type converter. Items
 * come from AddOwnerProperty, which wraps the browsable public properties of this object, from
 * AddProperty, which makes keys unique by appending counters, or from the snapshot constructor,
 * which pairs names with snapshots by index. At display time TestTypeConverter walks the
 * dictionary, flattens nested item dictionaries recursively into descriptors and filters items by
 * macro-related attributes and by whether a Macro document is active. Each descriptor reads and
 * writes through its item, so grid edits go straight to the bound property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.Macroes;
using System.ComponentModel;
using System.Reflection;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels;

namespace ProgramRelayFBD
{
    [Serializable]
	[TypeConverter(typeof(TestTypeConverter))]
	public class ArrayProperty : Element.PropertyElement
    {
        /// <summary>
        /// Browsable(false) hides the dictionary itself from the grid and also keeps
        /// AddOwnerProperty from wrapping it as an item.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, PropertyItem> Properties => listProperty;

        /// <summary>
        /// Keys are the unique names chosen by AddProperty, while each item keeps its own Name, so
        /// a key "Value1" can map to an item named "Value".
        /// </summary>
        Dictionary<string, PropertyItem> listProperty = new Dictionary<string, PropertyItem>();

        public ArrayProperty()
        {
        }

        public ArrayProperty(Element element)
            : base(element)
        {
            
        }

        /// <summary>
        /// Name i is paired with snapshot i, so an index past the end of PropertyItemSnapshots
        /// throws, and duplicate names make ToDictionary throw. Items built here have no
        /// BaseProperty, so Validate returns false until they are bound.
        /// </summary>
        internal ArrayProperty(Element element, ElementMacroSnapshot elementSnapshot)
            : base(element, elementSnapshot.ElementBlockSnapshot.ElementSnapshot)
        {
            listProperty = elementSnapshot.Properties.UniquePropertyNames.Select((item, i) => (item, elementSnapshot.Properties.PropertyItemSnapshots[i]))
                .ToDictionary(item => item.item,
                item => new PropertyItem(item.Item2.Name, item.Item2.PathToParentElement, item.Item2.DefaultValue));
        }

        /// <inheritdoc />
        protected override void OnDeserialized(StreamingContext sc)
        {
            base.OnDeserialized(sc);
            // Field initializers do not run during deserialization, so a stream without a value
            // for this field leaves it null; an empty dictionary keeps later lookups working.
            if (listProperty == null)
            {
                listProperty = new Dictionary<string, PropertyItem>();
            }
        }

        /// <summary>
        /// Calling this twice adds suffixed entries such as "Title1" beside the first ones instead
        /// of replacing them, because AddProperty never overwrites an existing key.
        /// </summary>
        internal void AddOwnerProperty()
        {
            foreach (PropertyInfo pr in GetType().GetProperties())
            {

                // The pattern match fails when no BrowsableAttribute is present, so unmarked
                // properties are wrapped as well as those marked Browsable(true).
                if (!(Attribute.GetCustomAttribute(pr, typeof(BrowsableAttribute)) is BrowsableAttribute element) || 
                    element.Browsable)
                {
                    AddProperty(pr.Name, new PropertyItem(pr.Name, this.element.GetPathToRootElement())
                    {
                        BaseProperty = this
                    });                    
                }
            }
        }

        /// <summary>
        /// Each clash appends the next counter to the already extended name: with "A" and "A1"
        /// present, "A" becomes "A1", then "A12", which is free. Only the key changes, never the
        /// item's Name.
        /// </summary>
        internal void AddProperty(string name, PropertyItem property)
        {
            int i = 1;
            while (listProperty.TryGetValue(name, out var _))
            {
                name = name + (i++).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            listProperty[name] = property;
        }

        internal bool Validate()
        {
            // An empty dictionary also passes.
            return listProperty.Values.All(item => item.BaseProperty != null);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Shown in the grid as the item count, for example "[3]".
            return $"[{listProperty.Count.ToString()}]";
        }

        public class PropertyItem : BasePropertyItem
        {
            /// <summary>
            /// Текущая версия сохраняемых свойств.
            /// </summary>
            internal const int VersionSchema = 3;

            public PropertyItem()
            {
            }

            /// <summary>
            /// A null parent path throws, including when an item is rebuilt from a snapshot.
            /// </summary>
            public PropertyItem(string name, NestedElementPath pathToParentElement, object defaultValue = null)
            : base (name)
            {
                _pathToParentElement = pathToParentElement ?? throw new ArgumentNullException(nameof(pathToParentElement));
                DefaultValue = defaultValue;
            }

            public PropertyItem(PropertyItemSnapshot snapshot)
                : this(snapshot.Name, snapshot.PathToParentElement, snapshot.DefaultValue)
            {
            }

            /// <summary>
            /// The snapshot stores the current value as its default; for a nested dictionary,
            /// GetActualValue first overwrites every child's DefaultValue with that child's current
            /// value.
            /// </summary>
            public PropertyItemSnapshot CreateSnapshot()
            {
                return new PropertyItemSnapshot(_name, GetPathToRootElement(), GetActualValue());
            }

            /// <summary>
            /// An unbound item yields null. For a dictionary value, the recursion updates the
            /// children's defaults and then returns that dictionary itself.
            /// </summary>
            object GetActualValue()
            {
                if (_baseProperty == null)
                {
                    return null;
                }

                PropertyInfo pi = _baseProperty.GetType().GetProperty(_name);
                // A name that no longer matches a public property of the bound object is treated
                // as an error.
                if (pi == null)
                {
                    throw new InvalidOperationException();
                }

                object value = pi.GetValue(_baseProperty, null);
                if (value is Dictionary<string, PropertyItem> properties)
                {
                    foreach (var item in properties)
                    {
                        item.Value.DefaultValue = item.Value.GetActualValue();
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Lets a property grid expand an ArrayProperty into one row per leaf item instead of
        /// showing it as a single value.
        /// </summary>
        class TestTypeConverter : TypeConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            /// <summary>
            /// Ignores the component argument and forwards every get, set and reset to the captured
            /// item; the value's runtime type serves as both the component type and the property
            /// type.
            /// </summary>
            private class MyPropertyDescriptor : SimplePropertyDescriptor
            {
                readonly PropertyItem _item;

                public MyPropertyDescriptor(PropertyItem item, Type type)
                    : base(type, item.Name, type, item.GetAttributes().ToArray())
                {
                    _item = item;
                }

                /// <inheritdoc />
                public override object GetValue(object component)
                {
                    return _item.GetValue();
                }

                /// <inheritdoc />
                public override void SetValue(object component, object value)
                {
                    _item.SetValue(value);
                }

                /// <inheritdoc />
                public override bool CanResetValue(object component)
                {
                    // Reset is offered only while the value differs from the stored default;
                    // static Equals also handles null on either side.
                    return !Equals(_item.DefaultValue, _item.GetValue());
                }

                /// <inheritdoc />
                public override void ResetValue(object component)
                {
                    _item.SetValue(_item.DefaultValue);
                }
            }

            
            /// <inheritdoc />
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                List<PropertyDescriptor> listDesc = new List<PropertyDescriptor>();
                if (value is ArrayProperty array)
                {
                    bool isMacro = Program.MainForm.GetActiveDocument<Macro>() != null;
                    var dictionary = array.listProperty.InitializeNullNames();
                    foreach (var item in dictionary.Values)
                    {
                        // Items marked IsEditMacroAttribute are skipped unless a Macro document is
                        // active and the item's bound object is one of its
                        // DependentBrowsableAttribute exclusive types.
                        if (Array.Exists(item.GetAttributes().ToArray(), att => att is IsEditMacroAttribute) && !(isMacro && IsExclusiveType(item)))
                        {
                            continue;
                        }
                        listDesc.AddRange(GeneratePropertyDescriptors(item));
                    }
                }
                return new PropertyDescriptorCollection(listDesc.ToArray(), false);
            }

            /// <summary>
            /// The runtime type must equal a listed type exactly, so subclasses of a listed type do
            /// not match.
            /// </summary>
            static bool IsExclusiveType(PropertyItem propertyItem)
            {
                Type propertyType = propertyItem.BaseProperty.GetType();
                return propertyItem.GetAttributes().OfType<DependentBrowsableAttribute>().SelectMany(dpa => dpa.ExclusiveType).Any(type => propertyType == type);
            }

            /// <summary>
            /// Yields nothing for a null value and recurses into nested dictionaries with
            /// isInternal set. Otherwise it yields one descriptor typed by the value's runtime
            /// type. Nested leaves are also dropped when NoMacro applies, when the bound object is
            /// not marked IsAddToMacroProperty, or when the item is IsEditMacro; top-level leaves
            /// skip these checks.
            /// </summary>
            static IEnumerable<PropertyDescriptor> GeneratePropertyDescriptors(PropertyItem property, bool isInternal = false)
            {
                var res = property.GetValue();
                if (res == null)
                {
                    yield break;
                }
                var dictionary = res as IDictionary<string, PropertyItem>;
                if (dictionary != null)
                {
                    foreach (var descriptor in dictionary.SelectMany(item => GeneratePropertyDescriptors(item.Value, true)))
                    {
                        yield return descriptor;
                    }
                }
                else
                {
                    if (isInternal)
                    {
                        if (NoMacroAttribute.IsNoMacro(property)
                            || (!property.BaseProperty.IsAddToMacroProperty)
                            || IsEditMacroAttribute.IsEditMacro(property))
                        {
                            yield break;
                        }
                    }
                    yield return new MyPropertyDescriptor(property, BasePropertyItem.GetValueType(property));
                }
            }
        }
    }
}
