/*
 * Hosts a macro program as a single block on a diagram. The block's ports mirror the macro's
 * MacroInput and MacroOutput nodes, taken in index order, and a property list exposes chosen
 * properties of the macro's inner elements. The macro document is held outside serialization and
 * is attached again after loading or insertion through IInitializeElementService, which creates
 * the macro instance asynchronously. The stored last-updating id is compared with the macro's own
 * id, so the element gets either the live Macro or an ObsoleteMacro wrapper; it gets a
 * MissingMacro when the template is absent. Once a document is set,
 * InitializeNestedElementProperties binds each property item to an inner element's property, and
 * InitializeConnectionToMacro points every IMacroIO node at the host layer and this element's id.
 * Snapshots, serialization hooks and memento save and load carry the macro id, the last-updating
 * id and the document across copy, undo and storage.
 */
using ProgramRelayFBD.Factories.ElementBuilders;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Factories.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;
using Nevron.Filters;

using Owen.Compiling;
using System.Drawing;

namespace ProgramRelayFBD.Macroes
{
    /// <summary>
    /// Элемент "Макроэлемент"
    /// </summary>
    [Serializable]
	public sealed class ElementMacro : ElementBlock
	{
	    private const int VersionScheme = 2;
	    
		/// <summary>
		/// Lock image fill, centred in its shape. It is built once by the static constructor and
		/// used by DrawLock for the "Lock" primitive.
		/// </summary>
		[NonSerialized]
	    private static readonly NImageFillStyle ImageLockFillStyle;
		
		// Список свойств элементов.
		private ArrayProperty listPropertyElements;

		// Фильтр, выбирает все макроэлементы.
		private static NInstanceOfTypeFilter filterOfElement;

		/// <summary>
		/// Makes InitializeAfterDeserialization do its work at most once per instance. Because the
		/// field is not serialized, a freshly deserialized element starts at false.
		/// </summary>
		[NonSerialized]
		private bool isDeserialized;
	    
	    /// <summary>
	    /// Marked optional so streams written without this field still load, with the value left
	    /// null; the MacroLastUpdatingId getter then falls back to the attached document.
	    /// </summary>
	    [OptionalField]
	    private Guid? _macroLastUpdatingId;

		/// <summary>
		/// Resolution order is the stored value, then IdLastUpdating of an attached live Macro,
		/// then Guid.Empty. For an element just built from a Macro with nothing stored, this
		/// returns that macro's own id, so the version check in GenerateMacroDocument matches.
		/// </summary>
		internal Guid MacroLastUpdatingId
	    {
	        get
	        {
	            if (_macroLastUpdatingId.HasValue)
	                return _macroLastUpdatingId.Value;

	            if (_macroDocument.Value is Macro macro)
	                return macro.IdLastUpdating;

	            return Guid.Empty;
	        }
	        // Only GenerateMacroDocument writes through this setter. The other paths assign
	        // _macroLastUpdatingId directly so they can keep a null value.
	        private set => _macroLastUpdatingId = value;
	    }

		// Возвращает фильтр, выбирающий все макроэлементы.
		internal static NInstanceOfTypeFilter FilterOfElement
	        => filterOfElement ?? (filterOfElement = new NInstanceOfTypeFilter(typeof(ElementMacro)));

		// Ссылка на макропрограмму, реализуемую элементом.
		[NonSerialized]
        private ValuePropertyEx _macroDocument;

	    /// <summary>
	    /// Ссылка на макропрограмму, реализуемую элементом
	    /// </summary>
	    internal IMacroDocument MacroDocument
	    {
	        // A stored value that is not an IMacroDocument makes this cast throw
	        // InvalidCastException; a null value comes back as null.
	        get => (IMacroDocument)_macroDocument.Value;
	        set => _macroDocument.Value = value;
	    }

		/// <summary>
		/// Возвращает команды контекстного меню, специфичные для данного элемента.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="contextMenuCommandFactory">Фабрика создания команд контекстного меню</param>
		/// <returns>Команды контекстного меню</returns>
		public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
		{
            // Commands come out in a fixed order: edit, update (only for obsolete documents),
            // replace, then the base class commands.
            NCommand cEdit = contextMenuCommandFactory.CreateEditMacroCommand(() => new[] { this });
            yield return cEdit;

            // An ObsoleteMacro means the template's last-updating id differs from the one this
            // element was stored with, so updating is offered only in that case.
            if (MacroDocument is ObsoleteMacro)
                yield return contextMenuCommandFactory.CreateUpdateMacroCommand(this, this.guidMacro);

            // The document argument is null when the view's document is not a DrawingDocument.
            yield return contextMenuCommandFactory.CreateReplaceMacroCommand(this, view.Document as DrawingDocument, view);
			foreach (var item in base.GetContextMenuCommands(view, contextMenuCommandFactory))
			{
				yield return item;
			}
		}

		/// <summary>
		/// Возвращает тип элемента
		/// </summary>
		public override string NameType =>
			guidMacro.ToString();

	    // Уникальный id
		private Guid guidMacro = Guid.Empty;

