using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Properties;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.DeviceContainersVer2.Services;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    // Следует учитывать, что комментарий библиотеки OwenClientLib, к методу
    // CreateRootStructure объекта ClassicModuleContainerDescriptor является неполным,
    // и следует использовать значения параметров OPEN_ATTRIB параметров ROOTNODE узла PROPERTY
    // и DESC_ID узла KAT, как описано в документе "[ContainerClassic] [Как сделать контейнер 'классики'] [v1.0.0] [Как приложение-расширение добавляет параметр 'ROOTNODE'].docx"

    /// <summary>
    /// Дескриптер контейнера содержит набор секций контейнера.
    /// </summary>
    public sealed class ContainerDescriptor : Entity<string>
    {
        /// <summary>
        /// Значение атрибута OpeningAttributes для секции "PROPERTY" при загрузке устройства.
        /// </summary>
        internal const string RootPropertyName = "ROOTNODE";

        /// <summary>
        /// Значение атрибута OpeningAttributes для секции "DESCRIPTOR" при загрузке устройства.
        /// </summary>
        internal const string RootDescriptorName = "DES_ROOTNODE";

        private readonly List<DescriptionItem> _descriptionItems;

        /// <summary>
        /// Возвращает имя контейнера.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Возвращает код контейнера.
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Создает экземпляр класса со схемой контейнера.
        /// </summary>
        /// <param name="descriptionItems">Секции контейнера.</param>
        public ContainerDescriptor(IEnumerable<DescriptionItem> descriptionItems = null)
        {
            // A null argument gives an empty section list. The list is copied, so adding sections
            // does not change the caller's collection.
            _descriptionItems = descriptionItems?.ToList() ?? new List<DescriptionItem>();

            // Name and Id are read once here and are not recomputed when sections are added later.
            Name = _descriptionItems.GetContainerName();
            Id = _descriptionItems.GetContainerId();
        }

        /// <summary>
        /// Создает дескриптер для логического контейнера.
        /// </summary>
        /// <param name="descriptionItems">Секции контейнера.</param>
        /// <returns>Новый экземпляр класса <see cref="ContainerDescriptor"/>.</returns>
        public static ContainerDescriptor CreateLogicContainer(IEnumerable<DescriptionItem> descriptionItems)
        {
            var logicContainerDescriptor = new ContainerDescriptor(descriptionItems);

            // The catalog node names the PROPERTY and DESCRIPTOR entries to look for, so it must
            // exist before those lookups run.
            var catalogNode = logicContainerDescriptor.GetNodeCatalogs().FirstOrDefault();
            if (catalogNode == null)
            {
                catalogNode = CreateRootCatalog();
                logicContainerDescriptor._descriptionItems.Add(catalogNode);
            }

            var propertyName = catalogNode.GetPropertyValue("PROPERTY");
            // SingleOrDefault throws if the container has more than one PROPERTIES section.
            var propertySection = logicContainerDescriptor.GetPropertiesSections().SingleOrDefault();
            if (propertySection == null)
            {
                propertySection = new DescriptionItem("PROPERTIES");
                logicContainerDescriptor._descriptionItems.Add(propertySection);
            }

            // Добавляем, только есть свойство не было ранее добавлено.
            var findedRootPropertyItem = FindByOpeningAttributes(propertyName, propertySection.Children);
            // The lookup uses the name given in the catalog, but the inserted item always uses
            // RootPropertyName. A catalog that names something else gets a ROOTNODE entry added on
            // every call.
            if (findedRootPropertyItem == null)
            {
                // The root property is inserted at index 0, so it comes before existing
                // properties.
                propertySection.Children.Insert(0, CreateRootProperty());
            }

            var pageValueDelegateName = catalogNode.GetPropertyValue("DESCRIPTOR");
            // SingleOrDefault throws if the container has more than one DESCRIPTORS section.
            var descriptorSection = logicContainerDescriptor.GetDescriptorsSections().SingleOrDefault();
            if (descriptorSection == null)
            {
                descriptorSection = new DescriptionItem("DESCRIPTORS");
                logicContainerDescriptor._descriptionItems.Add(descriptorSection);
            }

            // Добавляем, только есть свойство не было ранее добавлено.
            var findedRootDescriptorItem = FindByOpeningAttributes(pageValueDelegateName, descriptorSection.Children);
            if (findedRootDescriptorItem == null)
            {
                // The root descriptor is inserted at index 0, ahead of existing descriptors.
                descriptorSection.Children.Insert(0, CreateRootDescriptor());
            }

            return logicContainerDescriptor;
        }

        /// <summary>
        /// Возвращает секции контейнера.
        /// </summary>
        /// <returns>Секции контейнера.</returns>
        public IEnumerable<DescriptionItem> GetAllSections()
        {
            return _descriptionItems;
        }

        /// <summary>
        /// Возвращает секцию 'DESCRIPTOR'.
        /// </summary>
        /// <returns>Секция 'DESCRIPTOR'.</returns>
        public IEnumerable<DescriptionItem> GetDescriptorsSections()
        {
            return _descriptionItems.GetNodes("DESCRIPTORS");
        }

        /// <summary>
        /// Возвращает секцию 'KAT'.
        /// </summary>
        /// <returns>Секция 'KAT'.</returns>
        public IEnumerable<DescriptionItem> GetNodeCatalogs()
        {
            return _descriptionItems.GetNodes("NODE_KAT");
        }

        /// <summary>
        /// Возвращает секцию 'Property'.
        /// </summary>
        /// <returns>Секция 'Property'.</returns>
        public IEnumerable<DescriptionItem> GetPropertiesSections()
        {
            return _descriptionItems.GetNodes("PROPERTIES");
        }

        /// <summary>
        /// Возвращает секцию 'STR'.
        /// </summary>
        /// <returns>Секция 'STR'.</returns>
        public IEnumerable<DescriptionItem> GetStringsSection()
        {
            return _descriptionItems.GetNodes("STRINGS");
        }

        /// <summary>
        /// Добавляет новую секцию в контейнер.
        /// </summary>
        /// <param name="section">Новая секция.</param>
        public void AddSection(DescriptionItem section)
        {
            // A section counts as a duplicate when both Tag and OpeningAttributes match, compared
            // by ordinal string equality.
            var equal = _descriptionItems.Any(item =>
                string.Equals(item.Tag, section.Tag) &&
                string.Equals(item.OpeningAttributes, section.OpeningAttributes));

            if (equal)
            {
                throw new InvalidOperationException();
            }

            _descriptionItems.Add(section);
        }

        /// <summary>
        /// Возвращает строковые ресурсы текущего языка.
        /// </summary>
        /// <returns>Словарь строк.</returns>
        public IList<string> GetStringsByCurrentCulture()
        {
            var currentLanguageId = CurrentLanguageService.Instance.GetCurrentLanguageValue();

            return _descriptionItems.GetStrings(currentLanguageId).ToList();
        }

        /// <summary>
        /// Обновление полей DESC_ID в секции "DESCRIPTORS".
        /// </summary>
        /// <param name="nodeValues">Значения полей DESC_ID.</param>
        public void UpdateDescriptorNodeValues(IEnumerable<DescriptionNodeValue> nodeValues)
        {
            GetDescriptorsSections().UpdateDescriptorNodeValues(nodeValues);
        }

        private static DescriptionItem FindByOpeningAttributes(string attribute, IEnumerable<DescriptionItem> descriptionItems)
        {
            // The match is ordinal and case-sensitive, so "rootnode" does not match "ROOTNODE".
            return descriptionItems.FirstOrDefault(item =>
                string.Equals(item.OpeningAttributes, attribute, StringComparison.Ordinal));
        }

        /// <summary>
        /// Создает секцию 'PROPERTY' с корневым узлом.
        /// </summary>
        /// <returns>Секция 'PROPERTY'.</returns>
        private static DescriptionItem CreateRootProperty()
        {
            // FULL_VALUE is written as the string "16".
            return new DescriptionItem("PROPERTY")
            {
                OpeningAttributes = RootPropertyName
            }.SetPropertyValue("FULL_VALUE", "16");
        }

        /// <summary>
        /// Создает секцию 'DESCRIPTOR' с корневым узлом.
        /// </summary>
        /// <returns>Секция 'DESCRIPTOR'.</returns>
        private static DescriptionItem CreateRootDescriptor()
        {
            // The container name is wrapped in double quotes; for example, a name of Logic is
            // stored as "Logic" with the quotes.
            return new DescriptionItem("DESCRIPTOR")
            {
                OpeningAttributes = RootDescriptorName
            }.SetPropertyValue("M0x82", '\"' + Resources.LogicContainerName + '\"')
             .SetPropertyValue("M0x0d", "224000");
        }

        /// <summary>
        /// Создаёт узел корневой узел "NODE_KAT".
        /// </summary>
        /// <returns>Секция "NODE_KAT".</returns>
        private static DescriptionItem CreateRootCatalog()
        {
            // VALUE is the literal text "NULL". PROPERTY and DESCRIPTOR point to the root entries
            // created by CreateRootProperty and CreateRootDescriptor.
            return new DescriptionItem("NODE_KAT")
                .SetPropertyValue("PROPERTY", RootPropertyName)
                .SetPropertyValue("VALUE", "NULL")
                .SetPropertyValue("DESCRIPTOR", RootDescriptorName);
        }

        /// <summary>
        /// Identity is based on Name, so two descriptors with the same container name are treated
        /// as the same entity.
        /// </summary>
        protected override string GetUniqueAttribute()
        {
            return Name;
        }

        public override string ToString()
        {
            return $"{nameof(ContainerDescriptor)} [{nameof(Name)}={Name}]";
        }
    }
}
