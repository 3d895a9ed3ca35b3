/*
 * Abstract base for function-block shapes on a scheme diagram: it builds and rebuilds its drawing
 * primitives and ports through a build director, compiles itself into a program, and shows
 * simulation and online-debug values in small value shapes over its pins. A constructor or
 * snapshot fills the fields, Initialize or InitializeBySnapshot then creates ports and primitives,
 * and Resize rebuilds them while reattaching connector plugs by port index. Linked elements are
 * kept in a list that each side mirrors. Selection, highlighting and refresh are handed to a
 * replaceable state object. The nested PropertyElement holds the comment, the macro display
 * overrides and a back reference to the owning element.
 */
using Nevron;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using AQteck.MessageBox;
using ProgramRelayFBD;
using Nevron.Filters;
using System.Collections.Generic;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD;
using Nevron.Collections;
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.Compiling;
using Owen.Compiling.OnlineDebugging;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.States;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD;
using AQteck.MessageBox;
using ProgramRelayFBD.DomainLayer.Events;
using Owen.General;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.States;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Представляет базовый класс для элементов библиотеки функциональных блоков
    /// </summary>
    [Serializable]
	public abstract class Element : NCompositeShape, IDisposable, ILibraryElement, IEquatable<ItemElements>, IBuildingElement, IMementoOriginator, IContextMenuContainer, ISelectionStyleableElement, ISelectableElement, IDebuggingElement, ISearchableElement, INUniquelyIdentifiable
	{
        /// <summary>
        /// Base handling runs first, then the mouse service handles the double-click with the view.
        /// The service field starts as EmptyMouseActionService.Instance and its setter rejects
        /// null, so this call always has a target.
        /// </summary>
        public override void OnDoubleClick(NViewEventArgs e)
        {
            base.OnDoubleClick(e);
            _mouseEventService.HandleDoubleClick(this, e.View);
        }

        /// <summary>
        /// Same order as the double-click handler: base handling first, then the mouse service gets
        /// the raw event arguments.
        /// </summary>
        public override void OnMouseDown(NMouseEventArgs e)
        {
            base.OnMouseDown(e);
            _mouseEventService.HandleMouseDown(e);
        }

        internal const float WIDTH_IO = 10.0f;
		internal const float MacroPlugWidth = 30.0f;
        internal const float LINE_LENGTH = 2.5f;
        /// <summary>
        /// GetTitlePrimitive looks up the title text primitive under this name first, and falls
        /// back to another name if it is not found.
        /// </summary>
        internal const string NameTitlePrimitive = "textTitle";
        internal const string NameIdentificatorPrimitive = "textIdentificator";
        #region Свойства

        /// <summary>
        /// Состояние элемента
        /// </summary>
        internal BaseElementState State => _state;

        /// <summary>
        /// The state is not serialized. The parameterless constructor, CreateNonSerializedObjects
        /// and OnDeserialized each reset it to DefaultElementState.Instance, so every state call
        /// below has an object to use after those paths.
        /// </summary>
        [NonSerialized]
        private BaseElementState _state;

        /// <summary>
        /// Верхняя левая точка положения на схеме
        /// </summary>
        protected NPointF pointTopLeft;

		/// <summary>
		/// Размер блока
		/// </summary>
		protected NSizeF sizeElement;

		/// <summary>
		/// Окно-свойства элемента
		/// </summary>
		protected PropertyElement property;

		/// <summary>
		/// Уникальный идентификатор
		/// </summary>
		protected int identificator;

		/// <summary>
		/// Размер шрифта заголовка
		/// </summary>
		protected int sizeFontTitle;

	    /// <summary>
	    /// Set by Dispose(bool), so the property is disposed at most once per element.
	    /// </summary>
	    [NonSerialized] private bool disposed;

        /// <summary>
        /// The containing element, set once through Parent. GetParentElementsToRoot and
        /// GetRootElement walk this chain. It is not serialized.
        /// </summary>
        [NonSerialized] 
        private Element parent;

        /// <summary>
        /// Получает или задает объект, взаимодействующий с элементом, на мышиные события, связанные с элементом.
        /// </summary>
        public IElementMouseActionService MouseActionService
        {
            get { return _mouseEventService; }
            set
            {
                // Rejecting null keeps the rule that the mouse handlers always have a service to
                // call.
                if (value == null) throw new ArgumentNullException(nameof(value));
                _mouseEventService = value;
            }
        }

        [NonSerialized]
        private IElementMouseActionService _mouseEventService = EmptyMouseActionService.Instance;

        /// <summary>
        /// The director that produces primitives and ports. BuildElement, BuildElementFromSnapshot
        /// and Resize all pass it on, and the constructors refuse a null one.
        /// </summary>
        protected ElementBaseDirector _buildDirector;

        [NonSerialized]
        protected BaseDisconnectBehavior _disconnectBehavior;

        internal NSizeF DesiredSize => sizeElement;
        internal NPointF TopLeft => pointTopLeft;

		internal bool IsInvertOutput => isInvertOutput;

	    /// <summary>
	    /// The filter is created on first access and cached in a static field, with no locking
	    /// around the creation.
	    /// </summary>
	    internal static NInstanceOfTypeFilter FilterOfElement
            => filterOfElement ?? (filterOfElement = new NInstanceOfTypeFilter(typeof(Element)));
        internal Element Parent
        {
            get { return parent; }
            set
            {
                // Parent can only be assigned while it is still null. A second assignment throws
                // InvalidOperationException, even when it passes the same element.
                if (parent != null) throw new InvalidOperationException();
                parent = value;
            }
        }

        internal List<ShapeValue> InputsValueShapes => inputValueShapes;

        internal List<ShapeValue> OutputValueShapes => outputValueShapes;
        #endregion

        private static NInstanceOfTypeFilter filterOfElement;

        /// <summary>
        /// Each concrete block emits its own code here. The public Build method only forwards to
        /// it.
        /// </summary>
        protected abstract void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context);

        #region Варианты построений блоков

        /// <summary>
        /// Перестраивает блок построителем при текущем размере.
        /// </summary>
        internal void Resize()
        {
            // Rebuilds at the size already stored, for example after a property change alters the
            // layout.
            Resize(sizeElement.Width, sizeElement.Height);
        }

        /// <summary>
        /// Строит блок в зависимости от переданных параметров
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        internal virtual void Resize(float width, float height)
        {
           
            // The rebuild runs inside BeginInit/EndInit on the drawing. Connections are captured
            // before BuildElement removes every port, because the plugs would otherwise be left
            // with nothing to attach to.
            var doc = this.Drawing;
            doc.BeginInit();
            List<ValueTuple<int, NPlug, PortConnection>> connectors = GetConnections();
               
            // Bounds are first set to the model size at the current location, and that location is
            // saved so the rebuilt shape can be moved back to it.
            Bounds = new NRectangleF(Bounds.Location.X, Bounds.Location.Y, ModelWidth, ModelHeight);

	        NPointF savedLocation = Bounds.Location;
			sizeElement = new NSizeF(width, height);
            BuildElement(_buildDirector);
            UpdateModelBounds();

            // UpdateModelBounds can shift the shape, so the saved top-left is applied again
            // afterwards.
            Location = savedLocation;

            // Each saved plug is reattached to the new port at the same index. If the rebuilt
            // element has fewer ports than a saved index, this throws.
            RestoreConnections(connectors);
               
            doc.EndInit();
        }
        #endregion

        /// <summary>
        /// Инициализирует блок
        /// </summary>
        /// <param name="title">Наименование блока</param>
        /// <param name="buildDirector">Мастер сборки</param>
        /// <param name="isInvertOutput">Должно ли быть инвертированное выходное окно</param>
        /// <param name="pointTopLeft">Левый верхний угол блока</param>
        /// <param name="type">Тип функционального блока</param>
        protected Element(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft,
                          bool isInvertOutput, FB type)
            : this(pointTopLeft, buildDirector, isInvertOutput, type)
        {
            // The chained constructor has already set position, director, inversion and block
            // type. Only the title is added here.
            this.title = title;
        }

        protected Element()
        {
            // Every constructor path goes through here, so a new element starts in the default
            // state.
            _state = DefaultElementState.Instance;
        }

        /// <summary>
        /// Инициализирует блок
        /// </summary>
        /// <param name="buildDirector">Мастер сборки</param>
        /// <param name="isInvertOutput">Должно ли быть инвертированное выходное окно</param>
        /// <param name="pointTopLeft">Левый верхний угол блока</param>
        /// <param name="type">Тип функционального блока</param>
		protected Element(NPointF pointTopLeft, ElementBaseDirector buildDirector,
            bool isInvertOutput, FB type)
            : this()
		{
            this.pointTopLeft = pointTopLeft;
            // A missing director is rejected at once, because every later build step needs it.
            _buildDirector = buildDirector ?? throw new ArgumentNullException(nameof(buildDirector));
			this.isInvertOutput = isInvertOutput;
            this.typeFB = type;
		}

		protected Element(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
            : this()
		{
            // Writes snapshot.UniqueId into a non-public instance field of NDiagramElement that is
            // found by name. If the field cannot be found, construction stops with
            // InvalidOperationException.
            var field = typeof(NDiagramElement).GetField("l1l11lIIlI", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field == null) throw new InvalidOperationException();
            field.SetValue(this, snapshot.UniqueId);

			this.title = snapshot.Title;
			// The position is left empty here and is not taken from the snapshot in this
			// constructor.
			pointTopLeft = NPointF.Empty;
            _buildDirector = buildDirector ?? throw new ArgumentNullException(nameof(buildDirector));
			this.isInvertOutput = snapshot.IsInvertOutput;
			this.typeFB = snapshot.FbType;
			this.descriptor = snapshot.Descriptor;

            // A deferred event carrying the id and z-order is raised only when the snapshot's
            // ZOrder is zero or more. Negative values raise nothing.
            if (snapshot.ZOrder >= 0)
                DomainEvents.RaiseWithDeferredCreation(() => new NodeZOrderDiscoveredEvent(snapshot.UniqueId, snapshot.ZOrder));
		}

        public ElementSnapshot CreateElementSnapshot()
        {
            // When no property object exists, the snapshot gets a null comment, an empty override
            // list and false for the add-to-macro flag. The font size is read from the title
            // primitive's text style.
            var property = this.Property;
            return ElementSnapshot.FromPorts(
                ports: Ports,
                uniqueId: this.UniqueId, 
                title: title,
                location: Bounds.Location,
                descriptor: descriptor, 
                isInvertOutput: isInvertOutput, 
                sizeFontTitle: this.GetTitlePrimitive().Style.TextStyle.FontStyle.EmSize.Value, 
                comment: (string)property?.Comment.Value,
                displayNameOverrides: property?.ListDisplayNameProperties ?? Enumerable.Empty<ListPropertiesControl.Item>(),
                fbType: typeFB,
                primitives: this.Primitives.Nodes.Cast<NPrimitiveModel>(),
                addToMacro: property?.IsAddToMacroProperty ?? false,
                zOrder: this.ZOrder);
        }

		public string Title
		{
			get { return title; }
			set
			{
				// Comparison uses the current culture. Assigning an equal string returns early, so
				// OnTitleChanged runs only on a real change.
				if (string.Equals(title, value, StringComparison.CurrentCulture))
					return;

				title = value;
				OnTitleChanged();
			}
		}

        public object GetSelectableElementProperty()
        {
            // Returns null when the element forbids editing. Otherwise it returns whatever
            // GetProperties supplies, by default the Property object.
            if (!CanEditElementProperty())
                return null;

            return GetProperties();
        }

        public void ApplyEvent(DomainEvent ev)
        {
            // Binding is dynamic, so the When overload matching the event's runtime type is
            // chosen, for example ElementTitleChangedEvent. An event type with no matching
            // overload fails at runtime binding.
            When((dynamic)ev);
        }

        internal IEnumerable<ElementMacro> GetParentElementsToRoot()
        {
            // Yields the nearest parent first and the outermost last. Every parent is cast to
            // ElementMacro, so a parent of another type throws InvalidCastException.
            Element tmp = parent;
            while (tmp != null)
            {
                yield return (ElementMacro)tmp;
                tmp = tmp.parent;
            }
        }

        public string ToFullPathString()
        {
            // Parents are joined nearest-first. For an element titled A inside macro M2, which
            // sits inside M1, the result is "M2.M1 -> A". A top-level element gives " -> A".
            return string.Join(".", GetParentElementsToRoot().Select(item => item.ToString())) + " -> " + this.ToString();
        }

        internal NestedElementPath GetPathToRootElement()
        {
            // The id sequence starts with this element and then runs outward through each parent
            // to the outermost one.
            return new NestedElementPath(Enumerable.Repeat(this, 1).Concat(GetParentElementsToRoot())
                .Select(item => item.UniqueId));
        }

        internal virtual string GetStyleName()
		{
			// The fallback style sheet name. OnInsertedElement applies whatever this returns, so
			// subclasses override it to get their own look.
			return "QUESTION";
		}

	    internal Element GetRootElement()
		{
			// A top-level element returns null, not itself. Only nested elements return the
			// outermost ancestor.
			if (this.parent == null)
			{
				return null;
			}
			else
			{
				var parentElement = this;
				while (parentElement.parent != null) parentElement = parentElement.parent;
				return parentElement;
			}
		}

		public override object Clone()
		{
            // The copy gets its own list holding the same linked elements, so linking or unlinking
            // the copy later leaves the original's list unchanged.
            Element el = (Element)base.Clone();

            el.listConnectElement = new List<Element>(listConnectElement);

			// Проблема с клонированием контекстного меню
			var property = el.Property;
		    if (property != null)
		    {
		        // Points the copy's property object back at the copy.
		        property.ParentElement = el;
		    }

			return el;
		}

        public virtual IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // The base context menu has only the delete command. Subclasses can yield more.
            yield return contextMenuCommandFactory.CreateDeleteCommand();
        }

        public override void CreateNonSerializedObjects()
        {
            base.CreateNonSerializedObjects();

            // After base recreation, the state is reset and the value-shape lists are recreated if
            // missing, because neither is serialized.
            _state = DefaultElementState.Instance;

            if (inputValueShapes == null)
				inputValueShapes = new List<ShapeValue>();
			if (outputValueShapes == null)
				outputValueShapes = new List<ShapeValue>();
        }

        internal void Initialize(NInteractivityStyle interactivityStyle = null)
        {
            // The order matters: interaction is turned off, the given interactivity style or a
            // clone of the empty one is applied, routing obstacles are disabled, and the optional
            // IElementInitializator hook runs before ports and primitives are built.
            this.InteractionStyle = new NInteractionStyle(InteractionStyleMask.None);
            this.Style.InteractivityStyle = interactivityStyle ?? (NInteractivityStyle)NativeMethods.InteractivityEmptyStyle.Clone();
	        this.RouteObstacleType = RouteObstacleType.None;
		    var initializator = this as IElementInitializator;
			  initializator?.InitializeElement();

            // Ports are created before BuildElement, which then replaces their children with the
            // director's ports. Bounds and protection are computed last, from the built geometry.
            CreateShapeElements(ShapeElementsMask.Ports);
            BuildElement(_buildDirector);

            UpdateModelBounds();
            Protection = GetProtection();
		}

        protected internal void InitializeBySnapshot(ElementSnapshot snapshot, NInteractivityStyle interactivityStyle = null)
        {
            // Same preparation as Initialize, but the IElementInitializator hook is not run and
            // the director builds from the snapshot.
            this.InteractionStyle = new NInteractionStyle(InteractionStyleMask.None);
            this.Style.InteractivityStyle = interactivityStyle ?? (NInteractivityStyle)NativeMethods.InteractivityEmptyStyle.Clone();
	        this.RouteObstacleType = RouteObstacleType.None;

            CreateShapeElements(ShapeElementsMask.Ports);

            BuildElementFromSnapshot(snapshot, _buildDirector);

            UpdateModelBounds();
            Protection = GetProtection();
        }

	    internal virtual void BuildElement(ElementBaseDirector buildDirector)
		{
            // Rebuilding clears everything the previous build made. Old primitives that are
            // IDisposable are collected before removal and disposed after it.
            if (buildDirector == null) throw new ArgumentNullException(nameof(buildDirector));

            var parentElements = Primitives;

            var previouslyCreatedElements = parentElements.Nodes.OfType<IDisposable>().ToArray();
            parentElements.RemoveAllChildren();
            foreach (var obj in previouslyCreatedElements)
                obj.Dispose();

			// The director produces the new primitives for this element in the order they are
			// added.
			foreach (var primitive in buildDirector.Build(this))
			{
				parentElements.AddChild(primitive);
			}
			var ports = this.Ports;
			// All ports are replaced with the director's set. Connectors on the old ports are lost
			// unless the caller saved them first, as Resize does.
			ports.RemoveAllChildren();
			foreach (var port in buildDirector.GetPorts())
			{
				ports.AddChild(port);
			}
		}

        private void BuildElementFromSnapshot(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
        {
            // Mirrors BuildElement, except that primitives come from BuildFromSnapshot while ports
            // still come from the director's GetPorts.
            if (buildDirector == null) throw new ArgumentNullException(nameof(buildDirector));

            var parentElements = Primitives;

            var previouslyCreatedElements = parentElements.Nodes.OfType<IDisposable>().ToArray();
            parentElements.RemoveAllChildren();
            foreach (var obj in previouslyCreatedElements)
                obj.Dispose();

            foreach (var primitive in buildDirector.BuildFromSnapshot(snapshot))
            {
                parentElements.AddChild(primitive);
            }
            var ports = this.Ports;
            ports.RemoveAllChildren();
            foreach (var port in buildDirector.GetPorts())
            {
                ports.AddChild(port);
            }
        }
        #region Привязка

        [NonSerialized]
        protected string groupName = "";

        public string GroupName => groupName;

        #endregion

        /// <summary>
        /// Возвращает набор защищённых возможностей элемента
        /// </summary>
        /// <returns></returns>
        internal virtual NAbilities GetProtection()
        {
            // By default only the print ability is placed under protection. Subclasses can widen
            // the mask.
            return new NAbilities(AbilitiesMask.Print);
        }

        #region Режим симуляции

        /// <summary>
        /// Возвращает входные порты элемента, участвующие в анализе
        /// </summary>
        internal virtual IEnumerable<PortConnection> GetAnalyzingInputPorts(DataCompiler dataCompiler)
        {
            // With no port container, nothing is yielded. Otherwise each input port is yielded in
            // container order.
            if (Ports == null)
                yield break;

            foreach (var item in Ports.Nodes.OfType<PortConnection>().Where(item => item.TypePort == PortType.Input))
            {
                yield return item;
            }
        }


        /// <summary>
        /// Добавляет фигуры значений в переданный список
        /// </summary>
        internal virtual void CreateValueShapes(NNodeList shapes, ProgramRelayFBD.DomainLayer.Simulation.FormatValue formatValue, INServiceProvider serviceProvider)
		{
            // ToArray runs the lazy iterator. Its side effects, adding each shape to the input and
            // output lists, only happen while it is enumerated.
            shapes.AddRange(CreateValueShapes(formatValue, serviceProvider).ToArray());
		}

        protected ShapeValue CreatePinShape(NRectangleF rect, System.Drawing.Color textColor, VariableType typeValue,
            FormatValue formatValue, INServiceProvider serviceProvider)
        {
            // Both services must be registered. A missing bounds calculator or background service
            // throws InvalidOperationException before any shape is made.
            if (serviceProvider == null) throw new ArgumentNullException(nameof(serviceProvider));

            var calculator =
                (ICalculateShapeBoundsService)serviceProvider.GetServiceOfType(typeof(ICalculateShapeBoundsService))
                    ?? throw new InvalidOperationException();

            var converter =
                (IValueShapeBackgroundService)serviceProvider.GetServiceOfType(typeof(IValueShapeBackgroundService))
                    ?? throw new InvalidOperationException();

            return new ShapeValue(rect, textColor, typeValue, formatValue, calculator, converter);
        }

        /// <summary>
        /// Создает фигуры значений для контактов элемента
        /// </summary>
        protected IEnumerable<INNode> CreateValueShapes(FormatValue formatValue, INServiceProvider serviceProvider,
            Func<int, Guid> inputIdSelector = null, Func<int, Guid> outputIdSelector = null)
        {
            // Ports are visited in ascending Id order. A port whose anchor is not an NMyLinePath
            // primitive is skipped and advances neither index.
            var primitives = Primitives;
            int inputIndex = 0;
            int outputIndex = 0;

            foreach (var port in Ports.Nodes.OfType<PortConnection>().OrderBy(key => key.Id))
            {
                var line = primitives.GetChildFromUniqueId(port.AnchorUniqueId) as NMyLinePath;
                if (line == null)
                    continue;

                // The value box sits on top of the pin line, 4 units high and as wide as the line.
                // For a line at (10, 20) with width 10, the rectangle is (10, 16, 10, 4).
                var rect = new NRectangleF(line.Location.X, line.Location.Y - 4f, line.Width, 4f);
                var shape = CreatePinShape(rect, Color.Black, port.TypeLine, formatValue, serviceProvider);
                shape.Name = line.Name;
                shape.Style.FillStyle = new NColorFillStyle(NativeMethods.backgroundColorDefault);
                // Shapes start hidden. Simulation and debugging make them visible once a value
                // arrives.
                shape.Visible = false;

                switch (port.TypePort)
                {
                    case PortType.Input:
                        shape.AlignmentValue = System.Windows.Forms.HorizontalAlignment.Right;
                        // The selector is called with a running count of input shapes. For the
                        // third input that has an anchor line, it gets 2. Outputs use their own
                        // count.
                        if (inputIdSelector != null)
                            shape.ElementId = inputIdSelector(inputIndex++);
                        // Shapes are appended to the lists, never cleared here. The simulation and
                        // debug code rely on list order matching port Id order.
                        inputValueShapes.Add(shape);
                        break;
                    case PortType.Output:
                        shape.AlignmentValue = System.Windows.Forms.HorizontalAlignment.Left;
                        if (outputIdSelector != null)
                            shape.ElementId = outputIdSelector(outputIndex++);
                        outputValueShapes.Add(shape);
                        break;
                }

                yield return shape;
            }
        }

		#endregion

		#region Макросы

        /// <summary>
        /// Возвращает список элементов, привязанных к элементу симуляции
        /// </summary>
        public IEnumerable GetElementsForAnalysis(DataCompiler data)
        {
            // Forwards to the virtual hook. The base hook yields nothing, so plain elements have
            // no extra elements to analyze.
            return GetLinkedElementsForAnalise(data);
        }

        protected virtual IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
        {
            yield break;
        }

        /// <summary>
        /// ширина, занимаемая элементом, для элементов макросов пин макроса не участвует в вычислениях ширины
        /// </summary>
        /// <returns></returns>
        protected NRectangleF GetMainPrimitiveWidth()
        {
            // Only non-line path primitives are counted, so macro pin lines do not widen the
            // result. The rectangles are joined, and Aggregate throws if there is no such
            // primitive.
            return
                Primitives.Nodes.Where(item=>!(item is NLinePath)).OfType<NPathPrimitive>().Select(item => item.Bounds).
                    Aggregate(NRectangleF.Union);
        }

        #endregion

        #region Свойства, функции
        /// <summary>
		/// Значение по умолчанию для параметра
		/// </summary>
		internal object DefaultValue
        {
            // A plain field accessor. The default value is a boxed integer 0.
            get { return defaultValue; }
            set { defaultValue = value; }
        }

		public virtual PropertyElement Property
        {
            // The setter only replaces the reference. It does not set the property's
            // ParentElement, which Clone and OnInsertedElement do.
            get { return property; }
            set { property = value; }
        }

        public static T GetProperty<T>(Element element) where T : PropertyElement
        {
            // Reads the field rather than the virtual Property. A missing property, or one of
            // another type, throws InvalidOperationException with the resource message.
            T function = element.property as T;

            if (function == null)
				throw new InvalidOperationException(Resources.ElementPropertyNotDefined);

			return function;
        }


        #endregion
		
		protected string title = string.Empty;
        protected string descriptor = string.Empty;
        /// <summary>
        /// Links are kept on both sides by LinkElements and UnlinkFromElement. The list is
        /// serialized and recreated in OnDeserialized if it loads as null.
        /// </summary>
        private List<Element> listConnectElement = new List<Element>();

        /// <summary>
        /// Defaults to true, so an element built without the inverting constructor argument reports
        /// an inverted output.
        /// </summary>
        protected bool isInvertOutput = true;
		protected object defaultValue = 0;
        protected FB typeFB = FB.None;

        /// <summary>
        /// Filled by CreateValueShapes in port Id order. SimulationInput, SimulationOutput and the
        /// debug command builders read these lists by index.
        /// </summary>
        [NonSerialized] private List<ShapeValue> inputValueShapes = new List<ShapeValue>();
		[NonSerialized] private List<ShapeValue> outputValueShapes = new List<ShapeValue>();

	    protected virtual List<ValueTuple<int, NPlug, PortConnection>> GetConnections()
		{
		    // Captures the current port list before the rebuild, so each plug can be recorded with
		    // its port's position in that list.
		    var beforeChangesPorts = Ports.Nodes.ToList();

		    // For every distinct connector attached to this element, each plug is kept only when
		    // its inward port belongs to this element. For example, a plug on the third port is
		    // stored with index 2, together with the old port so its line type can be copied
		    // later.
		    return
		        GetConnectors(true)
		        .SelectMany(item => item.Plugs.Nodes.Cast<NPlug>())
		        .Where(item => beforeChangesPorts.Contains(item.InwardPort) && (PortConnection)item.InwardPort != null)
		        .Select(p =>
		                new ValueTuple<int, NPlug, PortConnection>(beforeChangesPorts.IndexOf(p.InwardPort), p,
		                                                     (PortConnection) p.InwardPort))
		        .ToList();
		}

        protected virtual void RestoreConnections(List<ValueTuple<int, NPlug, PortConnection>> connectors)
		{
		    // The new ports are filtered to NPointPort and cast to PortConnection, and saved
		    // indices are resolved against this array.
		    var ports = Ports.Children(new NInstanceOfTypeFilter(typeof (NPointPort))).Cast<PortConnection>().ToArray();

		    foreach (var connector in connectors)
		    {
		        if (connector.Item1 >= ports.Length) 
                    throw new InvalidOperationException();

		        var link = ports[connector.Item1];

		        // The plug is reconnected first, then the new port takes the old port's line type,
		        // so a rebuild does not reset a typed connection.
		        connector.Item2.Connect(link);
		        link.TypeLine = connector.Item3.TypeLine;
		    }
		}

        protected internal static string GetUniqueName(Element element)
        {
            // The runtime class name followed by the FB enum text. Equals compares the same
            // pattern against ItemElements NameType plus TypeFB, ignoring case.
            return element.GetType().Name + element.TypeFB.ToString();
        }

        internal bool ArePortsCompatible(VariableType newType)
        {
            var ports = Ports;
            // An element with no port container accepts any type. Otherwise every port must accept
            // it, and each child is cast to PortConnection.
            if (ports == null)
                return true;
            foreach (PortConnection port in ports)
            {
                if (!port.IsTypeCompatible(newType))
                    return false;
            }
            return true;
        }

        protected static VariableType GetVariableTypeFromPorts(INNodeContainer ports)
        {
            // Takes the type of the first port. A null or empty container throws, because there is
            // no port to read.
            if (ports == null || ports.ChildrenCount(null) == 0)
            {
                throw new InvalidOperationException();
            }

            var portCon = (PortConnection) ports.GetChildAt(0);
            return portCon.TypeLine;
        }
	    internal NTextPrimitive GetTitlePrimitive()
		{
		    // Tries the standard title name, then the name "TextPrimitive", and returns null if
		    // neither exists. A named child that is not a text primitive makes the cast throw.
		    var prim = (NTextPrimitive) Primitives.GetChildByName(NameTitlePrimitive);
            if (prim != null)
                return prim;
            prim = (NTextPrimitive)Primitives.GetChildByName("TextPrimitive");
            if (prim != null)
                return prim;
            return null;
		}

	    protected virtual void Dispose(bool disposing)
		{
		    // Only the property object is released, and only when it implements IDisposable. The
		    // reference is then cleared. The flag is set even for disposing == false.
		    if (disposed)
				return;

			if (disposing)
			{
				var disposableProperty = this.property as IDisposable;
				if (disposableProperty != null)
				{
					disposableProperty.Dispose();
					this.property = null;
				}
			}

			disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			// No finalizer is shown in this class. Suppressing finalization follows the standard
			// dispose pattern for derived types.
			GC.SuppressFinalize(this);
		}

		public bool Equals(ItemElements other)
		{
			// Equality with a library item uses the type-based unique name, so every instance of
			// the same class and FB type equals the same item. A null item throws.
			return string.Equals(GetUniqueName(this), other.NameType + other.TypeFB.ToString(), StringComparison.OrdinalIgnoreCase);
		}

        /// <summary>
        /// Left empty on purpose, so the diagram does not add its default labels to block shapes.
        /// </summary>
        protected override void CreateDefaultLabels()
        {
            // Не создаем
        }

	    internal static int GetNextIdentificator(SortedDictionary<int, Element> list)
	    {
		    if (list == null) throw new ArgumentNullException(nameof(list));
		    // Returns the lowest free key from 1 upward. For keys {1, 2, 4} the result is 3. If 1
		    // through 99999 are all taken, an error box is shown and -1 is returned.
		    for (int i = 1; i < 100000; i++)
		    {
			    Element symbol;
			    if (!list.TryGetValue(i, out symbol))
				    return i;
		    }

		    Owen.ExternalInterfaces.MessageBoxEx.Show(Resources.String53, Brand.Current.AppTitle,
				MessageBoxButtons.OK, Owen.ExternalInterfaces.OwenSystemImages.Error);
		    return -1;
	    }

	    internal virtual string GetUrlHelp(IDictionary<string, string> helpPages)
	    {
		    string value;
		    // Help pages are keyed by the runtime type's full name. An unknown type gives null.
		    if (!helpPages.TryGetValue(GetType().FullName, out value))
			    return null;

		    return value;
	    }

        public override string ToString()
        {
            // The title is what ToFullPathString joins into paths.
            return title;
        }

        public override void OnMouseEnter(NViewEventArgs e)
	    {
		    base.OnMouseEnter(e);
		    // The tooltip is set only when the drawing's first view is a DrawingView. Its header
		    // is the bold, HTML-encoded descriptor, and its body comes from GetToolTipContent.
		    var view = Drawing.Views[0] as DrawingView;
		    if (view == null)
		    {
				return;
		    }

		    Program.MainForm.SetControlTooltip(view, "<b>" + descriptor.ToHtml() + "</b>", GetToolTipContent());
	    }

        protected virtual string GetToolTipContent()
        {
            // Casts the properties to PropertyElement and returns the comment as HTML, or null
            // when there is no comment object.
            return ((PropertyElement) GetProperties()).Comment?.ToString().ToHtml();
        }

        public override void OnMouseLeave(NViewEventArgs e)
        {
            base.OnMouseLeave(e);
            // The main form may be absent, so the reset is skipped in that case.
            Program.MainForm?.ResetControlTooltip();
        }

        public void ChangeStyleSheet(string newStyle)
	    {
		    // Only path primitives whose style sheet name differs by ordinal comparison are
		    // changed. Text and other primitives keep their style.
		    foreach (var child in Primitives.Nodes.OfType<NPathPrimitive>()
				.Where(rect => !string.Equals(rect.StyleSheetName, newStyle, StringComparison.Ordinal)))
		    {
			    child.StyleSheetName = newStyle;
		    }
	    }

        #region ILibraryElement

        /// <summary>
        /// Получает или задает единственный идентификатор типа фунцкионального блока
        /// </summary>
        public FB TypeFB
        {
	        get { return typeFB; }
            set { this.typeFB = value; }
        }

		/// <summary>
		/// Единый идентификатор, который создается при постановке элемента на схему
		/// </summary>
        public int Identificator => identificator;

		/// <summary>
		/// Подробная расшифровка всего обозначения блока
		/// </summary>
        public string Descriptor
	    {
		    get { return descriptor; }
		    set { this.descriptor = value; }
	    }

		/// <summary>
		/// Выполняет действия по выделению элемента
		/// </summary>
	    internal void Select(bool bringToFront = true)
		{
		    // Connected lines are filtered to Connector. The element is brought forward only when
		    // it has a parent node, and its connectors follow so they stay above it. Each
		    // connector is then selected, and the state object chooses the element's own
		    // highlight.
		    var connectors = GetConnectors().OfType<Connector>().ToList();
		    if (bringToFront)
		    {
			    if (ParentNode != null)
			    {
					BringToFront();
			    }

			    connectors.BringToFront();
		    }

		    foreach (var connector in connectors)
				connector.Select();

		    _state.HandleSelect(this);
		}
        internal void SelectAsConnectedElement(bool bringToFront = true)
        {
            // Used for an element reached through a link. It may come to the front, but its
            // connectors are left alone and the state applies the secondary highlight.
            if (bringToFront)
            {
                if (ParentNode != null)
                    BringToFront();
            }

            _state.HandleSecondSelect(this);
        }


        /// <summary>
        /// Выполняет действие, когда элемент больше не выделен
        /// </summary>
		internal void Deselect(bool deselectedAll)
		{
            // With deselectedAll, the connectors of every linked element are deselected too. Union
            // removes duplicates when one connector joins this element to a linked one.
            var connected = deselectedAll
                ? GetConnectors().Union(listConnectElement.SelectMany(item => item.GetConnectors())).ToList<INNode>()
                : GetConnectors().ToList<INNode>();

		    foreach (var item in connected.OfType<Connector>())
            {
                item.Deselect();
            }

		    _state.HandleDeselect(this);

            if (deselectedAll)
		    {
		        // Linked elements are deselected with false, so the cascade stops after one level
		        // and cannot loop back through mutual links.
		        foreach (var item in listConnectElement)
		        {
		            item.Deselect(false);
		        }
		    }
		}

        #endregion IElement

		#region IBuildingElement

        /// <summary>
        /// Строит элемент для функционального блока
        /// </summary>
        /// <param name="program">Функциональный блок</param>
        /// <param name="compiler">Компилятор кода</param>
        /// <param name="context">Контекст синхронизации</param>
	    public void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
	    {
	        // The public compile entry point. It only forwards to the element-specific
	        // BuildToProgram.
	        BuildToProgram(program, compiler, context);
	    }

        public virtual void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // достаем значения блоков с верхушки стека. Первее значение должно быть быть на последнем входе
            using (var t = program.Stack.GetEnumerator())
            {
                // The stack enumerator starts at the top, and the top value goes to the last
                // input, walking backward. With three inputs and stack A, B, C from the top, shape
                // 2 gets A, shape 1 gets B and shape 0 gets C. If the stack runs out, the loop
                // stops early.
                for (int i = InputsValueShapes.Count - 1; i >= 0; i--)
                {
                    if (!t.MoveNext()) return;
                    var value = t.Current;

                    // будем делать это из главного треда, так как выходит exception при рисовании
                    var shape = InputsValueShapes[i];
                    // The shape and the bytes are copied into loop locals before posting, so each
                    // queued update uses its own values when the context runs it.
                    byte[] cell = value.Value;
                    context.Post(() =>
                        {
                            shape.SetNewValue(cell);
                            shape.Visible = true;
                        });
                }
            }
        }

        public virtual void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            using (var t = program.Stack.GetEnumerator())
            {
                // Same top-down mapping as for inputs: the top of the stack fills the last output
                // shape, and updates are posted to the synchronization context.
                for (int i = outputValueShapes.Count - 1; i >= 0; i--)
                {
                    if (!t.MoveNext()) return;
                    var value = t.Current;

                    var shape = outputValueShapes[i];
                    byte[] cell = value.Value;
                    context.Post(() =>
                    {
                        shape.SetNewValue(cell);
                        shape.Visible = true;
                    });
                }
            }
        }
        #endregion

        /// <summary>
		/// клонирование элемента с генерацией новых УИД для элементов
		/// </summary>
		/// <param name="mapUIds">карта соотв УИДов</param>
		public override INElement CloneWithNewUniqueId(Hashtable mapUIds)
		{
			// The element and every descendant get fresh ids, and each old-to-new pair is added to
			// the map. Hashtable.Add throws if an old id is already in a reused map. Foreign ids
			// are then rewritten and references updated on the copy.
			var copy = (NShape)this.Clone();

			if (mapUIds == null)
				mapUIds = new Hashtable();
			var newUid = Guid.NewGuid();
			mapUIds.Add(this.UniqueId, newUid);
			copy.UniqueId = newUid;
			NNodeList objects = copy.Descendants(null, -1);
			for (var i = 0; i < objects.Count; i++)
			{
				INDiagramElement o = (INDiagramElement)objects[i];
				newUid = Guid.NewGuid();
				mapUIds.Add(o.UniqueId, newUid);
				o.UniqueId = newUid;

			}

			copy.ReplaceForeignUniqueIds(mapUIds, true);
			copy.UpdateReferences(null);
			return copy;
		}

		/// <summary>
		/// Связывает текущий элемент с переданным.
		/// </summary>
		/// <param name="otherElement">Соединенный элемент.</param>
		internal bool LinkWithElement(Element otherElement)
		{
			// Returns false for null or when both sides already list each other. Otherwise it
			// returns true after linking both ways.
			if (otherElement == null)
				return false;

			return LinkElements(otherElement, this);
		}

		/// <summary>
		/// Связывает текущий элемент с несколькими переданными.
		/// </summary>
		/// <param name="others">Соединенные элементы.</param>
		internal void LinkWithElements(IEnumerable<Element> others)
		{
			// The results of the single-link calls are ignored. Each element in the sequence is
			// linked in turn.
			foreach (var other in others)
				LinkWithElement(other);
		}

        internal void UnlinkFromElements(IEnumerable<Element> elements)
        {
            foreach (var element in elements)
            {
                UnlinkFromElement(element);
            }
        }

		/// <summary>
		/// Разрывает связь между текущим и переданным элементом.
		/// </summary>
		/// <param name="element">Элемент, с которым следует разорвать связь.</param>
		internal void UnlinkFromElement(Element element)
		{
			// Removes the link from both lists and calls OnUnlinked on both sides, even if the two
			// were not linked.
			if (element == null)
				return;
			listConnectElement.Remove(element);
			OnUnlinked(element);
			element.listConnectElement.Remove(this);
			element.OnUnlinked(this);
		}

	    internal void UnlinkFromAllElements()
		{
		    // Iterates over a copy, because each unlink removes items from listConnectElement.
		    UnlinkFromElements(listConnectElement.ToArray());
		}

        internal void UnlinkFromAllElementsExcept(IEnumerable<Guid> exceptedElements)
        {
            // The excepted ids go into a set for lookup, and the remaining links are copied with
            // ToArray before unlinking changes the list.
            var exceptedElementList = exceptedElements.ToHashSet();
            UnlinkFromElements(listConnectElement.Where(item => !exceptedElementList.Contains(item.UniqueId)).ToArray());
        }

        internal static bool LinkElements(Element a, Element b)
        {
            if (a == null || b == null) return false;

            var changed = false;
            // Each side is added only if missing, so repeated calls create no duplicates. The
            // result is true when either list changed.
            if (a.listConnectElement.IndexOf(b) < 0)
            {
                a.listConnectElement.Add(b);
                changed = true;
            }

            if (b.listConnectElement.IndexOf(a) < 0)
            {
                b.listConnectElement.Add(a);
                changed = true;
            }

            return changed;
        }

        internal static void Unlink(Element x, Element y)
        {
            // A null first element does nothing. A null second element is ignored inside
            // UnlinkFromElement.
            x?.UnlinkFromElement(y);
        }

        protected virtual void OnUnlinked(Element element)
        {
        }

		/// <summary>
		/// Получить набор связанных элементов с текущим 
		/// </summary>
		/// <returns></returns>
		internal IEnumerable<Element> GetLinkedElements()
		{
			// Returns the live list, not a copy. Callers that unlink while enumerating must copy
			// it first, as UnlinkFromAllElements does.
			return listConnectElement;
		}

		/// <summary>
		/// Добавляет в список связанных элементов переданный элемент
		/// </summary>
        /// <param name="element">Добавляемый элемент</param>
		internal void AddToLinkedElementList(Element element)
		{
			// Adds only one direction and skips duplicates. SetStateMemento uses it to restore the
			// reverse side of each link.
			if (listConnectElement.IndexOf(element) < 0)
				listConnectElement.Add(element);
		}

		public StateMemento CreateStateMemento()
		{
			var memento = new StateMemento();
			// Subclass state is pushed first and the link list last, so it sits on top of the
			// stack. SetStateMemento pops in reverse order.
			SaveElementState(memento);
            memento.Values.Push(new List<Element>(listConnectElement));
			return memento;
		}

	    protected internal virtual void SaveElementState(StateMemento memento)
		{
            //Do nothing
		}

		public void SetStateMemento(StateMemento memento)
		{
			// The link list is popped first, because it was pushed last. Each listed element gets
			// this element back in its own list.
			this.listConnectElement = (List<Element>)memento.Values.Pop();
			foreach (Element element in this.listConnectElement)
			{
				element.AddToLinkedElementList(this);
			}
			LoadElementState(memento);
			// After the subclass pops its own values, anything left means pushes and pops did not
			// match, and restoring stops with an exception.
			if (memento.Values.Count > 0)
			{
				throw new InvalidOperationException(Resources.RedoCommandIsFault);
			}
		}
		protected internal virtual void LoadElementState(StateMemento memento)
		{
            // Do nothing
		}

        public void SetDefaultState()
        {
            // The state methods below forward to the current state object, which decides how the
            // element looks for default, warning, error, on, off, found and lost.
            _state.SetDefaultState(this);
        }

        public void SetWarningState()
        {
            _state.SetWarningState(this);
        }

        public void SetErrorState()
        {
            _state.SetErrorState(this);
        }

        internal void SetTurnOnState()
        {
            _state.TurnOnState(this);
        }

        internal void SetTurnOffState()
        {
            _state.TurnOffState(this);
        }

        internal void FreezeState()
        {
            // Freezing swaps in whatever state the current one returns. While frozen, ChangeState
            // refuses replacements until DefreezeState swaps back.
            _state = _state.Freeze();
        }

        public virtual void DefreezeState()
        {
            _state = _state.Defreeze();
        }

	    internal virtual Element GetElementFromPort(PortConnection portNext, IDrawingDocumentRepository drawingDocumentRepo)
		{
		    // A plain element is its own target for a port. Container-like subclasses can return
		    // an inner element instead.
		    return this;
		}

        internal bool IsPortConnectedAtLeastOne()
        {
            return !Ports.Nodes.OfType<NPort>().IsAvailable();
        }

        internal IEnumerable<PortConnection> GetFloatingPorts()
        {
            return Ports.Nodes.OfType<PortConnection>().Where(item => item.IsPortFloating);
        }

	    internal void MakePortsAsFloating()
	    {
		    // Only ports not already floating are changed, so repeated calls have no further
		    // effect.
		    foreach (PortConnection portConnection in Ports.Nodes.OfType<PortConnection>().Where(item => !item.IsPortFloating))
		    {
			    portConnection.MakeAsFloating();
		    }
	    }

	    internal void MakePortsAsNonFloating()
	    {
		    foreach (PortConnection portConnection in Ports.Nodes.OfType<PortConnection>().Where(item => item.IsPortFloating))
		    {
			    portConnection.MakeAsNonFloating();
		    }
	    }

	    internal virtual bool PermitConnection(ref string message)
	    {
		    // The base class always permits the connection and leaves the message unchanged.
		    return true;
	    }

        public virtual void OnVariableTypeChanged(VariableType variableType)
        {
        }

        internal virtual NRectangleF GetRectMove(NDrawingDocument document)
	    {
		    // The document must implement IRectangleToMoving, which supplies the rectangle used
		    // for moving.
		    return (document as IRectangleToMoving).GetRectangle();
	    }

        public virtual bool CanPasteToDocument(DrawingDocument destination)
        {
            return true;
        }

        internal virtual void OnPastedToDocument()
        {
        }

        internal virtual bool CanEditElementProperty()
        {
            return true;
        }

        public virtual Task OnInsertedElement(IInitializeElementService initializeElementService)
	    {
		    // The properties hook their events and are tied to this element. In a Macro document
		    // the default display overrides are filled. If the element is flagged for the macro,
		    // the macro is marked modified. The style sheet is applied last.
		    var property = GetProperties() as PropertyElement;
		    if (property != null)
		    {
				property.AttachToEvents();
                property.ParentElement = this;
			    if (Document is Macro)
			    {
				    AddVisibleMacroProperties(property);
			    }
			    if (property.IsAddToMacroProperty)
			    {
				    var macro = Drawing as Macro;
				    macro?.SetModifiedDocument();
					
			    }
		    }

		    ChangeStyleSheet(GetStyleName());
		    // The work is synchronous. The returned task is already complete with false.
		    return Task.FromResult(false);
	    }
        
	    private static void AddVisibleMacroProperties(PropertyElement property)
	    {
		    // Overrides are only filled when the list is empty, so choices already in the list are
		    // kept.
		    if (property.ListDisplayNameProperties.Any())
		    {
			    return;
		    }
		    foreach (var pr in property.GetVisibledElementMacroProperties())
		    {
			    // The attribute is looked up without inheritance. Each property that has it
			    // becomes an item with its name and the display name, given twice.
			    var attribute = Attribute.GetCustomAttribute(pr, typeof(MyDisplayNameAttribute), false) as MyDisplayNameAttribute;

			    if (attribute != null)
			    {
				    property.ListDisplayNameProperties.Add(new ListPropertiesControl.Item(pr.Name, attribute.DisplayName, attribute.DisplayName));
			    }

		    }
	    }

	    internal virtual void OnRemovingElement()
	    {
		    var property = GetProperties() as PropertyElement;
		    // Removing an element flagged for the macro marks the containing macro modified.
		    if (property != null && property.IsAddToMacroProperty)
		    {
			    var macro = Drawing as Macro;
			    if (macro != null)
			    {
				    macro.SetModifiedDocument();
			    }
			    
		    }
		   
	    }

	    internal void DetachFromPropertyEvents()
	    {
		    var property = this.Property;
            if (property != null)
            {
                property.DetachFromEvents();
            }
	    }

	    public void InitializeAfterDeserializedAsync()
	    {
		    // The state object redraws the element first, then the subclass hook runs.
		    _state.RefreshElement(this);
		    OnAfterDeserialized();
	    }

	    [OnSerializing]
	    void OnSerializing(StreamingContext sc)
	    {
		    var prop = _buildDirector as EmptyElementDirector;
	    }

	    [OnDeserialized]
		void OnDeserialized(StreamingContext sc)
		{
            // The state and link list are recreated here, because the state is not serialized and
            // the list may load as null.
            _state = DefaultElementState.Instance;
            if (listConnectElement == null) this.listConnectElement = new List<Element>();
		}

	    protected virtual void OnAfterDeserialized()
	    {
	    }

        public virtual void OnFontChanged()
        {
        }

        protected virtual void OnTitleChanged()
        {
        }

        protected NTextPrimitive AddTextPrimitive(string name, NRectangleF rect, VertAlign vertAlign = VertAlign.Center)
	    {
		    // The text is centered horizontally with the given vertical alignment, drawn in black
		    // with the block font, and appended to the primitives.
		    var text = new NTextPrimitive(name, rect);
		    text.Style = new NStyle()
		    {
			    TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), Color.Black)
			    {
				    StringFormatStyle =
				    {
				        HorzAlign = HorzAlign.Center,
				        VertAlign = vertAlign
				    }
			    }
		    };
		    var primitives = Primitives;
		    primitives.AddChild(text);
		    return text;
	    }

        internal IEnumerable<NRoutableConnector> GetConnectors()
        {
            return GetConnectors(true);
        }

        internal IEnumerable<NRoutableConnector> GetConnectors(bool isSingle)
        {
            if (Ports == null)
            {
                // With no port container, an empty array is returned instead of null.
                return new NRoutableConnector[0];
            }

            // Получаем линии
            var connectors = Ports.Nodes.OfType<PortConnection>()
                .Where(item => item.Plugs != null).SelectMany(item =>
                                                              item.Plugs.Cast<NPlug>().Select(plug => plug.ParentNode.ParentNode)
                                                                  .OfType<NRoutableConnector>());
            // A connector with both ends on this element appears twice. isSingle removes the
            // duplicate, and GetConnectors() always asks for distinct connectors.
            return isSingle ? connectors.Distinct() : connectors;
        }

	    internal static IEnumerable<ISimulationIO> GetSimulationElements(IEnumerable collection)
	    {
		    // Keeps only the items that take part in simulation input and output.
		    return collection.OfType<ISimulationIO>();
	    }

	    internal virtual object GetProperties()
	    {
		     // The default property source. Subclasses can return another object, which
		     // GetSelectableElementProperty then exposes.
		     return this.Property;
	    }

        public virtual IEnumerable<IUserProgramCommand> CreateInputDebugCommands(ProgramSnapshot programSnapshot, IVisibleElementSpecification specification, DebugValueRepository debugValueRepository, ISynchronizationContext syncContext)
        {
            int stackLevel = 0;
            // Takes as many stack cells as there are inputs. The shapes are walked last-to-first,
            // so stack level 0 pairs with the last input, as in SimulationInput.
            var stackFragment = programSnapshot.StackCells.Take(InputsValueShapes.Count).ToList();

            foreach (var shape in InputsValueShapes.AsEnumerable().Reverse())
            {
                long instructionNumber = stackFragment[stackLevel].NextInstructionNumber;

                var writingCommands = CreateWritingCommands(shape, instructionNumber, debugValueRepository).ToList();
                // When a fixed write applies to this pin, its visibility is not changed and no
                // read command is made. Otherwise the shape's visibility follows the
                // specification, and a visible shape gets a read command.
                if (!writingCommands.OfType<ProgramStackFixWritingCommand>().Any())
                {
                    bool isVisible = specification.IsSatisfied(shape);
                    syncContext.Post(() => SetValueShapeVisible(shape, isVisible));
                    if (isVisible)
                    {
                        if (stackLevel < stackFragment.Count)
                            yield return CreateStackReadingDebuggingCommand(shape, instructionNumber);
                        else
                            throw new InvalidOperationException();
                    }
                }
                // Writing commands come after any read command for the same pin.
                foreach (var command in writingCommands)
                    yield return command;

                stackLevel++;
            }
        }

        public virtual IEnumerable<IUserProgramCommand> CreateOutputDebugCommands(ProgramSnapshot programSnapshot, IVisibleElementSpecification specification, DebugValueRepository debugValueRepository, ISynchronizationContext syncContext)
		{
			// Only zero or one output is supported. More than one throws NotSupportedException.
			int stackSize = GetOutputCount();
		    if (stackSize > 1)
		    {
		        throw new NotSupportedException();
		    }

		    // The top stack cells are stamped with the current instruction counter, so later input
		    // commands that read these cells use it.
		    long nextInstructionNumber = programSnapshot.InstructionCounterValue;
		    foreach (var stackCell in programSnapshot.StackCells.Take(stackSize))
		    {
		        stackCell.NextInstructionNumber = nextInstructionNumber;
		    }

		    // Without an output shape, nothing is yielded. Otherwise a read is issued only when
		    // the shape is visible.
		    var shape = OutputValueShapes.ElementAtOrDefault(0);
		    if (shape == null)
		    {
		        yield break;
		    }

		    bool isVisible = specification.IsSatisfied(shape);
		    syncContext.Post(() => SetValueShapeVisible(shape, isVisible));

		    if (isVisible)
		    {
		        yield return CreateStackReadingDebuggingCommand(shape, nextInstructionNumber);
		    }
        }

        protected IEnumerable<IUserProgramCommand> CreateWritingCommands(IOnlineDebugPinShape pinShape, long nextInstructionNumber, DebugValueRepository debugValueRepository)
        {
            var debugValue = debugValueRepository.GetByPinShape(pinShape);
            if (debugValue == null)
            {
                yield break;
            }
            // A fixed value stays in the repository and is written each time. A one-off value is
            // written once and then removed.
            if (debugValue.Fixed)
            {
                yield return CreateFixWritingCommand(debugValue, pinShape, nextInstructionNumber);
            }
            else
            {
                yield return CreateSingleWritingCommand(debugValue, pinShape, nextInstructionNumber);
                debugValueRepository.RemoveValue(pinShape);
            }
        }

        protected static void SetValueShapeVisible (ShapeValue shape, bool isVisible)
        {
            // Returns early when nothing would change, so the shape's visibility is not set again.
            if (shape.Visible == isVisible)
                return;

            shape.Visible = isVisible;
        }

        protected virtual int GetOutputCount ()
        {
            // Counts output ports only. With no port container, the count is 0.
            return Ports == null ? 0 : Ports.Nodes.OfType<PortConnection>().Count(item => item.TypePort == PortType.Output);
		}
		
		protected IUserProgramCommand CreateStackReadingDebuggingCommand(IOnlineDebugPinShape shape, long instructionCounterValue)
        {
            return new ProgramStackReadingCommand(instructionCounterValue, shape);
        }

        private static IUserProgramCommand CreateSingleWritingCommand(DebugValue debugValue, IOnlineDebugPinShape shape, long nextInstructionNumber)
        {
            return new ProgramStackSingleWritingCommand(nextInstructionNumber, debugValue.StackCellIndex, debugValue.Value, shape);
        }

        private static IUserProgramCommand CreateFixWritingCommand(DebugValue debugValue, IOnlineDebugPinShape shape, long nextInstructionNumber)
        {
            return new ProgramStackFixWritingCommand(nextInstructionNumber, debugValue.StackCellIndex, debugValue.Value, shape);
        }

        internal virtual BaseDisconnectBehavior GetDisconnectBehavior()
        {
            // Created on first call with this element as its owner, then reused.
            return _disconnectBehavior ?? (_disconnectBehavior = new DefaultDisconnectBehavior(this));
        }

		#region Состояния блоков

        internal bool ChangeState(BaseElementState newState)
        {
            // С freezed что-то сложно...
            if (Equals(_state, newState))
                return false;
            if (_state is ProgramRelayFBD.DomainLayer.States.ElementFreezedState)
                return false;

            _state = newState;
            return true;
        }

        internal void SmartRefresh()
        {
            _state.RefreshElement(this);
        }
	    #endregion

        public void HandleFound()
        {
            _state.SetFoundState(this);
        }

        public void HandleLost()
        {
            _state.SetLostState(this);
        }

        private void When(ElementTitleChangedEvent ev)
        {
            // The field is written directly, not through the Title setter, so applying the event
            // does not call OnTitleChanged.
            title = ev.Title;
        }

        /// <summary>
        /// Represents a base property
        /// </summary>
        [Serializable]
		public class PropertyElement : PropertyBase, INotifyPropertyChanged
		{
            /// <summary>
            /// The event field is not serialized, so subscribers are not kept across serialization.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

			protected ValueProperty comment;
			protected Element element;

		    /// <summary>Элемент, которому принадлежат свойства.</summary>
		    internal Element Element => element;

		    internal Element ParentElement
		    {
				get { return element; }
				set
				{
					// An owner must always be given. Element and ParentElement read the same
					// field.
					if (value == null)
						throw new ArgumentNullException("value");
					element = value;
				}
		    }

			[MyCategory("PropertyGrid_Misc")]//Разное
            [MyDisplayName("String46")]//Комментарий
			[MyDescription("String50")]//Комментарий
            [TypeConverter(typeof(ValueTypeConverter))]
            [NoMacro]
			public ValueProperty Comment
			{
				get
				{
					return comment;
				}
				set
				{
					comment = value;
				}
			}

			/// <summary>
			/// Under the component-model ShouldSerialize convention, designers treat Comment as
			/// never differing from its default.
			/// </summary>
			private bool ShouldSerializeComment()
			{
				return false;
			}
            [MyCategory("String51")]//Отображение в макросе
			[MyDisplayName("String52")]//Параметры отображения //при добавлении на схему макроса
			[Editor(typeof(ListPropertiesEditor), typeof(UITypeEditor))]
			[TypeConverter(typeof(CollectionTypeConverter))]
			[IsEditMacro]
			[DependentBrowsable(NameProperty = "IsAddToMacroProperty", Value = true)]
            public List<ListPropertiesControl.Item> ListDisplayNameProperties
			{
                get { return listDisplayNameProperties; }
                set { listDisplayNameProperties = value; }
			}

			/// <summary>
			/// The same convention applies to the display override list, which designers never mark
			/// as changed.
			/// </summary>
			private bool ShouldSerializeListDisplayNameProperties()
			{
				return false;
			}

            private List<ListPropertiesControl.Item> listDisplayNameProperties = new List<ListPropertiesControl.Item>();

            public PropertyElement()
            {
            }

            /// <summary>
			/// Базовый конструктор
			/// </summary>
			internal PropertyElement(Element element, string comment = null)
                : this()
            {
                // A null comment becomes an empty value, so Comment is never null after this
                // constructor.
                this.element = element;
                this.comment = new ValueProperty(comment ?? string.Empty);
            }

            internal PropertyElement (Element element, ElementSnapshot elementSnapshot)
                : base(elementSnapshot)
            {
                this.element = element;
                // Comment and display overrides come from the snapshot. A null comment becomes
                // empty, and the overrides are copied into a new list.
                comment = new ValueProperty(elementSnapshot.Comment ?? String.Empty);
                listDisplayNameProperties = elementSnapshot.DisplayNameOverrides.ToList();
            }

            /// <summary>
            /// A change to the add-to-macro flag marks the containing macro modified, if the
            /// element's drawing is a Macro.
            /// </summary>
            protected override void OnIsAddToMacroPropertyChanged()
            {
                (element.Drawing as Macro)?.SetModifiedDocument();
            }


            public virtual void AttachToEvents()
		    {
	            
		    }

            public virtual void DetachFromEvents()
		    {
                
		    }

            public override object Clone()
            {
                // The comment and each display item are cloned, so edits to the copy do not reach
                // the original.
                PropertyElement result = base.Clone() as PropertyElement;
                result.comment = comment.Clone() as ValueProperty;
                result.listDisplayNameProperties = listDisplayNameProperties.ConvertAll(item => (ListPropertiesControl.Item)item.Clone());
                return result;
            }
            
            [OnDeserialized]
		    void OnPropertyDeserialized(StreamingContext sc)
		    {
		        // After deserialization the override list is recreated if missing and event hooks
		        // are attached again.
		        OnDeserialized(sc);
            }
		    protected virtual void OnDeserialized(StreamingContext sc)
		    {
				if (this.listDisplayNameProperties == null)
				{
					this.listDisplayNameProperties = new List<ListPropertiesControl.Item>();
				}
		        AttachToEvents();
		    }

			public override void OnPropertyChanged(IFormView mainForm)
			{
				base.OnPropertyChanged(mainForm);

				// After base handling, every view of the owner's drawing is refreshed. A property
				// with no owner skips this.
				if (element != null)
				{
					element.Drawing.SmartRefreshAllViews();
				}
			}

			protected virtual void OnPropertyChanged(string propertyName)
			{
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			internal void Refresh()
			{
				// An empty property name tells INotifyPropertyChanged listeners that all
				// properties changed.
				OnPropertyChanged(string.Empty);
			}

            protected virtual void OnPropertyVariableTypeChanging(string propertyName, object value)
            {
                // A change is recorded only when the drawing has a HistoryManager that is
                // currently recording. Otherwise nothing is stored for undo.
                var recorder = element.Drawing.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
                if (recorder != null && recorder.Recorded)
                {
                    recorder.Record(new Owen.ExternalInterfaces.History.PropertyChangedAction(this, new Owen.ExternalInterfaces.History.StateProperty(propertyName, value)));
                }
            }
        }
	}
}