		/// <summary>
		/// Возвращает свойство элемента.
		/// </summary>
		public override PropertyElement Property => listPropertyElements;

		/// <summary>
		/// Уникальный id макропрограммы
		/// </summary>
		public Guid UniqueIdMacro
		{
			get => guidMacro; 
		    set => guidMacro = value;

		}

		static ElementMacro()
		{
			ImageLockFillStyle = new NImageFillStyle(Resources.Lock_16)
			{
				TextureMappingStyle = new NTextureMappingStyle { MapLayout = MapLayout.Centered }
			};
		}

		/// <summary>
		/// Fields keep their defaults here. listPropertyElements is created later by
		/// CreateListProperty, and _macroDocument is assigned by OnDeserialized or by the other
		/// constructors.
		/// </summary>
		public ElementMacro()
		{
			
		}

	    /// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="macroDocument">Макропрограмма, на основе которой создается блок.</param>
		/// <param name="buildDirector"></param>
		private ElementMacro(Macro macroDocument, ElementBaseDirector buildDirector) : 
            base(macroDocument.DocumentName, buildDirector, new NPointF(0, 0), 
                false, FB.None)
        {            
		    // The list starts empty and is filled from the macro's inner elements by
		    // CreateListProperty when the element is inserted.
		    listPropertyElements = new ArrayProperty(this);
		    _macroDocument = new ValuePropertyEx(macroDocument);
		    UniqueIdMacro = macroDocument.UniqueId;
			// If the macro has no group name, Resources.String353 is used instead.
			groupName = macroDocument.GroupName ?? Resources.String353;
			Descriptor = macroDocument.Descriptor;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="snapshot">Снимок макроэлемента</param>
		/// <param name="buildDirector"></param>
		private ElementMacro(ElementMacroSnapshot snapshot, ElementBaseDirector buildDirector) : 
            base(snapshot.ElementBlockSnapshot, buildDirector)
		{
            // Property values are rebuilt from the snapshot, while the document holder starts
            // empty. The macro is attached later by InitializeAfterDeserialization.
            listPropertyElements = new ArrayProperty(this, snapshot);
            _macroDocument = new ValuePropertyEx();
		    UniqueIdMacro = snapshot.MacroUniqueId;
		    // Restoring the stored id lets the later version check compare against the template
		    // version captured in the snapshot, not against the current one.
		    _macroLastUpdatingId = snapshot.LastUpdatingId;
        }

		/// <summary>
		/// Built with EmptyElementDirector. InitializeAfterDeserialization checks for this and
		/// replaces it with a MacroBlocksDirector once the macro has been created.
		/// </summary>
		internal static ElementMacro FromSnapshot(ElementMacroSnapshot snapshot)
		{
            var elementMacro = new ElementMacro(snapshot, EmptyElementDirector.Instance);

			// Инициализация родительских свойств
			elementMacro.InitializeBySnapshot(snapshot.ElementBlockSnapshot.ElementSnapshot, null);

			return elementMacro;
		}

		public ElementMacroSnapshot CreateSnapshot()
		{
            // Keys and value snapshots are taken from the same dictionary, so they stay in
            // matching order. The raw nullable id is stored, not the getter's fallback value.
            return new ElementMacroSnapshot(CreateElementBlockSnapshot(), UniqueIdMacro,
				new ArrayPropertySnapshot(listPropertyElements.Properties.Keys, listPropertyElements.Properties.Values.Select(item => item.CreateSnapshot())),
                _macroLastUpdatingId);
		}

        /// <summary>
        /// _macroDocument is not serialized, so after deserialization it must be recreated as an
        /// empty holder before any MacroDocument access.
        /// </summary>
        [OnDeserialized]
		private void OnDeserialized(StreamingContext sc)
		{
			_macroDocument = new ValuePropertyEx();
		}

		/// <summary>
		/// Captures the live macro's IdLastUpdating so a reloaded element can detect template
		/// changes. For obsolete or missing documents the previously stored id is kept.
		/// </summary>
		[OnSerializing]
		void OnSerializing(StreamingContext sc)
		{
			if (MacroDocument is Macro macroDocument)
				_macroLastUpdatingId = macroDocument.IdLastUpdating;
		}

		/// <summary>
		/// Метод создания образа макроэлемента
		/// </summary>
		/// <param name="macro">Макропрограмма</param>
		/// <returns>Образ макроэлемента</returns>
		internal static ElementMacro Create(Macro macro)
		{
			if (macro == null)
				throw new ArgumentNullException(nameof(macro));

			// Input and output descriptors come from the macro's nodes sorted by IndexInput and
			// IndexOutput. LinkPortsWithMacroInputOutput uses the same ordering, so the nth port
			// lines up with the nth node.
			var buildDirector = new MacroBlocksDirector(ElementBuilder.Instance,
													  CreateInputDescriptors(macro.ActiveLayer.Nodes),
													  CreateOutputDescriptors(macro.ActiveLayer.Nodes));
	        return new ElementMacro(macro, buildDirector);
		}

        internal override void BuildElement(ElementBaseDirector director)
        {
            // The base call creates the ports, and linking needs them to exist, so the order
            // cannot be swapped.
            base.BuildElement(director);
            LinkPortsWithMacroInputOutput();
		}

        // Связывает выходные и входные порты для подключения с макропрограммой
        private void LinkPortsWithMacroInputOutput()
        {
            // Port links are set only for a live Macro. Obsolete and missing documents leave the
            // port ids unchanged.
            if (!(MacroDocument is Macro macro))
                return;

            // The nth output port by Id receives the UniqueId of the nth MacroOutput by
            // IndexOutput. For example, outputs with indexes 0 and 1 go to the lowest and
            // next-lowest port Id. If the macro has more outputs than ports, the list indexer
            // throws ArgumentOutOfRangeException.
            var portsOutput = Ports.Nodes.OfType<PortConnection>()
                .Where(item => item.TypePort == PortType.Output).OrderBy(item => item.Id).ToList();

            int index = 0;
            foreach (MacroOutput macroOutput in macro.ActiveLayer.Nodes.OfType<MacroOutput>().OrderBy(item => item.IndexOutput))
                portsOutput[index++].UniqueIdElement = macroOutput.UniqueId;

            var portsInput = Ports.Nodes.OfType<PortConnection>().Where(item => item.TypePort == PortType.Input).OrderBy(item => item.Id).ToList();
            index = 0;
            foreach (MacroInput macroInput in macro.ActiveLayer.Nodes.OfType<MacroInput>().OrderBy(item => item.IndexInput))
                portsInput[index++].UniqueIdElement = macroInput.UniqueId;
        }

		/// <summary>
		/// Возвращает все дочерние макроэлементы
		/// </summary>
		/// <returns></returns>
		internal IEnumerable<ElementMacro> GetChildElementMacros()
		{
			// Walks nested macros depth-first: each direct child macro is yielded first, then all
			// of its descendants.
			foreach (ElementMacro element in MacroDocument.GetActiveLayerNodes().OfType<ElementMacro>())
			{
				yield return element;
				//Добавим его дочерние
				foreach (ElementMacro child in element.GetChildElementMacros())
					yield return child;
			}
		}

		/// <summary>
		/// Resizing is refused with an exception for obsolete or missing documents. Callers such as
		/// OnTitleChanged let this exception propagate.
		/// </summary>
		internal override void Resize(float width, float height)
		{
			if (MacroDocument is ObsoleteMacro)
				throw new ObsoleteMacroException();

			if (MacroDocument is MissingMacro)
				throw new MissingMacroTemplateException();

			base.Resize(width, height);
		}

		#region Методы
		//Макропрограммы
		private void DrawLock()
		{
			// Adds a single "Lock" rectangle to the primitives, protected from resize and delete,
			// with no stroke and the lock image as fill. An existing primitive with that name
			// makes the method return without adding another.
			if (Primitives == null)
				throw new ArgumentException(Resources.PrimitiveCollectionNotDefined);

			// Получим размер основного прямоугольника
			var rect = GetMainPrimitiveWidth();

			var primitives = Primitives;

			// Если примитив существует
			if ((NRectanglePath)primitives.GetChildByName("Lock") != null)
				return;

			NPrimitiveModelCollection p1 = primitives;

			var rectPath = new NRectanglePath(rect.Width, rect.Height, LINE_LENGTH, LINE_LENGTH)
			{
				Name = "Lock",
				Protection = new NAbilities(AbilitiesMask.ResizeAndDeleteAbilities),
				ResizeInAggregate = ResizeInAggregate.OutsideAggregate
			};
			
		    ((NStyleableElement) rectPath).Style = new Connector.NMyStyle
		    {
		        DefaultStrokeStyle = NativeMethods.StrokeEmpty,
		        StrokeStyle = NativeMethods.StrokeEmpty,
		        FillStyle = ImageLockFillStyle
		    };

			p1.AddChild(rectPath);
		}

		protected override void OnTitleChanged()
		{
			// title_id must follow title before ports are relinked and the block is resized.
			title_id = title;

			// Relinks if any port still has no macro node id, for example when ports were built
			// before a live document was attached.
			if (Ports.Nodes.OfType<PortConnection>().Any(p => p.UniqueIdElement.Equals(Guid.Empty)))
				LinkPortsWithMacroInputOutput();

			// Resizing to the current size redraws the block. It throws for obsolete or missing
			// documents, so base.OnTitleChanged is then not reached.
			Resize(this.Width, this.Height);

			base.OnTitleChanged();
		}
		#endregion

		/// <summary>
		/// This is an iterator, so nothing runs until it is enumerated, and it yields at most one
		/// task. Enumerating it a second time yields nothing because of isDeserialized.
		/// </summary>
		public IEnumerable<Task> InitializeAfterDeserialization(IInitializeElementService initializeElement)
		{
			if (isDeserialized)
				yield break;
			isDeserialized = true;

			if (!initializeElement.ExistMacro(UniqueIdMacro))
			{
                // When the template does not exist, a MissingMacro placeholder is attached and no
                // task is produced.
                MacroDocument = new MissingMacro(this);
				yield break;
			}

			// The continuation runs on the caller's synchronization context. Enumeration must
			// therefore happen on a thread that has one, because
			// TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
			// when none is current.
			yield return initializeElement.CreateMacroInstanceWithChildren(UniqueIdMacro, this)
				.ContinueWith(t =>
				{
					// If the creation task faulted, reading Result rethrows its error wrapped in
					// an AggregateException.
					var macro = t.Result;
					if (_buildDirector == null || _buildDirector == EmptyElementDirector.Instance)
					{
						_buildDirector = new MacroBlocksDirector(ElementBuilder.Instance,
																	 CreateInputDescriptors(macro.ActiveLayer.Nodes),
																	 CreateOutputDescriptors(macro.ActiveLayer.Nodes));
					}

					// Fills the id only when none was stored. Streams without the field therefore
					// treat the current template as up to date.
					InitializeLastUpdatingId(this, macro);
					
					// The same id attaches the live macro; a different id wraps it as an
					// ObsoleteMacro.
					if(MacroLastUpdatingId.Equals(macro.IdLastUpdating))
					{
						MacroDocument = macro;

						// Only top-level elements, those without a Parent, take their description
						// and title from the macro metadata. Nested ones keep their own.
						if (Parent == null)
						{
							Descriptor = macro.MetaData.Description;
							Title = macro.MetaData.Name;
						}
					}
                    else
					{
						MacroDocument = new ObsoleteMacro(macro);
					}

					// Both steps read MacroDocument, so they must run after it is assigned.
					InitializeNestedElementProperties();

					InitializeConnectionToMacro();
				},
				TaskScheduler.FromCurrentSynchronizationContext());
		}

		// Запоминает идентификатор последнего обновления макропрограммы, если он еще не задан.
		internal static void InitializeLastUpdatingId(ElementMacro element, Macro macro)
		{
			// Leaves an already stored id untouched, which keeps the version captured when the
			// element was saved.
			if (!element._macroLastUpdatingId.HasValue)
				element._macroLastUpdatingId = macro.IdLastUpdating;
		}


		// Инициализирует значения в коллекции свойств элементов макропрограммы, копируя их с коллекции значений по умолчанию.
		private static void InitializePropertyItems(IList<ArrayProperty.PropertyItem> destPropertyItems, IList<object> defaultValues)
		{
			// The two lists are parallel by position, so their counts must be equal.
			if(defaultValues.Count != destPropertyItems.Count)
				throw new InvalidOperationException();

			for (var i = 0; i < destPropertyItems.Count; i++)
			{
				var propertyItem = destPropertyItems[i];
				// For a group item, the default value at the same index must also be a dictionary,
				// otherwise the cast throws. The recursion then pairs the sub-items with their
				// defaults by position.
				if (propertyItem.GetValue() is Dictionary<string, ArrayProperty.PropertyItem> internalProperties)
				{                    
					var internalDefaultValues = (Dictionary<string, ArrayProperty.PropertyItem>)defaultValues[i];
					InitializePropertyItems(internalProperties.Values.ToArray(), internalDefaultValues.Values.Select(item => item.DefaultValue).ToArray());
				}
				else
				{
					InitializePropertyItem(propertyItem, defaultValues[i]);
				}
			}
		}

        private static void InitializePropertyItem(BasePropertyItem propertyItem, object defaultValue)
        {
            // A null default or an item with no bound property leaves the current value as it is.
            if (defaultValue == null)
                return;

            if (propertyItem.BaseProperty == null)
                return; 

            propertyItem.SetValue(defaultValue);
        }

        // Инициализирует свойства вложенных элементов в коллекции
        internal void InitializeNestedElementProperties()
        {
            // Проверить, что для каждого вложенного свойства имеется связанный элемент
            // Если имеется, то присвоить найденный элемент его владельцем. Значение свойства копируется в
            // соответствующее свойство этого элемента
            // Если нет, то связанное свойство равно null и макропрограмма помечается устаревшей
            foreach (var item in listPropertyElements.Properties.InitializeNullNames().Values)
            {
                PropertyElement sourceProperty = item.BaseProperty;
                // The first GUID on the item's path names the inner element that owns the
                // property. GetChildPropertyElement resolves this element's own id to its own
                // property list.
                PropertyElement destinationProperty = GetChildPropertyElement(item.GetPathToRootElement().GetValue().First());
                // Cвойство не найдено
                if (destinationProperty == null)
                {
                    // The macro is marked obsolete only when neither the old binding nor a
                    // matching inner element exists. An item that still has an old binding but no
                    // target keeps that binding.
                    if (sourceProperty == null)
                    {
                        if (MacroDocument is Macro macro)
                            MacroDocument = new ObsoleteMacro(macro);
                    }
                    continue;
                }

                // Копируем значение и присваиваем свойство макропрограммы связываемому элементу (если элемент видимый)
                if (sourceProperty != null && sourceProperty.IsMacroPropertyVisibled(item.Name))
                {
                    CopyPropertyValues(item.Name, sourceProperty, destinationProperty);
                }

                // Rebinds the item to the found property, then resets the item to its default.
                item.BaseProperty = destinationProperty;
                // Установим значение по умолчанию у нового связанного элемента
                item.ResetValueToDefault();
            }
            
            try
            {
                // A ChildPropertyMacroException is rethrown with a message naming the parent, when
                // there is one, and this element, and the original is kept as the inner exception.
                // ReplaceMacroDocument catches this type.
                InitializePropertyItemValues();
            }
            catch (ChildPropertyMacroException exception)
	        {
				throw new ChildPropertyMacroException(Parent == null ? string.Format(Resources.ChildElementOfMacroNotFoundWithoutParent, this) : string.Format(Resources.ChildElementOfMacroNotFound, Parent.Title, this), exception);
	        }
		}

		// Копирует значения свойства from в свойство to.
		private static void CopyPropertyValues(string propertyName, PropertyElement from, PropertyElement to)
		{
            // Looks the property up by name on the runtime type of from and applies the same
            // PropertyInfo to to. A name the type does not have raises InvalidOperationException.
            var propertyInfo = from.GetType().GetProperty(propertyName); 
            if (propertyInfo == null)
                throw new InvalidOperationException();

            var fromObject = propertyInfo.GetValue(from, null);
			var fromObjectItems = fromObject as Dictionary<string, ArrayProperty.PropertyItem>; 
			// A group is merged key by key when the destination is also a group. In every other
			// case the whole value is assigned through the setter.
			if(fromObjectItems != null)
            {
				// Свойство - это группа других свойств, значение которых также нужно скопировать
				var toObject = propertyInfo.GetValue(@to, null) as Dictionary<string, ArrayProperty.PropertyItem>;
				if(toObject != null)
                {
					CopyPropertyValues(fromObjectItems, toObject);
					return;
                }
            }
            propertyInfo.SetValue(to, fromObject, null);
		}
        
		// Инициализирует значения в коллекции свойств элементов макропрограммы, копируя их с коллекции значений по умолчанию.
		internal void InitializePropertyItemValues()
		{
			// When the list's IsAddToMacroProperty flag is set, no values are initialized.
			if (listPropertyElements.IsAddToMacroProperty)
				return;

            foreach (var item in listPropertyElements.Properties.InitializeNullNames().Values)
            {
                if (item.BaseProperty == null)
                    continue;

                // Group items get per-sub-item defaults taken from the DefaultValue dictionary.
                // Plain items get their own DefaultValue.
                if (item.GetValue(item.Name) is Dictionary<string, ArrayProperty.PropertyItem> properties)
                {
                    // Свойство - это группа других свойств, значение которых также нужно проинициализировать
                    var defaultProperties = (Dictionary<string, ArrayProperty.PropertyItem>)item.DefaultValue;
                    if (defaultProperties != null)
                        InitializePropertyItems(properties.Values.ToArray(), defaultProperties.Values.Select(propertyItem => propertyItem.DefaultValue).ToArray());
                }
                else
                {
                    InitializePropertyItem(item, item.DefaultValue);
                }
            }

 		}

        internal void ReplaceMacroDocument(Macro newDocument)
        {
            var oldDocument = MacroDocument;
            // The comparison uses the outgoing document's IdLastUpdating, not this element's
            // stored id. For example, ids A and A attach the new document live, while A and B wrap
            // it as obsolete.
            if (oldDocument.IdLastUpdating.Equals(newDocument.IdLastUpdating))
            {
                MacroDocument = newDocument;

                if(Parent == null)
                {
                    Descriptor = newDocument.MetaData.Description;
                    Title = newDocument.MetaData.Name;
                }
            }
            else
            {
                MacroDocument = new ObsoleteMacro(newDocument);
            }

            try
            {
                InitializeNestedElementProperties();

                InitializeConnectionToMacro();

                (oldDocument as IDisposable)?.Dispose();
            }
            catch (ChildPropertyMacroException)
            {
                // If nested properties no longer match, the previous document is restored and the
                // items are bound to it again; the old one is disposed only after both
                // initializations succeed.
                MacroDocument = oldDocument;
                // If rebinding to the restored document also throws, that exception leaves the
                // method.
                InitializeNestedElementProperties();
                InitializeConnectionToMacro();
            }
        }

		/// <summary>
		/// Возвращает свойство элемента по его Id.
		/// </summary>
		/// <param name="parentElementUniqueId">Id элемента</param>
		/// <returns>Свойство элемента</returns>
		private PropertyElement GetChildPropertyElement(Guid parentElementUniqueId)
		{
            // A path that points at this element itself resolves to its own property list.
            // Otherwise the first active-layer node with the matching id is used, and the result
            // is null when there is no such node.
            if (Equals(UniqueId, parentElementUniqueId))
                return listPropertyElements;
			return ((Element)MacroDocument.GetActiveLayerNodes().FirstOrDefault(n => n.UniqueId.Equals(parentElementUniqueId)))?.Property;
        }

		///<summary>
		///Создает графическое отображение значения
		///</summary>
		///<param name="shapes">Коллекция в которую будут добавлены полученные графические объекты</param>
		///<param name="formatValue">Функция для перевода сигнала в текстовый вид</param>
		///<param name="serviceProvider">Предоставляет доступ к сервису синхронизации с поддерживающим процесс файлом и к схеме КСУ.</param>
		internal override void CreateValueShapes(NNodeList shapes, FormatValue formatValue, INServiceProvider serviceProvider)
		{
		    // Shapes are added only when port counts match the macro's input and output node
		    // counts. The index lambdas then map port n to the nth node in index order, so with
		    // two inputs, index 1 gives the second MacroInput by IndexInput.
		    var childNodes = MacroDocument.GetActiveLayerNodes().ToList();
		    var portConnections = Ports.Nodes.OfType<PortConnection>().ToList();
            var inputNodes = childNodes.OfType<MacroInput>().OrderBy(key => key.IndexInput).ToList();
		    if(portConnections.Count(item => item.TypePort == PortType.Input) != inputNodes.Count) 
				return;

		    var outputNodes = childNodes.OfType<MacroOutput>().OrderBy(key => key.IndexOutput).ToList();
		    if (portConnections.Count(item => item.TypePort == PortType.Output) != outputNodes.Count)  
				return;

		    shapes.AddRange(CreateValueShapes(formatValue, serviceProvider, index => inputNodes[index].UniqueId, 
				index => outputNodes[index].UniqueId).ToArray());
		}


		#region Методы, вызываемые после вставки элемента в схему

		public async override Task OnInsertedElement(IInitializeElementService initializeElementService)
		{
			// Base insertion finishes first. The warning collector is then cleared so only
			// warnings from generating this macro are reported.
			await base.OnInsertedElement(initializeElementService).WithAggregatedExceptions();

			try
			{
				WarningCollector.Clear();

				await GenerateMacroDocument(initializeElementService).WithAggregatedExceptions();

				string s = WarningCollector.Get(Environment.NewLine).FromHtml();
				// With no warnings, the document is flagged to rebuild its program and the
				// property grid is refreshed. Warnings are shown with an exclamation image, and an
				// AggregateException is shown as an error using its innermost message.
				if(string.IsNullOrEmpty(s))
				{
					// Вставка макроэлемента в схему не привела к ошибкам
					var document = Document as DrawingDocument;
					document?.SetNeedUpdateProgram();
					Property.Refresh();
				}
				else
				{
	                // Макроэлемент не был вставлен в возникла ошибка
	                var msg = string.Format(Resources.ElementInsertError, this) + "<br/><br/>" + s;  
					ShowMessage(msg, OwenSystemImages.Exclamation);
				}
			}
			catch (AggregateException exception)
			{
                // Возникла ошибка при создании макроэлемента.
                var msg = string.Format(Resources.ElementInsertError, this) + "<br/><br/>" + exception.Flatten().GetBaseException().Message;     
                ShowMessage(msg, OwenSystemImages.Error);
            }
		}

		private void ShowMessage(string msg, Image image)
		{
			// The message box is owned by the parent window of the main drawing view.
			MessageBoxEx.Show(msg, Brand.Current.AppTitle, System.Windows.Forms.MessageBoxButtons.OK, image, Drawing.GetMainView().Parent);
		} 
		
		/// <summary>
		/// Создает активный слой макропрограммы вставленного макроэлемента.
		/// </summary>
		/// <param name="initializeElementService"></param>
		/// <exception cref="InvalidOperationException"></exception>
		private async Task GenerateMacroDocument(IInitializeElementService initializeElementService)
		{
			// The element must already belong to a document; otherwise InvalidOperationException
			// is thrown.
			if (Document == null )
				throw new InvalidOperationException(Resources.UnattachedMacroElement);

			if (!initializeElementService.ExistMacro(UniqueIdMacro))
				throw new InvalidOperationException(string.Format(Resources.MacroTemplateNotFound, Title));

            var macro = await initializeElementService.CreateMacroInstanceWithChildren(UniqueIdMacro, this).WithAggregatedExceptions();
			if(macro == null)
				throw new InvalidOperationException();

			// On a version mismatch the document is wrapped as obsolete and the method returns
			// early. No property list or IO connections are created in that case.
			if (!MacroLastUpdatingId.Equals(macro.IdLastUpdating))
            {
                _macroDocument.Value = new ObsoleteMacro(macro);
                return;
            }

            _macroDocument.Value = macro;
	        // Storing the id explicitly keeps it even if the document is later replaced by an
	        // obsolete or missing one.
	        MacroLastUpdatingId = macro.IdLastUpdating;

			// The property list is built before the IO nodes are pointed at this element.
			CreateListProperty();

            InitializeConnectionToMacro();
		}

		/// <summary>
		/// Создает список свойств элементов для вставленного макроэлемента.
		/// </summary>
		private void CreateListProperty()
		{
            // The list can still be null after construction with the parameterless constructor.
            if (listPropertyElements == null)
                listPropertyElements = new ArrayProperty(this);    

            // Выход, если макроэлемент уже имеет список свойств
            if (listPropertyElements.Properties.Any())
				return;

			// Добавляем доп. свойства - привязанный элемент и доступность выполнения.
			listPropertyElements.AddOwnerProperty();

			if (!(MacroDocument is Macro macro))
				return;

            // Добавляем список свойств только от тех элементов макропрограммы,
            // чье свойство отражено на уровне макроэлемента. Для каждого свойства элемента проверем результат
            // функции IsMacroPropertyVisibled, чтобы получить свойства, подлежащие отображению.
            // Добавляем свойства из всех элементов макропрограммы.
            foreach (Element element in macro.ActiveLayer.Children(new NOrFilter(new NFilter[] { new NInstanceOfTypeFilter(typeof(ElementBlock)),
				new NInstanceOfTypeFilter(typeof(ElementVariable)) })))
			{
				var property = element.Property;
				if (!property.IsAddToMacroProperty) 
                    continue;

                // На макроуровне не должно быть видно родительских и единственных для макропрограммы свойств,
                // поэтому ElementProperties.GetVisibledElementMacroProperties возвращает только видимые на уровне элемента свойства,
                // подлежащие показу.
			    foreach (var propertyInfo in property.GetVisibledElementMacroProperties())
			    {
			        var value = propertyInfo.GetValue(property, null);
			        // Each item records the property name, the path to its inner element and its
			        // current value. InitializeNestedElementProperties later uses that path to
			        // rebind the item.
			        var imitatedProperty = new ArrayProperty.PropertyItem(propertyInfo.Name, element.GetPathToRootElement(), value)
			        { BaseProperty = property };

			        // Добавляем все свойства (даже одинакового типа), т.к. свойства могут иметь одинаковые имена, но разные значения
			        // пользователю все время показывается только одно свойство, а остальные скрываются.
			        // При переключении на другое свойство его значения подставляются в качестве значений видимого пользователю свойства.
			        InitilizeProperty(imitatedProperty);
			        listPropertyElements.AddProperty(propertyInfo.Name, imitatedProperty);
			    }
			}
		}
        
        // Инициализирует свойства элементов макропрограммы.
		void InitilizeProperty(ArrayProperty.PropertyItem property)
		{
		    // Leaf items are reset to default. For groups the recursion descends into the
		    // sub-items, and the group item itself is not reset.
		    var properties = property.GetValue() as IDictionary<string, ArrayProperty.PropertyItem>;
		    if (properties is null)
		    {
		        property.ResetValueToDefault();
		        return;
		    }

		    foreach (var subProperty in properties.Values)
		        InitilizeProperty(subProperty);
        }

		private void InitializeConnectionToMacro()
		{
			// A null Drawing means the element is not placed yet, so nothing is connected. A
			// Drawing of another type makes this cast throw.
			var document = (DrawingDocument)Drawing;
			if (document == null)
				return;

			Guid id = this.UniqueId;

			// Every IMacroIO node inside the macro is pointed at the host's active layer and at
			// this element's id.
			foreach (IMacroIO macroIO in MacroDocument.GetActiveLayerNodes().OfType<IMacroIO>())
			{
				macroIO.DocumentLayer = document.ActiveLayer;
				macroIO.UniqueIdParentElement = id;
			}
        }
        #endregion
        
        protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler compiler, ISynchronizationContext context)
        {

        }

