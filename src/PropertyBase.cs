using Nevron.Dom;
using Owen.ExternalInterfaces;
using Owen.General.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using Owen.General;
using ProgramRelayFBD.Properties;
using Owen.ProgrammableRelay.Attributes;
using AddOn.Messages;
using Nevron.Diagram;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Класс свойств, котрый реализует предоставление списка свойств . <see cref="BlockBase"/>, <see cref="FbdMacro"/>, <see cref="FbdConnectors"/>.
    /// </summary>
    [Serializable]
    public abstract class PropertyBase : ICloneable, ICustomTypeDescriptor, IDeviceDescriptor, IDataErrorPublisher
    {
        /// <summary>
        /// This flag is not written by the designer serializer; it is copied in Clone and taken
        /// from ElementSnapshot instead.
        /// </summary>
        bool isAddToMacroProperty;
        /// <summary>
        /// Признак того, что свойство будет в списке свойств макроса.
        /// </summary>
        [MyCategory(nameof(Resources.String51)),
        MyDisplayName(nameof(Resources.String140)),
        MyDescription(nameof(Resources.String141)),
        TypeConverter(typeof(BooleanTypeConverter)),
        IsEditMacro,
        RefreshProperties(RefreshProperties.All),
        DependentBrowsable(NameProperty = nameof(Element.PropertyElement.ListDisplayNameProperties) + "." + nameof(List<ListPropertiesControl.Item>.Count), Value = 0, IsNegative = true, ExclusiveType = new Type[] { typeof(ArrayProperty) })]
        public bool IsAddToMacroProperty
        {
            get => isAddToMacroProperty;
            set
            {
                // Setting the same value again never raises OnIsAddToMacroPropertyChanged.
                if (isAddToMacroProperty == value) return;
                isAddToMacroProperty = value;
                OnIsAddToMacroPropertyChanged();
            }
        }
        private bool ShouldSerializeIsAddToMacroProperty() => false;

        /// <summary>
        /// Базовый конструктор. Для <see cref="FBDMacro"/> и <see cref="FbdConnectors"/> создавать не обязательное условие.
        /// </summary>
        protected PropertyBase()
        {
        }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="PropertyBase"/> из снимка.
        /// </summary>
        /// <param name="elementSnapshot"><see cref="ElementSnapshot"/></param>
        protected PropertyBase(ElementSnapshot elementSnapshot)
        {
            this.isAddToMacroProperty = elementSnapshot.IsAddToMacroProperty;
        }

        protected virtual void OnIsAddToMacroPropertyChanged()
        { }

        /// <summary>
        /// Обработка события изменения значения в свойстве внутри PropertyGrid.
        /// </summary>
        /// <param name="mainForm">Контроллер главной формы</param>
        /// <exception cref="ArgumentNullException"></exception>
        public virtual void OnPropertyChanged(IFormView mainForm)
        {
            if (mainForm == null) throw new ArgumentNullException(nameof(mainForm));
            // When the active view has no DrawingDocument, nothing is marked modified and no
            // program rebuild is requested.
            if (mainForm.GetActiveView()?.Document is DrawingDocument document)
            {
                if (!document.IsModified)
                    document.IsModified = true;
                // The program is marked for a rebuild on every property change, even when the
                // document was already modified.
                document.SetNeedUpdateProgram();
            }
        }

        /// <summary>
        /// Получить свойства класса, которые можно будет использовать в качестве свойств макроса.
        /// </summary>
        internal IEnumerable<PropertyInfo> GetVisibledElementMacroProperties() => GetType().GetProperties().Where(IsMacroPropertyVisibled);

        /// <summary>
        /// Свойство котороая проверяет, будет ли свойство <paramref name="propertyInfo"/> отображатсья в списке свойств макроса.
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <returns>Возвращает <see langword="true"/> если проходит проверку и будет отображатсья в списке свойств макроса, в противном случае - <see langword="false"> </see>.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        private static bool IsMacroPropertyVisibled(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
                throw new ArgumentNullException(nameof(propertyInfo));

            // A property is excluded from macro properties if it carries IsEditMacro or NoMacro,
            // so the flag property IsAddToMacroProperty itself never shows up in that list.
            return !Attribute.GetCustomAttributes(propertyInfo).Any(item => item is IsEditMacroAttribute || item is NoMacroAttribute);
        }

        /// <summary>
        /// Метод для проверки, отображаться ли свойство в списке свойств макроса.
        /// </summary>
        /// <param name="propertyName">Название свойства.</param>
        public bool IsMacroPropertyVisibled(string propertyName)
        {
            // GetProperty returns null for an unknown name, and that null reaches the private
            // overload, which throws ArgumentNullException.
            return IsMacroPropertyVisibled(this.GetType().GetProperty(propertyName));
        }

        /// <summary>
        /// Получить дочернее свойство из родительского свойства.
        /// </summary>
        /// <param name="context">Контекст.</param>
        public virtual object GetChildProperty(ITypeDescriptorContext context)
        {
            return context.PropertyDescriptor.GetValue(this);
        }

        /// <summary>
        /// Проверка, что свойство доступно из списка свойств устройства <see cref="IProgrammableRelayContainer"/>.
        /// </summary>
        /// <param name="prInfo"> Свойство.</param>
        internal virtual bool IsBrowsableProperty(PropertyInfo prInfo)
        {
            // Only a property whose DeviceBrowsable attributes all accept the current device, and
            // whose DependentBrowsable conditions all match this object, is shown; with no such
            // attributes it is always shown.
            DeviceDescription dc = Program.MainForm.Presenter.GetDeviceDescription();
            return 
                prInfo.GetCustomAttributes(typeof(Owen.ProgrammableRelay.Attributes.DeviceBrowsableAttribute)).Cast<Owen.ProgrammableRelay.Attributes.DeviceBrowsableAttribute>().All(item => item.IsBrowsable(dc)) &&
                prInfo.GetCustomAttributes(typeof(DependentBrowsableAttribute)).Cast<DependentBrowsableAttribute>().All(item => item.IsEquals(this));
        }

        /// <summary>
        /// Создает клон обьекта.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone()
        {
            // The subclass needs a public parameterless constructor; only the macro flag is copied
            // here and subclasses copy the rest of their state.
            PropertyBase result = (PropertyBase)Activator.CreateInstance(GetType());
            result.isAddToMacroProperty = isAddToMacroProperty;
            return result;
        }

        /// <summary>
        /// Получить список свойст.
        /// </summary>
        /// <param name="attributes">Атрибут.</param>
        protected virtual PropertyDescriptorCollection GetPropertyDescriptors(System.Attribute[] attributes)
        {
            List<PropertyDescriptor> descriptors = new();
            // The variable is true when the type is marked NoMacro, and in that case no
            // IsEditMacro property is ever shown.
            bool isMacroProperty = Attribute.IsDefined(GetType(), typeof(NoMacroAttribute));
            var macroActiveDocument = Program.MainForm.GetActiveDocument<Macro>();

            foreach (PropertyDescriptor item in TypeDescriptor.GetProperties(this, attributes, true))
            {
                bool manageVisible = true;
                var info = GetType().GetProperty(item.Name);

                if (info != null && !IsBrowsableProperty(info))
                {
                    continue;
                }

                // The loop ends at the first attribute that hides the property, so attributes
                // after it are not looked at.
                for (int i = 0; i < item.Attributes.Count && manageVisible; i++)
                {
                    var descAttr = item.Attributes[i];

                    if (descAttr is IsEditMacroAttribute)
                    {
                        // An IsEditMacro property is shown only while a macro document is active
                        // and only for elements other than the document's own properties; it never
                        // reaches the general add below.
                        if (macroActiveDocument != null && !(this is DrawingDocument.PropertyDocument) && !isMacroProperty)
                            descriptors.Add(new ExceptionInterceptorPropertyDescriptor(item));
                        manageVisible = false;
                    }
                    else if (descAttr is BrowsableOfRetainAttribute)
                    {
                        // A Retain-bound property is hidden when the current device has no Retain
                        // storage.
                        manageVisible = DeviceDescription.ExistTypeStorage(Program.MainForm.Presenter.GetDeviceDescription(), StorageType.Retain);
                    }
                }

                if (manageVisible)
                    descriptors.Add(new ExceptionInterceptorPropertyDescriptor(item));
            }

            return new PropertyDescriptorCollection(descriptors.ToArray());
        }

        public TypeConverter GetConverter() => TypeDescriptor.GetConverter(this, true);

        public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);

        public string GetComponentName() => TypeDescriptor.GetComponentName(this, true);

        public object GetPropertyOwner(PropertyDescriptor pd) => this;

        public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) => GetPropertyDescriptors(attributes);

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => GetProperties(Array.Empty<Attribute>());

        public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        public PropertyDescriptor GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);

        public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        public string GetClassName() => TypeDescriptor.GetClassName(this, true);

        /// <summary>
        /// Получить описатель устройства. Метод, котрый реализует <see cref="IDeviceDescriptor"/>.
        /// </summary>
        public DeviceDescription GetDeviceDescription()
        {
            // SingleOrDefault throws if more than one open form implements IDeviceDescriptor, and
            // gives null if none does.
            return Application.OpenForms.OfType<IDeviceDescriptor>().SingleOrDefault()?.GetDeviceDescription();
        }

        /// <summary>
        /// Handlers are not serialized, so a deserialized or cloned object has no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event Action<object, string> DataError;

        public void Publish(string message)
        {
            DataError?.Invoke(this, message);
        }
    }

    /// <summary>
    /// Снимок свойства пути в макросе от контейнера <see cref="ProjectContainer"/> до  свойства. Объект данного класса не может существовать без свойства родительского элемента <see cref="ProjectContainer"/>,
    /// то есть не может существовать обьекта даннного класса, который не имеет привязки к свойствам родительского элемента или макросам.
    /// </summary>
    public sealed class PropertyItemSnapshot
    {
        /// <summary>
        /// Имя свойства.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Путь до свойства родительского элемента <see cref="ProjectContainer"/>.
        /// </summary>
        public NestedElementPath PathToParentElement { get; }

        /// <summary>
        /// Значение свойства.
        /// </summary>
        public object DefaultValue { get; }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="PropertyItemSnapshot"/>.
        /// </summary>
        /// <param name="name">Имя свойства.</param>
        /// <param name="pathToParentElement">Путь до свойства родительского элемента <see cref="ProjectContainer"/>.</param>
        /// <param name="defaultValue">Желаемое значение свойства.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public PropertyItemSnapshot(string name, NestedElementPath pathToParentElement, object defaultValue)
        {
            Name = name;
            // The path is required, but name and defaultValue may be null.
            PathToParentElement = pathToParentElement.IsValueEmpty() ? throw new ArgumentNullException(nameof(pathToParentElement)) : pathToParentElement;
            DefaultValue = defaultValue;
        }
    }
}