        internal override Element GetElementFromPort(PortConnection portNext, IDrawingDocumentRepository drawingDocumentRepo)
        {
            // An invalid property list stops compilation with a hard error that carries a command
            // to scroll to this element.
            if (!listPropertyElements.Validate())
            {
                var command = new ScrollToElementCommand(this);
                throw new CompilerException(string.Format(Resources.String146, command.GetHashCode()), new[] { this }, ClassError.Hard, new [] { command });
            }

            // Если тип вывода - вход
            if (portNext.TypePort == PortType.Input)
				return this;

			// Output ports resolve through the macro. The macro must be known to the repository
			// and attached as a live Macro, not an obsolete or missing one.
			if (!drawingDocumentRepo.ContainsMacro(UniqueIdMacro))
                throw new CompilerException(Resources.String145, new[] { this });
	        if (!(MacroDocument is Macro document))
                throw new CompilerException(Resources.MacroNotDefined, new[] { this });

            // The port's UniqueIdElement, set by LinkPortsWithMacroInputOutput, identifies the
            // MacroOutput node. If no node has that id, a compiler error names the macro document.
            var output = (MacroOutput)document.ActiveLayer.GetChildFromUniqueId(portNext.UniqueIdElement);
            return output ?? throw new CompilerException(string.Format(Resources.MacroOutputNotFound, document.DocumentName), new[] { this });
        }

        protected override void Dispose(bool disposing)
        {
            // Only a live Macro is disposed here; obsolete and missing documents are not.
            if (disposing)
            {
                (MacroDocument as Macro)?.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override internal void SaveElementState(StateMemento memento)
        {
            base.SaveElementState(memento);

            // Pushed after the base state. Since the stack is last-in first-out, LoadElementState
            // must pop this value before calling the base.
            memento.Values.Push(_macroDocument.Value);
        }

        protected override internal void LoadElementState(StateMemento memento)
        {
            //Проверим, является ли объектом документа в памяти макропрограмма
            if (memento.Values.Peek() is IMacroDocument)
                _macroDocument.Value = memento.Values.Pop();

            base.LoadElementState(memento);
        }

        #region Копирование свойств, отражаемых на макроуровне
        // Копирует пользовательские свойства макроэлемента "elementMacro" в этот макроэлемент.
        public void CopyProperties(ElementMacro elementMacro)
		{

			// Each source item is matched by name and by CompareNestedPath. SingleOrDefault throws
			// if more than one item matches, and no match gives a default pair whose null Key
			// skips the item.
			listPropertyElements.IsAddToMacroProperty = elementMacro.listPropertyElements.IsAddToMacroProperty;
			var properties = listPropertyElements.Properties;
			foreach (var keyValuePair in elementMacro.listPropertyElements.Properties)
			{
				var oldPropertyPath = keyValuePair.Value.GetPathToRootElement();
				var oldPropertyName = keyValuePair.Value.Name;
				var property = properties.SingleOrDefault(prop =>
					string.Equals(prop.Value.Name, oldPropertyName) && CompareNestedPath(prop.Value.GetPathToRootElement(), oldPropertyPath));

                if (property.Key == null) 
                    continue;

				var elementMacroValue = keyValuePair.Value.GetValue(keyValuePair.Value.Name);
				// Merges groups sub-item by sub-item when both sides are groups; otherwise the
				// whole value is set.
				if (elementMacroValue is Dictionary<string, ArrayProperty.PropertyItem> && 
                    property.Value.GetValue(keyValuePair.Value.Name) is Dictionary<string, ArrayProperty.PropertyItem> item)
				{
					// Свойство - это группа других свойств, значение которых также нужно скопировать
					CopyPropertyValues((Dictionary<string, ArrayProperty.PropertyItem>)elementMacroValue, item);
				}
				else
				{
					property.Value.SetValue(elementMacroValue);
				}
			}
		}
        
        // Копирует значения свойств.
		private static void CopyPropertyValues(Dictionary<string, ArrayProperty.PropertyItem> @from, IDictionary<string, ArrayProperty.PropertyItem> to)
		{
			// Walks the source keys. When both sides hold a group for a key, the copy recurses;
			// otherwise the value is set if the key exists in to. Keys missing from to are
			// ignored.
			foreach(var pair in @from)
            {
                var fromObject = pair.Value.GetValue(pair.Value.Name);
                if (fromObject is Dictionary<string, ArrayProperty.PropertyItem> subItems &&
                    to.TryGetValue(pair.Key, out var destPair))
                {
                    var item = destPair.GetValue(pair.Value.Name) as Dictionary<string, ArrayProperty.PropertyItem>; 
                    if (item != null)
                    {
						// Свойство - это группа других свойств, значение которых тоже нужно скопировать
						CopyPropertyValues(subItems, item);
                        continue;
                    }                    
                }
                if (to.TryGetValue(pair.Key, out var last))
                    last.SetValue(fromObject);
            }
		}        

		// Возвращает true, если path1 и path2 приводят к одному и тому же элементу.
		private static bool CompareNestedPath(NestedElementPath path1, NestedElementPath path2)
		{
			var path1Length = path1.GetPathLength();
			var path2Length = path2.GetPathLength();
			// && binds tighter than ||, so this returns true when both paths have length 1, or
			// otherwise when HasSameParentGuid holds. For example, lengths 1 and 1 match
			// regardless of GUIDs, while lengths 2 and 2 depend on HasSameParentGuid.
			return path1Length == path2Length && path1Length == 1 || path1.HasSameParentGuid(path2);
        }
		#endregion

		public override void AddIdentificatorToCollection()
        {
            // Elements with a missing macro are not added to the identifier collection.
            if (MacroDocument is MissingMacro) return;
            base.AddIdentificatorToCollection();

        }

        private static IEnumerable<InputDescription> CreateInputDescriptors(IEnumerable<INNode> nodes) =>
                nodes.OfType<MacroInput>().OrderBy(key => key.IndexInput)
					.Select(item =>
					{
						// The input name comes from NameInput, or from Title when the node has no
						// property, and the line type comes from the node's first port. The
						// sequence is deferred, so nodes are read only when it is enumerated.
						var propertyMacroInput = (MacroInput.PropertyMacroInput)item.Property;
						var port = (PortConnection)item.Ports.GetChildAt(0);
						return new InputDescription(propertyMacroInput != null ? propertyMacroInput.NameInput : item.Title,
																		  port.TypeLine, true, null, false);
					});


        private static IEnumerable<Tuple<string, VariableType>> CreateOutputDescriptors(IEnumerable<INNode> nodes) =>
            nodes.OfType<MacroOutput>().OrderBy(key => key.IndexOutput)
                .Select(macroOutput =>
				{
					// Mirrors the input descriptors: the name comes from NameOutput or Title, and
					// the line type from the first port, in IndexOutput order.
					var propertyMacroOutput = (MacroOutput.PropertyMacroOutput)macroOutput.Property;
					var portOutput = (PortConnection)macroOutput.Ports.GetChildAt(0);
					return new Tuple<string, VariableType>(
											propertyMacroOutput != null ? propertyMacroOutput.NameOutput : macroOutput.Title,
											portOutput.TypeLine);
                });
	}
}
