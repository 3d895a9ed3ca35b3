/*
 * Holds one function-block scheme as a diagram document: the page size and work frame, the
 * variable descriptors the document owns, per-type identifier tables, the elements flagged with
 * errors, and an undo history. Diagram events for connecting, disconnecting, node removal and
 * shape bounds changes reach handlers that AttachToEvents wires and DetachFromEvents unwires.
 * Those handlers enforce port type rules, record undo actions and tell the injected update service
 * that the user program needs rebuilding. A document comes from the Builder, from a snapshot or
 * from the serialization constructor. CreateNonSerializedObjects creates the history manager, and
 * the property set when it is missing, which the handlers then use. The nested PropertyDocument
 * shows width, height and grid step in a property grid and pushes edits back into the document.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using Nevron.GraphicsCore;
using Owen.Compiling;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using System.Collections;
using System.Threading;
using System.Xml;
using Owen.ExternalInterfaces.Interfaces;
using Nevron.UI.WinForm.Controls;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.CommandAction;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Models;
using Owen.ProgrammableRelay;
using Owen.General;
using Owen.General.Interfaces;
using Nevron.Diagram.WinForm;
using Nevron.Filters;
using Nevron.Diagram.Batches;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.MVP;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using AQteck.MessageBox;

namespace ProgramRelayFBD
{
	/// <summary>
	/// Saved and loaded through the custom serialization constructor and GetObjectData below, which
	/// write a schema number so older saved layouts can still be read.
	/// </summary>
	[Serializable]
	public class DrawingDocument : NDrawingDocument, IRectangleToMoving, IContextMenuContainer
		, IDocument
		, IUpdateUserProgramService
		, IElementRepository
	{
		/// <summary>
		/// Written as VersionSchema by GetObjectData. The serialization constructor reads fields
		/// cumulatively downward from this number, so a new saved field needs a new number and a
		/// case that falls through to the previous one.
		/// </summary>
		private const uint _versionSchema = 6;

		/// <summary>
		/// Version of the application that last saved the document. It is taken from a snapshot, or
		/// read back for schema 4 and above, but only when the runtime type passes the project
		/// document specification.
		/// </summary>
		private string versionApplication;

		/// <summary>
		/// Horizontal inset in document units (millimetres here) between the work frame and the
		/// drawn frame. GetRectangle removes it from both sides, and ResizeDocument adds it plus 4
		/// as the right-hand margin.
		/// </summary>
		internal const float LEFT_OFFSET = 3;
		/// <summary>
		/// Vertical inset used only at the top in GetRectangle and in the bottom check of
		/// ResizeDocument; at zero the drawn frame starts at the top of the work frame.
		/// </summary>
		internal const float TOP_OFFSET = 0;

		/// <summary>
		/// Истекшее время сброса порядка выполнения элементов в [мс] для которого включается таймер
		/// </summary>
		private const int TimeoutResetOrderExecution = 3000;

		/// <summary>
		/// Target device of the scheme. The compiler factory and the service variable setup need
		/// it, and OnDeserialized throws when it is still null.
		/// </summary>
		protected DeviceDescription _deviceDescription;

		/// <summary>
		/// Свойства документа.
		/// </summary>
		protected PropertyDocument property;

		/// <summary>
		/// Set only by the device constructor; MarkAsSaved and GetObjectData clear it.
		/// </summary>
		private bool _isNewDocument;

		/// <summary>
		/// Менеджер истории.
		/// </summary>
		private HistoryManager history;

		/// <summary>
		/// Фабрика создания контейнеров.
		/// </summary>
		private static BaseContainerFactory containerFactory;

		/// <summary>
		/// Фабрика создания входов и выходов
		/// </summary>
		[NonSerialized]
		protected InputsOutputsBaseFactory factoryInputsOutputs;

		/// <summary>
		/// DOM-объект прямоугольника рамки
		/// </summary>
		protected NRectangleF rectMove = NRectangleF.Empty;

		/// <summary>
		/// Owns every variable descriptor of the document. Each descriptor's OwnerUniqueId is kept
		/// equal to the document's UniqueId by the add methods, the UniqueId setter and
		/// OnDeserialized.
		/// </summary>
		private readonly VariableInfoManager _variablesManager;

		/// <summary>
		/// Elements grouped by error class. AddErrorsElement fills it; ResetListErrorElements
		/// restores each listed element's normal look and empties it.
		/// </summary>
		private readonly Dictionary<ClassError, IList<Element>> listErrorElements = new Dictionary<ClassError, IList<Element>>();
		/// <summary>
		/// For each element block type name, maps identifiers to the element that holds them.
		/// AddElementToLibrary creates each inner table as a SortedDictionary, and
		/// SortIdentificatorElements casts to that type.
		/// </summary>
		private readonly Dictionary<string, IDictionary<int, Element>> listTypesWithIdentificator = new Dictionary<string, IDictionary<int, Element>>();

		/// <summary>
		/// Set once through CompilerFactory; CreateCompiler reads it.
		/// </summary>
		private ICompilerFactory _compilerFactory;

		/// <summary>
		/// Fill of the work frame painted in PaintBackground. SetBackgroundColor swaps it while the
		/// execution order layer is shown and swaps it back when the layer is hidden.
		/// </summary>
		private NColorFillStyle backgroundRectMove = new NColorFillStyle(NativeMethods.backgroundDefault);

		/// <summary>
		/// Version that first created the document. When it is empty, CreateSnapshot and
		/// GetObjectData substitute the running assembly's version.
		/// </summary>
		private readonly string _applicationVersionCreated;

		/// <summary>
		/// Starts as the shared empty service. SetUpdateProgramService replaces it once, and
		/// PauseCompilingServiceAsync installs the empty one only for the duration of an action.
		/// </summary>
		private IUpdateUserProgramService _updateUserProgramService;

		public string ApplicationVersionCreated
		{
			get { return _applicationVersionCreated; }
		}

		/// <summary>
		/// Возвращает и задает уникальный ID в формате GUID
		/// </summary>
		public override Guid UniqueId
		{
			get => base.UniqueId;
			// Changing the identifier re-stamps every variable descriptor, so the descriptors keep
			// pointing to this document.
			set
			{
				base.UniqueId = value;
				SetOwnerVariableDescriptors(_variablesManager.GetVariables(), value);
			}
		}

		/// <summary>
		/// Template black stroke; each use clones it before passing it on.
		/// </summary>
		static readonly NStrokeStyle StrokeBlack = new NStrokeStyle(Color.Black);

		/// <summary>
		/// Write-once: the getter throws until a factory is set, and the setter throws on null or
		/// on a second assignment.
		/// </summary>
		internal ICompilerFactory CompilerFactory
		{
			get
			{
				if (_compilerFactory == null)
				{
					throw new InvalidOperationException(Resources.CompilerFactoryNotDefined);
				}

				return _compilerFactory;
			}
			set
			{
				if (_compilerFactory != null)
				{
					throw new InvalidOperationException();
				}

				_compilerFactory = value ?? throw new ArgumentNullException(nameof(value));
			}
		}

		public VariableInfoManager ManagerInfoVariables
		{
			get { return _variablesManager; }
		}

		/// <see cref="DrawingDocument.containerFactory"/>
		internal virtual BaseContainerFactory ContainerFactory => containerFactory ?? (containerFactory = new MainContainerFactory());

		/// <see cref="DrawingDocument.versionApplication"/>
		internal string VersionApplication => versionApplication;

		/// <see cref="DrawingDocument.listErrorElements"/>
		public Dictionary<ClassError, IList<Element>> ListErrorElements => listErrorElements;

		/// <summary>
		/// Новый документ.
		/// </summary>
		public bool IsNewDocument => _isNewDocument;

		/// <summary>
		/// Список индифакаторов для элементов.
		/// </summary>
		public Dictionary<string, IDictionary<int, Element>> ListTypesWithIdentificator => listTypesWithIdentificator;

		/// <summary>
		/// Свойства документа.
		/// </summary>
		public PropertyDocument Property => property;

		/// <summary>
		/// Информация об устройстве
		/// </summary>
		public DeviceDescription DeviceDescription
		{
			get => _deviceDescription;
			set => _deviceDescription = value;
		}

		#region IDocument
		/// <summary>
		/// Explicit interface member that forwards to the base document's modified flag.
		/// </summary>
		bool IDocument.IsModified
		{
			get => IsModified;
			set => IsModified = value;
		}

		/// <summary>
		/// Полный путь к файлу проекта с ключом
		/// </summary>
		public string ProtectKeyFileName => property.KeyFileName;

		#endregion
		/// <summary>
		/// Property grid view of the document. The width and height holders drive the document's
		/// resize handlers, and the grid step holders change the cell size of the first view's
		/// grid.
		/// </summary>
		[Serializable]
		public class PropertyDocument : PropertyBase,
			IDisposable
		{
			/// <summary>
			/// Leaves the owning document and the width and height holders unset; only the other
			/// constructor gives them values and subscribes handlers.
			/// </summary>
			public PropertyDocument()
			{
			}

			/// <summary>
			/// Subscribes only the grid step handlers here. The width and height handlers are the
			/// document's own and are attached by the document's AttachToEvents.
			/// </summary>
			public PropertyDocument(DrawingDocument document, float width = 297, float height = 210)
			{
				this.document = document;
				widthDocument = new ValueProperty(width);
				heightDocument = new ValueProperty(height);
				// The step holders come from field initializers, so they already exist when these
				// subscriptions run.
				StepGridHor.ValueChanged += Event_StepGridHorChanged;
				StepGridVer.ValueChanged += Event_StepGridVerChanged;
			}

			#region dispose
			/// <summary>
			/// Документ, которому принадлежат свойства
			/// </summary>
			private readonly DrawingDocument document;

			/// <summary>
			/// Ширина документа.
			/// </summary>
			private ValueProperty widthDocument;

			/// <summary>
			/// Высота документа.
			/// </summary>
			private ValueProperty heightDocument;

			/// <summary>
			/// Объект уже освобожден.
			/// </summary>
			[NonSerialized]
			private bool disposed;
			#endregion

			private string _keyFileName;

			/// <summary>
			/// Позволяет ввести ключ проекта.
			/// </summary>
			[Browsable(false)]
			internal bool CanSetProgramKey => false;
			#region properties
			[MyCategory("String47")]
			[MyDisplayName("KeyFilePath")]
			[Editor(typeof(KeyValueEditor), typeof(System.Drawing.Design.UITypeEditor))]
			[DependentBrowsable(NameProperty = nameof(CanSetProgramKey), Value = true)]
			public string KeyFileName
			{
				get { return _keyFileName; }
				set { _keyFileName = value; }
			}

			/// <summary>
			/// Follows the property grid ShouldSerialize and Reset pattern: the key path counts as
			/// changed, and can be reset, only when it is non-empty.
			/// </summary>
			private bool ShouldSerializeKeyFileName()
			{
				return string.IsNullOrEmpty(_keyFileName) == false;
			}


			/// <summary>
			/// Runs when the grid resets the value. After clearing, it raises a change for the form
			/// that hosts the main view, when such a form exists, so that form can update.
			/// </summary>
			private void ResetKeyFileName()
			{
				_keyFileName = null;

				if (Document.GetMainView() is { } mainView && mainView.GetParents().OfType<IFormView>().FirstOrDefault() is IFormView form)
				{
					OnPropertyChanged(form);
				}
			}

			/// <see cref="document"/>
			[Browsable(false)]
			internal DrawingDocument Document => document;

			/// <see cref="widthDocument"/>
			[MyCategory("String47")]
			[MyDisplayName("String48")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValueProperty WidthDocument
			{
				get => widthDocument;
				set
				{
					// The grid hands a new holder: the document's resize handler moves to it and takes its size.
					widthDocument.Event.ValueChanged -= document.Property_WidthDocumentChanged;
					(widthDocument = value).Event.ValueChanged += document.Property_WidthDocumentChanged;
					document.Property_WidthDocumentChanged(value, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Returning false keeps the grid from treating the width as changed; the value tracks
			/// Bounds through OnBoundsChanged instead.
			/// </summary>
			private bool ShouldSerializeWidthDocument()
			{
				return false;
			}

			/// <see cref="heightDocument"/>
			[MyCategory("String47")]
			[MyDisplayName("String154")]
			[TypeConverter(typeof(ValueTypeConverter))]
			public ValueProperty HeightDocument
			{
				get => heightDocument;
				set
				{
					// Same as WidthDocument: the height resize handler moves from the old holder
					// to the new one and then runs once with the new value, because assigning the
					// holder raises no ValueChanged of its own.
					heightDocument.Event.ValueChanged -= document.Property_HeightDocumentChanged;
					(heightDocument = value).Event.ValueChanged += document.Property_HeightDocumentChanged;
					document.Property_HeightDocumentChanged(value, EventArgs.Empty);
				}
			}

			private bool ShouldSerializeHeightDocument()
			{
				return false;
			}

			/// <summary>
			/// Not serialized; OnDeserialized in this class builds both step holders again with the
			/// same arguments as these initializers.
			/// </summary>
			[NonSerialized]
			private ValuePropertyEx stepGridVer = new ValuePropertyEx(2.5f, 1f,
				100f);

			/// <summary>
			/// Шаг сетки по вертикали.
			/// </summary>
			[MyCategory("String156")]
			[MyDisplayName("String157")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[Browsable(false)]
			public ValuePropertyEx StepGridVer
			{
				get => stepGridVer;
				set => stepGridVer = value;
			}

			private bool ShouldSerializeStepGridVer()
			{
				return false;
			}

			[NonSerialized]
			private ValuePropertyEx stepGridHor = new ValuePropertyEx(2.5f, 1f,
				100f);



			/// <summary>
			/// Шаг сетки по горизонтали.
			/// </summary>
			[MyCategory("String156")]
			[MyDisplayName("String158")]
			[TypeConverter(typeof(ValueTypeConverter))]
			[Browsable(false)]
			public ValuePropertyEx StepGridHor
			{
				get => stepGridHor;
				set => stepGridHor = value;
			}

			private bool ShouldSerializeStepGridHor()
			{
				return false;
			}
			#endregion

			#region methods

			/// <summary>
			/// Non-serialized fields come back null after deserialization, so both grid step
			/// holders are created again here.
			/// </summary>
			[OnDeserialized]
			[Obsolete]
			void OnDeserialized(StreamingContext sc)
			{
				stepGridHor = new ValuePropertyEx(2.5f, 1f, 100f);
				stepGridVer = new ValuePropertyEx(2.5f, 1f, 100f);
			}

			/// <summary>
			/// Builds a new property set for the same document with the constructor's default width
			/// and height. Current values and the key path are not carried over.
			/// </summary>
			public override object Clone()
			{
				return new PropertyDocument(Document);
			}

			/// <summary>
			/// The sender is the holder that changed; the size on the other axis is read from the
			/// stored horizontal holder.
			/// </summary>
			private void Event_StepGridVerChanged(object source, EventArgs args)
			{
				ValuePropertyEx valueProp = (ValuePropertyEx) source;
				SetGridCellSize(Convert.ToSingle(stepGridHor.Value),
					Convert.ToSingle(valueProp.Value));
			}

			private void Event_StepGridHorChanged(object source, EventArgs args)
			{
				ValuePropertyEx valueProp = (ValuePropertyEx) source;
				SetGridCellSize(Convert.ToSingle(valueProp.Value),
					Convert.ToSingle(stepGridVer.Value));
			}


			/// <summary>
			/// Casts the first view to DrawingView and changes its grid only while the grid is
			/// visible, so a step edited while the grid is hidden has no effect on the view.
			/// </summary>
			private void SetGridCellSize(float width, float height)
			{
				DrawingView dv = (DrawingView) document.Views[0];
				if (dv.Grid.Visible)
				{
					dv.Grid.FixedCellSize = new NSizeF(width, height);
					document.SmartRefreshAllViews();
				}
			}

			[Obsolete("Устаревшее")]
			void Event_WidthChanged(object source, EventArgs args)
			{
			}

			[Obsolete("Устаревшее")]
			void Event_HeightChanged(object source, EventArgs args)
			{
			}
			#endregion
			#region Dispose
			/// <summary>
			/// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
			/// </summary>
			/// <param name="disposing"></param>
			private void Dispose(bool disposing)
			{
				// The flag turns repeated calls into no-ops. It is NonSerialized, so a
				// deserialized instance starts out not disposed.
				if (!disposed)
				{
					if (disposing)
					{
						StepGridHor.ValueChanged -= Event_StepGridHorChanged;
						StepGridVer.ValueChanged -= Event_StepGridVerChanged;
					}
					disposed = true;
				}
			}

			/// <summary>
			/// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
			/// </summary>
			public void Dispose()
			{
				// Unsubscribes only the grid step handlers; the document's DetachFromEvents
				// removes the width and height handlers.
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			#endregion
		}

		/// <summary>
		/// Построитель документа.
		/// </summary>
		public sealed class Builder<T> where T : DrawingDocument
		{
			private readonly DeviceDescription _description;
			private readonly T _drawingDocument;

			/// <summary>
			/// Creates T through reflection with non-public binding, so the protected
			/// DrawingDocument(DeviceDescription) constructor, or a derived type's constructor with
			/// that signature, can be called.
			/// </summary>
			public Builder(DeviceDescription description)
			{
				_description = description;
				_drawingDocument = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
					null, new object[] { description }, CultureInfo.InvariantCulture);
			}

			/// <summary>
			/// Adds the device's service variables that the document does not already hold, then
			/// returns the builder for chaining.
			/// </summary>
			public Builder<T> AddServiceVariableDescriptors()
			{
				((DrawingDocument)_drawingDocument).AddServiceVariableDescriptors(_description.GetServiceVariableDescriptions(Brand.Current.GetTargetsSource()));
				return this;
			}

			/// <summary>
			/// Must be called before CreateInputsOutputs, which throws when no factory is set.
			/// </summary>
			public Builder<T> SetInputsOutputsFactory(InputsOutputsBaseFactory factoryIo)
			{
				((DrawingDocument)_drawingDocument).SetInputsOutputsFactory(factoryIo);
				return this;
			}

			/// <summary>
			/// Returns the one instance built in the constructor; calling again gives the same
			/// document.
			/// </summary>
			public T GetResult()
			{
				return _drawingDocument;
			}
		}

		/// <summary>
		/// Setup shared by the device and snapshot constructors: variable manager, empty update
		/// service, millimetre units, a transparent unframed background, routing settings and style
		/// sheets.
		/// </summary>
		protected DrawingDocument()
		{
			_variablesManager = new VariableInfoManager(this, new VariableInfoRepository(), this);
			_updateUserProgramService = DomainLayer.Services.EmptyUpdateProgramService.Instance;

			MeasurementUnit = (NMeasurementUnit)NGraphicsUnit.Millimeter;
			BackgroundStyle.FrameStyle.Visible = false;
			BackgroundStyle.FillStyle = new NColorFillStyle(Color.Transparent);
			// The serialization constructor also calls this, so every document starts with routing
			// and bridges disabled and a merge distance of zero.
			InitializeRoutingManager();

			InitializeStyleSheets(this);
		}

		/// <summary>
		/// The only path that marks the document as new; a null device throws before anything else
		/// is set.
		/// </summary>
		protected DrawingDocument(DeviceDescription deviceDescription)
			: this()
		{
			_deviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
			_isNewDocument = true;
		}

		/// <summary>
		/// Assigns base.UniqueId directly. This skips the override that re-stamps descriptors,
		/// which is harmless because the manager is still empty at this point.
		/// </summary>
		protected DrawingDocument(DrawingDocumentSnapshot snapshot) : this()
		{
			base.UniqueId = snapshot.UniqueId;
			Bounds = snapshot.Bounds; 
			_applicationVersionCreated = snapshot.ApplicationVersionCreated;

			_deviceDescription = snapshot.DeviceDescription;
			versionApplication = snapshot.LastChangingApplicationVersion;
			rectMove = snapshot.WorkRectangle;
		}

		/// <summary>
		/// Rebuilds a plain DrawingDocument, never a derived type, from a snapshot. It keeps only
		/// the variables that fail StandardVariableNameIsNullSpecification.
		/// </summary>
		internal static DrawingDocument FromSnapshot(DrawingDocumentSnapshot snapshot)
		{
			DrawingDocument document = new DrawingDocument(snapshot);

			var variableSpecification = new NotSpecification<IVariableDescriptor>(new StandardVariableNameIsNullSpecification());

			document.ManagerInfoVariables.AddRange(snapshot.VariableInfos.Where(item => variableSpecification.IsSatisfied(item)));
			return document;
		}

		/// <summary>
		/// Captures identity, bounds, versions, variables, device, work frame and key path. With no
		/// specification every variable is included. The running assembly version is stored as the
		/// last-changing version, and also as the creation version when none is stored; a missing
		/// assembly version throws.
		/// </summary>
		internal DrawingDocumentSnapshot CreateSnapshot(ISpecification<BaseVariableInfo>? variableSpecification = null)
		{
			string version = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? throw new InvalidOperationException();

			var variables = variableSpecification == null ? ManagerInfoVariables.GetVariables() : ManagerInfoVariables.GetVariables().Where(variableSpecification.IsSatisfied);
			return new DrawingDocumentSnapshot(UniqueId, Bounds, string.IsNullOrEmpty(_applicationVersionCreated) ? version : _applicationVersionCreated
				, variables, version, _deviceDescription, rectMove, property.KeyFileName);
		}

		/// <summary>
		/// Получить элементы, загружающие значения во внутренние переменные ПР.
		/// </summary>
		/// <returns></returns>
		internal IEnumerable<Element> GetVariableWritingElements()
		{
			// Looks only at direct nodes of the active layer, so elements on other layers are not
			// returned.
			return ActiveLayer.Nodes
				.OfType<Element>()
				.Where(item => item is ElementNetWriting || item is ElementVarSTORE);
		}

		/// <summary>
		/// The node-removing handler is detached while the three sheets are added and attached
		/// again afterwards. As a result it is attached on return whether or not it was attached
		/// before.
		/// </summary>
		internal static void InitializeStyleSheets(DrawingDocument doc)
		{
			doc.DetachFromChildrenChanged();
			doc.AddStyleSheet("QUESTION",
				new NColorFillStyle(Color.Silver),
				(NStrokeStyle)StrokeBlack.Clone());

			doc.AddStyleSheet(new NStyleSheet("WHITE")
			{
				Style =
				{
					FillStyle = new NColorFillStyle(Color.White),
					StrokeStyle = new NStrokeStyle(Color.Black),
					TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), Color.Black)
				}
			});

			doc.AddStyleSheet(new NStyleSheet("ServiceVariableStyle")
			{
				Style =
				{
					FillStyle = new NColorFillStyle(Color.FromArgb(116, 116, 116)),
					StrokeStyle = new NStrokeStyle(Color.Black),
					TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), Color.White)
				}
			});
			doc.AttachToChildrenChanged();
		}

		/// <summary>
		/// Добавление элемента в библиотеку.
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="element"></param>
		/// <param name="nameInLibrary"></param>
		/// <param name="drawing"></param>
		internal static void AddElementToLibrary(NLibraryDocument doc, ILibraryElement element, string nameInLibrary, DrawingDocument drawing)
		{
			// Wraps the element in a master in millimetre units under the given name and adds it
			// to the library document.
			NMaster master = new NMaster(element as INDiagramElement, NGraphicsUnit.Millimeter, nameInLibrary, element.Descriptor);
			doc.AddChild(master);

			// Only element blocks get a table, and an existing table for the same type name is
			// kept with its identifiers.
			if (element is ElementBlock eb && !drawing.ListTypesWithIdentificator.ContainsKey(eb.NameType))
			{
				drawing.ListTypesWithIdentificator[eb.NameType] =
					new SortedDictionary<int, Element>();
			}
		}

		/// <summary>
		/// Clears the new-document flag without writing anything.
		/// </summary>
		internal void MarkAsSaved()
		{
			_isNewDocument = false;
		}

		/// <summary>
		/// Конструктор serialize.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		protected DrawingDocument(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The serialization path does not run the parameterless constructor, so the variable
			// manager and the empty update service are created here too. Style sheets are rebuilt
			// later in OnDeserialized.
			_variablesManager = new VariableInfoManager(this, new VariableInfoRepository(), this);
			_updateUserProgramService = DomainLayer.Services.EmptyUpdateProgramService.Instance;

			if (DomainLayer.Project.ProjectDocumentTypeSpecification.Instance.IsSatisfied(GetType()))
			{
				versionApplication = null;
			}
			InitializeRoutingManager();
			// Reads fields cumulatively: each case reads its own field and jumps to the next lower
			// case. Schema 6 reads ApplicationVersionCreated, then Variables, then
			// VersionApplication (for project document types only), then PropertyDocument. Schema
			// 1 reads only RectMove and schema 2 reads nothing extra. Any other number returns
			// before the device is loaded, which leaves it null for OnDeserialized to reject.
			uint versionSchema = info.GetUInt32("VersionSchema");
			switch (versionSchema)
			{
				case 1:
					// Only schema 1 reads the saved frame. For later schemas rectMove stays empty
					// here, and OnDeserialized computes it from Bounds.
					rectMove = (NRectangleF)info.GetValue("RectMove", typeof(NRectangleF));
					break;
				case 2:
					break;
				case 3:
					property = (PropertyDocument)info.GetValue("PropertyDocument", typeof(PropertyDocument));
					break;
				case 4:
					if (ProjectDocumentTypeSpecification.Instance.IsSatisfied(GetType()))
					{
						versionApplication = info.GetString(nameof(VersionApplication));
					}
					goto case 3;
				case 5:
					_variablesManager.AddRange((List<BaseVariableInfo>)info.GetValue("Variables", typeof(List<BaseVariableInfo>)));
					goto case 4;
				case 6:
					_applicationVersionCreated = info.GetString(nameof(ApplicationVersionCreated));
					goto case 5;
				default:
					return;
			}

			// A stored null device ends deserialization with SerializationException.
			DeviceDescription description = (DeviceDescription)info.GetValue("DeviceDescription", typeof(DeviceDescription)) ??
				throw new SerializationException();

			// When the main form exists, the stored device is replaced by the current target
			// description found under the corrected name, and an unknown name throws with that
			// name in the message. Without the main form, the stored description is kept.
			if (Program.MainForm is {} mainForm)
			{
				string dev = GetCorrectDevValue(description.Dev);
				var device = mainForm.Presenter.GetDeviceTarget(dev)?.GetDeviceDescription();
				if (device == null)
				{
					throw new SerializationException(string.Format(Resources.String423, dev));
				}

				description = device;
			}

			_deviceDescription = description;

			// Adds the device's service variables that were not already loaded with the saved
			// variables.
			AddServiceVariableDescriptors(description.GetServiceVariableDescriptions(Brand.Current.GetTargetsSource()));
		}

		/// <summary>
		/// Сериализация.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The key names written here must match the ones the serialization constructor reads.
			// VersionApplication always receives the running version, not the stored one.
			string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

			base.GetObjectData(info, context);
			info.AddValue("VersionSchema", _versionSchema);
			info.AddValue("RectMove", rectMove);
			info.AddValue("DeviceDescription", _deviceDescription);
			info.AddValue("PropertyDocument", Property);
			info.AddValue(nameof(VersionApplication), appVersion);
			info.AddValue("Variables", new List<BaseVariableInfo>(_variablesManager.GetVariables()));
			// A document with no creation version gets the current version, so from its first save
			// onward the value stays the same.
			info.AddValue(nameof(ApplicationVersionCreated), string.IsNullOrEmpty(_applicationVersionCreated) ? appVersion : _applicationVersionCreated);
			// Saving counts as leaving the new state, as MarkAsSaved does.
			_isNewDocument = false;
		}

		/// <summary>
		/// Stops the base history service and registers a fresh HistoryManager and a search
		/// service. It creates default properties when none were loaded, then attaches the event
		/// handlers, which use both history and property.
		/// </summary>
		public override void CreateNonSerializedObjects()
		{
			base.CreateNonSerializedObjects();

			HistoryService.Stop();
			history = new HistoryManager();
			ServiceManager.AddService(history);
			ServiceManager.AddService(new SearchService(this));

			if (property == null)
			{
				property = new PropertyDocument(this, 297, 210);
			}

			AttachToEvents();
		}

		/// <summary>
		/// The order matters. Element ids are fixed before the base hook runs, and the frame is
		/// computed when it was not read. Style sheets are cleared and rebuilt. Variables are
		/// grouped by runtime type so service variables can be matched to the current device before
		/// every descriptor is stamped with the document id.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext sc)
		{
			new FixElementIdService()
				.Fix(Descendants(null, -1).Cast<INIdentifiable>());

			base.OnDeserialized();

			if (rectMove == NRectangleF.Empty)
			{
				rectMove = GetMoveRectangle();
			}

			// Clearing the sheets while the sink is paused keeps these removals from raising
			// document events, including NodeRemoving.
			EventSinkService.Pause();
			StyleSheets.RemoveAllChildren();
			EventSinkService.Resume();

			InitializeStyleSheets(this);

			Dictionary<Type, List<BaseVariableInfo>> variablesByType = _variablesManager.GetVariables().GroupBy(key => key.GetType())
				.ToDictionary(key => key.Key, element => element.ToList());

			// Checked after grouping and before the service variable work, which reads the device.
			if (_deviceDescription == null)
			{
				throw new SerializationException();
			}

			if (variablesByType.TryGetValue(typeof(ServiceVariableInfo), out var serviceVariables))
			{
				InitializeServiceVariables(serviceVariables);
			}


			SetOwnerVariableDescriptors(variablesByType.SelectMany(item => item.Value), UniqueId);

		}

		/// <summary>
		/// For each service variable the device defines now, a loaded one that compares equal gets
		/// the current descriptor instance, and a missing one is added. Loaded service variables
		/// the device no longer defines stay in place.
		/// </summary>
		private void InitializeServiceVariables(ICollection<BaseVariableInfo> serviceVariables)
		{
			foreach (VariableDescription serviceVariableDescriptor in _deviceDescription.GetServiceVariableDescriptions(Brand.Current.GetTargetsSource()))
			{
				if (serviceVariables.Cast<ServiceVariableInfo>().FirstOrDefault(item => Equals(item.VariableDescriptor, serviceVariableDescriptor)) is { } serviceVariable)
				{
					serviceVariable.VariableDescriptor = serviceVariableDescriptor;
				}
				else
				{
					_variablesManager.Add(new ServiceVariableInfo(serviceVariableDescriptor, UniqueId));
				}
			}
		}

		/// <summary>
		/// Maps two stored device identifiers, compared case-insensitively, to the names used for
		/// the target lookup. Any other value, null included, is returned unchanged.
		/// </summary>
		private static string GetCorrectDevValue(string dev)
		{
			if (string.Equals(dev, "pr120ha", StringComparison.OrdinalIgnoreCase))
			{
				return "PR120h";
			}

			if (string.Equals(dev, "pr200", StringComparison.OrdinalIgnoreCase))
			{
				return "PR200aca";
			}

			return dev;
		}

		/// <summary>
		/// Инициализация трассировки.
		/// </summary>
		private void InitializeRoutingManager()
		{
			NRoutingManager routingManager = RoutingManager;
			routingManager.Enabled = false;
			routingManager.MergePointDistance = 0;
			BridgeManager.Enabled = false;
		}

		/// <summary>
		/// Установка стиля трассировки.
		/// </summary>
		/// <param name="style"></param>
		internal void SetBridgeStyle(NBridgeStyle style)
		{
			Style.BridgeStyle = style;
		}

		/// <summary>
		/// Keeps the property values in step with Bounds. The frame is recomputed, and width and
		/// height are rounded to whole units: 297.4 becomes 297 and 297.5 becomes 298. The resize
		/// handlers are detached while the values are written, so the write does not run
		/// ResizeDocument and change Bounds again.
		/// </summary>
		protected override void OnBoundsChanged()
		{
			base.OnBoundsChanged();

			NRectangleF newBounds = Bounds;

			rectMove = GetMoveRectangle();
			property.WidthDocument.Event.ValueChanged -= Property_WidthDocumentChanged;
			property.HeightDocument.Event.ValueChanged -= Property_HeightDocumentChanged;
			property.WidthDocument.Value = (float)Math.Floor(newBounds.Width + 0.5F);

			property.HeightDocument.Value = (float)Math.Floor(newBounds.Height + 0.5F);

			property.WidthDocument.Event.ValueChanged += Property_WidthDocumentChanged;
			property.HeightDocument.Event.ValueChanged += Property_HeightDocumentChanged;
		}

		/// <summary>
		/// Draws the work frame over the base background, using the current frame fill and a clone
		/// of the black stroke.
		/// </summary>
		public override sealed void PaintBackground(NPaintContext context)
		{
			base.PaintBackground(context);

			NGraphics graphics = new NGraphics(context);
			//фон рамки

			graphics.PaintRectangle(backgroundRectMove, (NStrokeStyle)StrokeBlack.Clone(), rectMove);
		}

		/// <summary>
		/// When disposing, it unwires handlers first, then disposes every disposable child of each
		/// layer, then the properties, the history and the variable manager, and finally the base
		/// document.
		/// </summary>
		protected override sealed void Dispose(bool disposing)
		{
			if (disposing)
			{
				DetachFromEvents();

				foreach (NLayer layer in Layers)
				{
					foreach (IDisposable disposable in layer.Children(new NInstanceOfTypeFilter(typeof(IDisposable))))
					{
						disposable.Dispose();
					}
				}

				property.Dispose();
				history.Dispose();
				_variablesManager.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Attaches only the node-removing handler, which InitializeStyleSheets toggles on its own.
		/// </summary>
		internal void AttachToChildrenChanged()
		{
			EventSinkService.NodeRemoving += EventSinkService_NodeRemoving;
		}

		internal void DetachFromChildrenChanged()
		{
			EventSinkService.NodeRemoving -= EventSinkService_NodeRemoving;
		}

		/// <summary>
		/// The connection check handler can be toggled separately from the other handlers.
		/// </summary>
		internal void DetachFromConnectedEvents()
		{
			EventSinkService.Connecting -= EventSinkService_Connecting;
		}

		internal void AttachToConnectedEvents()
		{
			EventSinkService.Connecting += EventSinkService_Connecting;
		}

		/// <summary>
		/// Inverse of AttachToEvents. Each handler is removed once, so calls need to pair with
		/// attaches to avoid doubled or leftover subscriptions.
		/// </summary>
		internal void DetachFromEvents()
		{
			DetachFromConnectedEvents();

			EventSinkService.Disconnected -= EventSinkService_Disconnected;

			EventSinkService.NodeBoundsChanging -= EventSinkService_NodeBoundsChanging;

			DetachFromChildrenChanged();

			property.WidthDocument.Event.ValueChanged -= Property_WidthDocumentChanged;
			property.HeightDocument.Event.ValueChanged -= Property_HeightDocumentChanged;

		}

		internal void AttachToEvents()
		{
			AttachToConnectedEvents();
			EventSinkService.Disconnected += EventSinkService_Disconnected;

			EventSinkService.NodeBoundsChanging += EventSinkService_NodeBoundsChanging;
			AttachToChildrenChanged();

			property.WidthDocument.Event.ValueChanged += Property_WidthDocumentChanged;
			property.HeightDocument.Event.ValueChanged += Property_HeightDocumentChanged;
		}

		/// <summary>
		/// Обработка события изменения высоты документа.
		/// </summary>
		private void Property_HeightDocumentChanged(object source, EventArgs args)
		{
			// History is paused so that a height typed in the grid is not recorded for undo.
			// ResizeDocument(false) then extends the page when elements reach below the frame.
			history.Pause();
			ValueProperty p = (ValueProperty)source;
			Height = Convert.ToSingle(p.Value);
			ResizeDocument(false);
			history.Resume();
		}

		/// <summary>
		/// Обработка события изменения ширины документа.
		/// </summary>
		private void Property_WidthDocumentChanged(object source, EventArgs args)
		{
			// Width counterpart: history is paused, the width is applied, and ResizeDocument(true)
			// checks the right edge and moves the output elements to the new frame edge.
			history.Pause();
			ValueProperty p = (ValueProperty)source;
			Width = Convert.ToSingle(p.Value);
			ResizeDocument(true);
			history.Resume();
		}

		/// <summary>
		/// Обработка историй и соeдинителей при изменении размера фигуры.
		/// </summary>
		/// <param name="args"></param>
		private void EventSinkService_NodeBoundsChanging(NNodeBoundsCancelEventArgs args)
		{
			// Records the state of a shape before it moves or resizes: a routable connector by its
			// point list, any other shape by its location. Non-shapes, and changes made while
			// history is not recording, are ignored.
			if (!(args.Node is NShape shape) || !history.Recorded)
			{
				return;
			}

			// The first change opens a single group transaction, so several shapes changing in one
			// gesture share one undo step.
			if (!history.StartedGroup)
			{
				history.StartTransaction(
					new GroupAction("Bounds Changed", this));
			}

			switch (shape)
			{
				case NRoutableConnector rc:
					history.Record(new PropertyChangedAction(rc,
						new StateProperty("Points", rc.Points)));
					break;
				default:
					history.Record(new PropertyChangedAction(shape,
						new StateProperty(BaseViewModel.GetPropertyName<NPointF>(() => shape.Location), shape.Location)));
					break;
			}
		}

		/// <summary>
		/// Runs before a node leaves its parent. It opens a removal group when none is open and
		/// records a disconnect for connectors, clearing their stroke. It records removal from a
		/// layer, and unlinks a removed element from other elements and from property events.
		/// </summary>
		private void EventSinkService_NodeRemoving(NChildNodeCancelEventArgs args)
		{
			if (history.Recorded && !history.StartedGroup)
			{
				history.StartTransaction(() => new GroupAction("Remove node", this));
			}

			INNode removingNode = args.Child;

			if (removingNode is NRoutableConnector connector)
			{
				history.Record(() => new DisconnectAction(this, connector));

				connector.Style.StrokeStyle = null;
			}

			// Removal is recorded only when the parent is a layer directly; nodes removed from
			// inside other nodes are not recorded here.
			if (args.Node is NLayer layer)
			{
				history.Record(() => new RemoveElementAction(removingNode, layer));
			}

			if (removingNode is Element element)
			{
				element.OnRemovingElement();
				element.UnlinkFromAllElements();
				element.DetachFromPropertyEvents();
			}
		}

		/// <summary>
		/// Обработка события вставки фигуры в коллекцию документа.
		/// </summary>
		public async Task HandleNodeInsertedEvent(INNode insertedNode, IInitializeElementService initializeElementService)
		{
			// Any shape is recorded for undo first, and then exactly one branch runs per type. An
			// Element clears highlighted selection and runs its async insert hook. An empty text
			// shape is removed, and any other text shape goes behind the rest. A Connector gets
			// the custom style and a connect record. An IOrderSorting node gets the next order.
			// Because the branches exclude each other, an Element that also implements
			// IOrderSorting gets no order here.
			try
			{
				if (insertedNode is NShape shape && history.Recorded)
				{
					history.Record(new InsertElementAction(shape, ActiveLayer));
				}

				if (insertedNode is Element element)
				{
					DeselectNodes(GetMainView()?.Selection.Nodes ?? new NNodeList());

					await element.OnInsertedElement(initializeElementService).WithAggregatedExceptions();
				}
				else if (insertedNode is NTextShape ts)
				{
					if (ts.Length.Equals(0))
					{
						ActiveLayer.RemoveChild(insertedNode);
						return;
					}

					ts.SendToBack();

					if (ts.Tag is MyCreateTextTool.PropertyCommentShape propertyShape)
					{
						propertyShape.Parent = ts;
					}
				}
				else if (insertedNode is Connector connector)
				{
					// Any style that is not exactly Connector.NMyStyle is wrapped in a new one,
					// including derived style types.
					if (connector.Style == null || connector.Style.GetType() != typeof(Connector.NMyStyle))
					{
						connector.Style = new Connector.NMyStyle(connector.Style);
					}

					history.Record(() => new ConnectAction(this, connector));
				}
				else if (insertedNode is IOrderSorting orderSorting)
				{
					NDrawingDocument drawing = insertedNode.Drawing;
					if (drawing == null)
					{
						return;
					}

					Type type = insertedNode.GetType();
					List<IOrderSorting> list = (from item in drawing.ActiveLayer.Nodes.Where(item => item.GetType() == type && item != insertedNode)
						select (IOrderSorting)item).ToList();

					// Example: other nodes of the same exact type with orders 1, 4 and 2 give the
					// new node 5; with no such nodes it gets 1.
					orderSorting.Order = (list.Count > 0 ? list.Max(item => item.Order) : 0) + 1;
				}

			}
			catch (AggregateException exception)
			{
				MessageBoxEx.Show(string.Format(Resources.ElementNotInserted, insertedNode) + "<br/><br/>" + exception.Flatten().GetBaseException().Message, Brand.Current.AppTitle,
					MessageBoxButtons.OK, OwenSystemImages.Exclamation, GetMainView());

				// Removal of the node is posted to the synchronization context rather than done
				// inline, so it runs after this handler has finished. The same happens for both
				// exception paths.
				SynchronizationContext.Current.Post(CommandStackRestoreListState, null);
			}
			catch (Exception exception)
			{
				MessageBoxEx.Show(string.Format(Resources.ElementNotInserted, insertedNode) + "<br/><br/>" + exception.GetBaseException().Message, Brand.Current.AppTitle,
					MessageBoxButtons.OK, OwenSystemImages.Exclamation, GetMainView());

				SynchronizationContext.Current.Post(CommandStackRestoreListState, null);
			}

			void CommandStackRestoreListState(object? state)
			{
				ActiveLayer.RemoveChild(insertedNode);
				SmartRefreshAllViews();
			}
		}

		/// <summary>
		/// Обработка события разьединения соединителя и коннектора.
		/// </summary>
		private void EventSinkService_Disconnected(NConnectionEventArgs args)
		{
			// UniqueId2 is the port side. The element two levels above that port runs its
			// disconnect behaviour, and the program is marked for update even when no element owns
			// the port.
			INElement element = args.Document.GetElementFromUniqueId(args.UniqueId2);
			if (element == null)
			{
				return;
			}

			var parentElement = element.ParentNode.ParentNode as Element;

			parentElement?.GetDisconnectBehavior()
				.OnDisconnected(element as PortConnection);

			_updateUserProgramService.SetNeedUpdateProgram();
		}

		/// <summary>
		/// Обработка события соединения соединителя и коннектора.
		/// </summary>
		private void EventSinkService_Connecting(NConnectionCancelEventArgs args)
		{
			// A connector is attached one end at a time, and this handler runs for each end. The
			// first call parks the port in connector.Tag. The second call compares the parked port
			// with the new one: it resolves auto-typed ports, cancels on a type mismatch with a
			// converter hint, and then requires both elements to permit the connection. Otherwise
			// the connection is cancelled and history rolled back.
			if (args.Document.GetElementFromUniqueId(args.UniqueId1) is not NPlug port1)
			{
				return;
			}

			NShape connector = (NShape)port1.ParentNode.ParentNode;
			bool isFeedBackConnection = connector is FeedBackConnector;

			if (args.Document.GetElementFromUniqueId(args.UniqueId2) is not PortConnection port2)
			{
				return;
			}

			// A feedback connector gets its arrow set when its end lands on an input port.
			if (isFeedBackConnection &&
				port2.TypePort == PortType.Input)
			{
				FeedBackConnector.SetArrow(connector, port1);
			}

			// First end: the port is remembered and the connection is allowed without further
			// checks.
			if (connector.Tag == null)
			{
				connector.Tag = port2;
				return;
			}

			// Second end: Tag is cleared in every case, so the next pair of calls starts again; a
			// Tag that is not a port stops the check.
			PortConnection prevPort = connector.Tag as PortConnection;
			connector.Tag = null;
			if (prevPort == null)
			{
				return;
			}

			// Row 0 is (new, previous) and row 1 is (previous, new), so the loop applies the
			// auto-type rule from each side.
			PortConnection[,] ports =
			{
				{port2, prevPort},
				{prevPort, port2}
			};
			// Length 4 divided by Rank 2 gives 2 iterations, one per row.
			for (int i = 0; i < ports.Length / ports.Rank; i++)
			{
				// Every AUTO port on the element that owns the left port takes the right port's
				// type, or DIGITAL when the right port is also AUTO. Example with both AUTO: row 0
				// turns the new side to DIGITAL, and row 1 then sees the new port as DIGITAL and
				// turns the previous side to DIGITAL too.
				if (ports[i, 0].TypeLine == VariableType.AUTO_VARIABLE)
				{
					NShape el = ports[i, 0].ParentNode.ParentNode as Element;
					VariableType type = ports[i, 1].TypeLine == VariableType.AUTO_VARIABLE
						? VariableType.DIGITAL
						: ports[i, 1].TypeLine;
					if (el == null)
					{
						throw new InvalidOperationException();
					}
					if (type == VariableType.AUTO_VARIABLE)
					{
						throw new InvalidOperationException();
					}

					foreach (PortConnection p in ((NDiagramElementCollection)el.Ports).Nodes.OfType<PortConnection>().Where(item => item.TypeLine == VariableType.AUTO_VARIABLE))
					{
						p.TypeLine = type;
					}
				}
			}

			// Example: a previously attached DIGITAL input and a new ANALOG output differ. The
			// previous port is the input, so the hint names the converter for DIGITAL, and the
			// connection is cancelled.
			if (prevPort.TypeLine != port2.TypeLine)
			{
				string converterBlockName = GetConverterBlockName(prevPort.TypePort == PortType.Input
					? prevPort.TypeLine
					: port2.TypeLine);

				args.Cancel = true;
				CancelConnecting(connector);

				MessageBoxEx.Show(Resources.String159 + "<b>" + converterBlockName + "</b>.", Resources.String160,
					MessageBoxButtons.OK, OwenSystemImages.Information);

				return;
			}

			try
			{
				string message = string.Empty;
				// Checks ports[0,0] and ports[0,1], the new and the previous port. All stops at
				// the first refusal, leaving that element's text in message.
				if (Enumerable.Range(0,2).All(item => PermitConnection(ports[0, item], ref message)))
				{
					_updateUserProgramService.SetNeedUpdateProgram();
					return;
				}
				else
				{
					MessageBoxEx.Show(message, Resources.String160, MessageBoxButtons.OK, OwenSystemImages.Information);
					
				}
			}
			catch (Exception ex)
			{
				MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
					OwenSystemImages.Exclamation);
			}

			args.Cancel = true;
			CancelConnecting(connector);
		}

		/// <summary>
		/// Отмена соединения 
		/// </summary>
		/// <param name="connector"></param>
		private void CancelConnecting(INNode connector)
		{
			// The connector is deleted in one batch. When the batch cannot delete, nothing
			// changes; otherwise the open history transaction is rolled back before the delete.
			NNodeList list = new NNodeList
			{
				connector
			};

			NBatchDelete batchDelete = new NBatchDelete(this, list);
			if (!batchDelete.CanDelete(false))
			{
				return;
			}

			history.Rollback();
			batchDelete.Delete(false);
		}

		/// <summary>
		/// Подключается ли порт 2 к порту 1.
		/// </summary>
		private static bool PermitConnection(INNode portConnection, ref string message)
		{
			// A port must sit in an element's port collection. A port with no parent throws, and a
			// port whose grandparent is not an Element is refused.
			if (portConnection.ParentNode == null)
			{
				throw new InvalidOperationException(Resources.String480);
			}

			return portConnection.ParentNode.ParentNode is Element parent &&
				parent.PermitConnection(ref message);
		}

		/// <summary>
		/// Получает имя блока конвертирующего значения
		/// </summary>
		/// <param name="inputType">type of variable on input</param>
		/// <returns>converter name</returns>
		private static string GetConverterBlockName(VariableType inputType)
		{
			// ANALOG and INTEGER share one converter name. Any other type, AUTO_VARIABLE included,
			// throws NotSupportedException.
			switch (inputType)
			{
				case VariableType.ANALOG:
				case VariableType.INTEGER:
					return "\"TO INT\"";
				case VariableType.DIGITAL:
					return "\"TO BOOL\"";
				case VariableType.EXPRESSION:
					return "\"TO FLOAT\"";
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Only elements whose stroke is the highlight style instance, compared by reference, are
		/// deselected.
		/// </summary>
		private void DeselectNodes(NNodeList nodes)
		{
			foreach (INNode node in nodes)
			{
				if (node is Element element && element.Style != null && element.Style.StrokeStyle == NativeMethods.StyleHighlight)
				{
					element.Deselect(false);
				}
			}
		}

		public void DeleteConnectors(IList listElements)
		{
			// For each element not protected against deletion, it deselects the element and
			// deletes all of its connectors in one batch. Non-elements, protected elements and
			// batches that cannot delete are skipped, a failed delete throws with the error log,
			// and the elements themselves stay.
			foreach (INNode node in listElements)
			{
				Element el = node as Element;

				if (el == null)
				{
					continue;
				}

				if (el.Protection.Delete)
				{
					continue;
				}

				el.Deselect(false);

				NNodeList list = new NNodeList(el.GetConnectors().ToArray());
				NBatchDelete batchDelete = new NBatchDelete(this, list);

				if (!batchDelete.CanDelete(true))
				{
					continue;
				}

				NTransactionResult result = batchDelete.Delete(true);
				if (!result.Succeeded)
				{
					throw new InvalidOperationException(result.ErrorLog.ToString());
				}
			}
		}

		/// <summary>
		/// Автоматическое увеличение размера документа.
		/// </summary>
		internal void ResizeDocument(bool changedWidth)
		{
			// Grows the page, and never shrinks it, so element bounds stay inside the frame.
			// Example for width: frame right 280 and rightmost block right 279 give delta = 280 -
			// (279 + 3 + 4) = -6. Frame and page widen by 6, and each output moves to x = 286 -
			// 2.5 = 283.5.
			BeginUpdate();
			var rectangle = GetMoveRectangle();

			NNotFilter notFilter = null;
			if (changedWidth)
			{
				// For width, input and output elements are left out of the union, so elements on
				// the frame edge do not push the frame outward.
				notFilter = new NNotFilter(new NOrFilter(new INFilter[]{
					new NInstanceOfTypeFilter(typeof(BaseElementOutput)),
					new NInstanceOfTypeFilter(typeof(BaseElementInput))
				}));
			}

			NNodeList nodes = ActiveLayer.Children(notFilter);
			NRectangleF boundsChildren = NRectangleF.Empty;

			foreach (NShape child in nodes)
			{
				if (child is Element)
				{
					boundsChildren = NRectangleF.Union(boundsChildren, child.Bounds);
				}
			}

			NRectangleF documentBounds = Bounds;
			if (changedWidth)
			{
				float delta = rectangle.Right - (boundsChildren.Right + LEFT_OFFSET + 4f);
				if (delta < 0)
				{
					rectangle.Width += -delta;
					Bounds = new NRectangleF(Location, new NSizeF(documentBounds.Width - delta, documentBounds.Height));
				}
			}
			else
			{
				float delta = rectangle.Bottom - (boundsChildren.Bottom + TOP_OFFSET);
				if (delta < 0)
				{
					rectangle.Height += -delta;
					Bounds = new NRectangleF(Location, new NSizeF(documentBounds.Width, documentBounds.Height - delta));
				}
			}

			// Assigned after the Bounds change, so the frame keeps the grown rectangle computed
			// here.
			rectMove = rectangle;
			if (changedWidth)
			{
				foreach (Element output in ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(BaseElementOutput))))
				{
					output.Location = new NPointF(rectMove.Right - 2.5f, output.Location.Y);
				}
			}

			EndUpdate();

		}

		/// <summary>
		/// Добавление к документу ссылки на элемент, в котором есть ошибка
		/// </summary>
		/// <param name="element"></param>
		/// <param name="error"></param>
		public void AddErrorsElement(Element element, ClassError error)
		{
			// Adds the element under its error class at most once and switches it to the error
			// look. Repeating the same pair only applies the look again.
			if (!listErrorElements.TryGetValue(error, out IList<Element> listElements))
			{
				listElements = new List<Element>();
				listErrorElements[error] = listElements;
			}
			else if (listElements == null)
			{
				listElements = new List<Element>();
			}

			if (listElements.IndexOf(element) < 0)
			{
				listElements.Add(element);
			}

			element.SetErrorState();
		}

		/// <summary>
		/// Переносит список элементов у которых есть ошибки к элементам у которых нет ошибок
		/// </summary>
		public void ResetListErrorElements()
		{
			// Restores the default look of every listed element, once per class it is listed
			// under, then clears the table and refreshes the views. An empty table returns without
			// a refresh.
			Dictionary<ClassError, IList<Element>>.ValueCollection values = listErrorElements.Values;
			if (values.Count == 0)
			{
				return;
			}

			foreach (Element el in values.SelectMany(list => list))
			{
				el.SetDefaultState();
			}

			listErrorElements.Clear();
			SmartRefreshAllViews();
		}

		/// <summary>
		/// Cоздание вх и вх.
		/// </summary>
		public void CreateInputsOutputs()
		{
			// Throws ArgumentException until the Builder or SetInputsOutputsFactory has supplied a
			// factory.
			if (factoryInputsOutputs == null)
			{
				throw new ArgumentException(Resources.InputOutputFactoryNotDefined);
			}

			factoryInputsOutputs.CreateInputsOutputs(this);
		}

		/// <summary>
		/// Заполнение коллекций индетификаторов.
		/// </summary>
		/// <param name="types"></param>
		public void FillingIdentificators(string[] types)
		{
			//установка индитификаторов для элементов
			foreach (ElementBlock eb in ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(ElementBlock))))
			{
				// Each element block on the active layer adds its own identifier to the per-type
				// tables; the types argument is not read.
				eb.AddIdentificatorToCollection();
			}
		}

		protected virtual NRectangleF GetMoveRectangle()
		{
			// The frame is the page bounds, inset 10 units on both left and right when the active
			// layer holds any input element. Example: x 0 and width 297 with inputs give x 10 and
			// width 277.
			float indent = ActiveLayer.Nodes.OfType<BaseElementInput>().Any() ? 10 : 0;
			return new NRectangleF(Bounds.X + indent, Bounds.Y, Bounds.Width - indent * 2, Bounds.Height);
		}

		/// <summary>
		/// Сортировка элементов по местоположению в схеме объектов у которых индетификаторы являются вх/вых
		/// </summary>
		public void SortIdentificatorElements()
		{
			// Renumbers the blocks of each type from 1 in the order given by the coordinate
			// comparer. Example: three blocks numbered 7, 2 and 5 become 1, 2 and 3 by position.
			NodeCoordinatesComparer nodeCoordinatesComparer = NodeCoordinatesComparer.Instance;

			foreach (NNodeList nodeList in ListTypesWithIdentificator.Values.Cast<SortedDictionary<int, Element>>().Select(list => new NNodeList(list.Values)))
			{
				nodeList.Sort(nodeCoordinatesComparer);
				int identificator = 1;
				foreach (ElementBlock elementBlock in nodeList)
				{
					elementBlock.SetIdentificator(identificator++);
				}
			}
		}

		/// <summary>
		/// Возвращает заголовок документа.
		/// </summary>
		public virtual string Title => Resources.TitleProject;

		/// <summary>
		/// ToolTip для данного документа.
		/// </summary>
		public virtual string GetTooltipDocument()
		{
			// Returns the open project's file name, and throws when the main form's project is not
			// an opened or created project.
			OpenedOrCreatedProject project = Program.MainForm.Project as OpenedOrCreatedProject;
			if (project == null)
			{
				throw new InvalidOperationException();
			}
			return project.FileName;
		}


		/// <summary>
		/// Looks up the HistoryManager that CreateNonSerializedObjects registers.
		/// </summary>
		public IHistoryService GetHistoryService()
		{
			return (IHistoryService)GetServiceOfType(typeof(HistoryManager));
		}

		public IEnumerable<TNode> GetNodes<TNode>()
		{
			// Looks only at direct nodes of the active layer.
			return ActiveLayer.Nodes.OfType<TNode>();
		}

		internal void SetContainerFactory(BaseContainerFactory factory)
		{
			// The field is static, so this replaces the factory for every document in the process.
			containerFactory = factory;
		}

		/// <summary>
		/// Отображение порядка выполнения блоков
		/// </summary>
		internal void ShowOrderExecution(GroupOrder group)
		{
			// Throws before any change when the service is missing or the group yields no shapes.
			// Otherwise it adds a new active layer with the order shapes and wires label
			// validation and swap handlers. The document's edit handlers stay detached until
			// HideOrderExecution attaches them again.
			OrderLayerService olayerService = (OrderLayerService)ServiceManager.GetServiceOfType(typeof(OrderLayerService)) ?? throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ServiceNotFound, nameof(OrderLayerService)));

			List<ShapeOrderExecution> shapes = olayerService.CreateOrderShapes(group).ToList();
			if (shapes.Count <= 0)
			{
				throw new InvalidOperationException(Resources.String424);
			}

			NLayer layer = olayerService.CreateLayer(group);
			olayerService.InsertOrderShapes(layer, shapes);

			// Detached while the order layer is shown, so removals, connections and bounds changes
			// on it do not reach the scheme handlers.
			DetachFromEvents();
			Layers.AddChild(layer);
			ActiveLayerUniqueId = layer.UniqueId;

			foreach (ShapeOrderExecution shapeOrder in shapes)
			{
				NShape shape = shapeOrder;
				shape.Labels.DefaultLabel.PropertyChanged += DefaultLabel_PropertyChanged;
				shape.Labels.DefaultLabel.PropertyChanging += DefaultLabel_PropertyChanging;
			}

			SetBackgroundColor(NativeMethods.backgroundSimulator);
			UpdateAllViews();
		}

		/// <summary>
		/// Обработка события изменения порядка выполнения блока
		/// </summary>
		private static void DefaultLabel_PropertyChanging(NNodePropertyCancelEventArgs args)
		{
			// Only Text edits are checked. A value that does not parse as an integer is refused
			// with a message; the range is not checked here.
			if (!string.Equals(args.PropertyName, "Text", StringComparison.Ordinal))
			{
				return;
			}

			if (!int.TryParse(args.NewValue.ToString(), out int newValue))
			{
				MessageBoxEx.Show(Resources.String326, Brand.Current.AppTitle,
					MessageBoxButtons.OK, OwenSystemImages.Exclamation);

				args.Cancel = true;
				return;
			}
		}

		private void DefaultLabel_PropertyChanged(NNodePropertyEventArgs args)
		{
			// Swaps orders: the shape that holds the typed number takes the edited shape's old
			// order, and the edited shape takes the typed number. Example: shapes A=3 and B=5,
			// typing 5 into A gives A=5 and B=3. Highlights are cleared first.
			if (!string.Equals(args.PropertyName, "Text", StringComparison.Ordinal))
			{
				return;
			}

			ShapeOrderExecution curShape = args.Node.ParentNode.ParentNode as ShapeOrderExecution;
			if (curShape == null)
			{
				return;
			}

			NLayer layer = GetLayerOrderExecution(this);
			if (layer == null)
			{
				throw new InvalidOperationException(Resources.String327);
			}

			OrderLayerService olayersrv = (OrderLayerService)ServiceManager.GetServiceOfType(typeof(OrderLayerService));
			if (olayersrv == null)
			{
				throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ServiceNotFound, nameof(OrderLayerService)));
			}

			foreach (ShapeOrderExecution shape in layer.Children().OfType<ShapeOrderExecution>()
				.Where(item => item.Style.StrokeStyle == NativeMethods.StyleHighlight))
			{
				shape.Style.StrokeStyle = null;
			}

			int execOrder = int.Parse(curShape.Text, NumberFormatInfo.CurrentInfo);
			ShapeOrderExecution findShape = olayersrv.FindShape(layer, execOrder);

			EventSinkService.Pause();
			if (findShape is { })
			{
				// Reads curShape's ExecutionOrder before it is overwritten on the next step; the
				// event sink is paused around both assignments.
				findShape.ExecutionOrder = curShape.ExecutionOrder;
			}

			curShape.ExecutionOrder = execOrder;
			EventSinkService.Resume();

			// Starts the service timer with the 3000 ms timeout.
			olayersrv.StartTimer(TimeoutResetOrderExecution);
			SmartRefreshAllViews();
		}

		/// <summary>
		/// Cоздает заново порядка выполнения после коррекции схемы
		/// </summary>
		/// <param name="layer"></param>
		/// <param name="group"></param>
		internal void ReorderExecution(NLayer layer, GroupOrder group)
		{
			// Returns without change when the layer already shows this group. Otherwise it
			// replaces every shape with fresh ones for the group and wires their label handlers.
			// An empty result throws after the group check but before the layer is cleared.
			if (layer == null)
			{
				throw new InvalidOperationException(Resources.String327);
			}

			OrderLayerService olayerService = (OrderLayerService)ServiceManager.GetServiceOfType(typeof(OrderLayerService)) ?? throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ServiceNotFound, nameof(OrderLayerService)));

			if (olayerService.GetGroup(layer) == group)
			{
				return;
			}

			List<ShapeOrderExecution> shapes = olayerService.CreateOrderShapes(group).ToList();
			if (shapes.Count <= 0)
			{
				throw new InvalidOperationException(Resources.String424);
			}

			layer.RemoveAllChildren();
			foreach (ShapeOrderExecution shape in shapes)
			{
				layer.AddChild(shape);
				NShape labeledShape = shape;
				labeledShape.Labels.DefaultLabel.PropertyChanged += DefaultLabel_PropertyChanged;
				labeledShape.Labels.DefaultLabel.PropertyChanging += DefaultLabel_PropertyChanging;
			}

			SmartRefreshAllViews();
		}

		/// <summary>
		/// Удаляет отображение порядка выполнения блоков
		/// </summary>
		internal void HideOrderExecution(NLayer layer)
		{
			// The first layer becomes active again. Every listener is stripped from the order
			// shapes, the layer is removed, the default frame colour returns, and the edit
			// handlers detached by ShowOrderExecution are attached again.
			NLayer testLayer = (NLayer)Layers.GetChildAt(0);
			ActiveLayerUniqueId = testLayer.UniqueId;

			NDocumentEventSinkService documentEventSinkService = EventSinkService;
			foreach (ShapeOrderExecution obj in layer.Nodes.OfType<ShapeOrderExecution>())
			{
				obj.RemoveAllChildEventListeners();
				documentEventSinkService.RemoveAllNodeEventListeners(obj);
			}

			Layers.RemoveChild(layer);
			SetBackgroundColor(NativeMethods.backgroundDefault);
			AttachToEvents();
			UpdateAllViews();
		}

		/// <summary>
		/// Получает слой, который содержит отображение порядка выполнения блоков
		/// </summary>
		/// <returns>layer with visualized order of execution or null</returns>
		internal static NLayer GetLayerOrderExecution(IDocument document)
		{
			// Finds the layer by name; returns null for a non-diagram document or when no layer
			// has that name.
			return (document as NDrawingDocument)?.Layers.GetChildByName("LayerOrderExecution") as NLayer;
		}

		/// <summary>
		/// Получить отрисовываемую рамку с учетом смещения.
		/// </summary>
		public NRectangleF GetRectangle()
		{
			// Example: work frame x 10, width 277, height 210 gives x 13 and width 271, with y and
			// height unchanged because TOP_OFFSET is 0.
			return new NRectangleF(rectMove.Location.X + LEFT_OFFSET,
				rectMove.Location.Y + TOP_OFFSET,
				rectMove.Width - LEFT_OFFSET * 2,
				rectMove.Height - TOP_OFFSET);
		}

		private void SetInputsOutputsFactory(InputsOutputsBaseFactory factory)
		{
			factoryInputsOutputs = factory;
		}

		public BaseCompiler CreateCompiler(DrawingView view, bool isUpdatesIndicators = true)
		{
			// Unlike the CompilerFactory getter, which throws InvalidOperationException, this
			// throws ArgumentException when no factory is set.
			if (_compilerFactory == null)
			{
				throw new ArgumentException(Resources.CompilerFactoryNotDefined);
			}

			return _compilerFactory.CreateCompiler(view, _deviceDescription, isUpdatesIndicators);
		}

		internal void SetBackgroundColor(Color color)
		{
			// Takes effect at the next paint of the background.
			backgroundRectMove = new NColorFillStyle(color);
		}

		/// <summary>
		/// Переопределенный виртутальный метод ToString<p/>
		/// Выводит имя, прописанно в конструкторе для документов
		/// </summary>
		public override string ToString()
		{
			return Resources.MainSchemeString;
		}

		public Element FindByUniqueId(Guid elementId)
		{
			// Returns null when the id is unknown or belongs to something that is not an Element.
			return ActiveLayer.GetChildFromUniqueId(elementId) as Element;
		}

		public virtual IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
		{
			// This document adds no context menu commands; the method is virtual so derived
			// documents can supply them.
			yield break;
		}

		/// <summary>
		/// Подсвечивает злемент, что имеет предупреждение с описанием
		/// </summary>
		internal void HighlightWarningElement(NStyleableElement element, string tooltip)
		{
			// Does nothing without the warning service. Otherwise the element is registered and
			// given the tooltip, with ModifiedService paused around the change.
			NServiceManager sm = ServiceManager;

			WarningElementService service = (WarningElementService)sm.GetServiceOfType(typeof(WarningElementService));
			if (service == null)
			{
				return;
			}

			PauseModifiedService(() =>
			{
				service.AddElement(element);
				element.Style.InteractivityStyle = new NInteractivityStyle(tooltip);
			}, sm);
		}

		/// <summary>
		/// Сбрасывает всем соединителям подсветку
		/// </summary>
		internal void CommitConnectorsFlash()
		{
			// Removes the tooltip interactivity from every element the warning service returns
			// from CommitElements, with ModifiedService paused.
			if (!(ServiceManager.GetServiceOfType(typeof(WarningElementService)) is WarningElementService service))
			{
				return;
			}

			PauseModifiedService(() =>
			{
				foreach (INStyleable s in service.CommitElements())
				{
					s.Style.InteractivityStyle = null;
				}
			}, ServiceManager);
		}

		private static void PauseModifiedService(Action action, INServiceProvider serviceManager)
		{
			// Runs the action directly when no ModifiedService is registered, and inside its Pause
			// wrapper otherwise.
			ModifiedService ms = (ModifiedService)serviceManager.GetServiceOfType(typeof(ModifiedService));
			if (ms == null)
			{
				action();
				return;
			}

			ms.Pause(() => action());
		}

		internal void AddVariableDescriptors(IEnumerable<BaseVariableInfo> variableDescriptors)
		{
			// Each descriptor is added and then stamped with this document's id, keeping the
			// ownership rule of the manager.
			foreach (BaseVariableInfo variableDescriptor in variableDescriptors)
			{
				_variablesManager.Add(variableDescriptor);
				variableDescriptor.OwnerUniqueId = UniqueId;
			}
		}

		internal void AddVariableDescriptor(BaseVariableInfo variableInfo)
		{
			_variablesManager.Add(variableInfo);
			variableInfo.OwnerUniqueId = UniqueId;
		}

		internal void RemoveVariableDescriptors(IEnumerable<BaseVariableInfo> variableDescriptors)
		{
			// The input is copied first, so a caller may pass a query over the manager's own
			// variables while they are being removed.
			foreach (BaseVariableInfo variableDescriptor in variableDescriptors.ToList())
			{
				_variablesManager.Remove(variableDescriptor);
			}
		}

		internal IEnumerable<BaseVariableInfo> GetVariableDescriptors(Func<BaseVariableInfo, bool> filter = null)
		{
			return _variablesManager.GetVariables(filter);
		}

		internal IVariableSource GetVariablesSource()
		{
			return _variablesManager;
		}

		internal IVariableDescriptor GetVariableDescriptor(Guid idVariable)
		{
			return _variablesManager.GetVariableDescriptor(idVariable);
		}

		/// <summary>
		/// Вставка диаграммы.
		/// </summary>
		/// <param name="dataObject">Данные диаграммы для вставки.</param>
		/// <param name="progress"></param>
		/// <param name="drawingDocumentRepository">Интерфейс поиска документа</param>
		/// <returns>Список предупреждающих сообщений.</returns>
		/// <exception cref="InvalidOperationException">
		/// Бросает исключения с соответствующим сообщением об ошибке
		/// </exception>
		internal async Task<IEnumerable<string>> Paste(DrawingDataObject dataObject, IProgressHost<int> progress, IDrawingDocumentRepository drawingDocumentRepository, Device device, IMappingParameterRepository mappingParameterRepository)
		{
			var permittedTargetsSpecification = new CheckClipboardDataForCompatibility();
			// Rejects clipboard data from an incompatible application version before history is
			// touched; data with no version skips the check.
			if (dataObject.ApplicationVersion != null && !permittedTargetsSpecification.CheckByVersion(Version.Parse(dataObject.ApplicationVersion), NativeMethods.ApplicationVersion))
			{
				throw new InvalidOperationException(Resources.WrongClipboardDataVersion);
			}

			try
			{
				// The paste runs in one group transaction. It is committed and history restarted
				// even when the paste service throws, and the returned strings are the service's
				// warnings.
				history.StartTransaction(new GroupAction("Pasting", this));

				return await ((IPasteService)GetServiceOfType(typeof(IPasteService)))
					.Paste(dataObject, this, progress, drawingDocumentRepository, device, mappingParameterRepository);
			}
			finally
			{
				history.Commit();
				history.Start();
			}
		}

		private static void SetOwnerVariableDescriptors(IEnumerable<BaseVariableInfo> variableInfos, Guid documentUniqueId)
		{
			// Stamps each descriptor with the given document id.
			foreach (BaseVariableInfo variableDescriptor in variableInfos)
			{
				variableDescriptor.OwnerUniqueId = documentUniqueId;
			}
		}

		internal void SetUpdateProgramService(IUpdateUserProgramService updateUserProgram)
		{
			// Succeeds only while the empty placeholder is installed; null throws.
			if (!ReferenceEquals(_updateUserProgramService, DomainLayer.Services.EmptyUpdateProgramService.Instance))
			{
				throw new InvalidOperationException();
			}
			_updateUserProgramService = updateUserProgram ?? throw new ArgumentNullException(nameof(updateUserProgram));
		}

		public void SetNeedUpdateProgram()
		{
			// While PauseCompilingServiceAsync runs, this reaches the empty service.
			_updateUserProgramService.SetNeedUpdateProgram();
		}


		public Task CancelUpdateProgram()
		{
			return _updateUserProgramService.CancelUpdateProgram();
		}

		/// <summary>
		/// Заменить макро элемент
		/// </summary>
		/// <param name="oldElement"></param>
		/// <param name="newElement"></param>
		/// <param name="deserializedElementService"></param>
		/// <returns></returns>
		public async Task ReplaceMacroElement(ElementMacro oldElement, ElementMacro newElement, IInitializeElementService deserializedElementService)
		{
			// Replaces a macro element in place. The location is copied and one undo group opened
			// when none is open, and port links are matched before anything is removed. Then the
			// old connectors and element are removed, the new element is added, initialised,
			// numbered and reconnected, and properties are copied, all with program updates
			// suspended.
			newElement.Location = oldElement.Location;
			if (history.Recorded && !history.StartedGroup)
			{
				history.StartTransaction(() => new GroupAction("Replace macro element", this));
			}

			// Must run before removal, since it reads the old element's live connections.
			var restoreConnectionDictionary = FindSuitablePortsConnections(oldElement, newElement);
			await PauseCompilingServiceAsync(async () =>
			{
				foreach (var connector in oldElement.GetConnectors())
				{
					ActiveLayer.RemoveChild(connector);
				}
				ActiveLayer.RemoveChild(oldElement);

				// The add runs with the event sink paused, so it raises no document events; the
				// element's insert hook is awaited explicitly afterwards.
				ServiceStatus pauseState = EventSinkService.PauseEx();
				try
				{
					ActiveLayer.AddChild(newElement);
				}
				finally
				{
					EventSinkService.ResumeEx(pauseState);
				}
				await newElement.OnInsertedElement(deserializedElementService).WithAggregatedExceptions();
				// The new element keeps the old identifier and properties, so the replaced macro
				// keeps its place in the numbering.
				// Where another instance of the new macro holds that number, it keeps the free one it was given.
				if (!(ListTypesWithIdentificator.TryGetValue(newElement.NameType, out var numbers) && numbers.TryGetValue(oldElement.Identificator, out var holder) && holder != newElement))
					newElement.SetIdentificator(oldElement.Identificator);
				history.Record(new InsertElementAction(newElement, ActiveLayer));
				// Runs after the insert record, so the recreated connectors follow the new element
				// in history.
				ReconnectElement(oldElement, newElement, restoreConnectionDictionary);
				newElement.CopyProperties(oldElement);
			});

			_updateUserProgramService.SetNeedUpdateProgram();
		}

		private static Dictionary<PortConnection, IEnumerable<(NRoutableConnector, NShape, Guid)>> FindSuitablePortsConnections(Element oldElement, Element newElement)
		{
			// Each old port whose direction, type and label are unique among the old ports is
			// mapped to its new-side match. The mapping is kept only when exactly one new port
			// matches. Ports with no match or several matches lose their connections.
			var connectionDictionary = new Dictionary<PortConnection, IEnumerable<(NRoutableConnector, NShape, Guid)>>();
			foreach (var port in GetUniqueNonSuitablePorts(((NDiagramElementCollection)((NShape)oldElement).Ports).Nodes.OfType<PortConnection>()))
			{
				var suitablePorts = ((NDiagramElementCollection)((NShape)newElement).Ports).Nodes.OfType<PortConnection>().Where(p => IsSuitable(p, port)).ToList();
				if (suitablePorts.Count == 1)
				{
					// Materialised now, while the old element's connectors still exist.
					var connectedPorts = port.GetConnectionData().ToList();
					connectionDictionary.Add(suitablePorts.First(), connectedPorts);
				}
			}

			return connectionDictionary;
		}

		private static IEnumerable<PortConnection> GetUniqueNonSuitablePorts(IEnumerable<PortConnection> collection)
		{
			// Yields the ports that no other port in the collection matches by direction, line
			// type and label. Example: two same-typed inputs with the same label are both dropped,
			// while a lone output is kept.
			var collectionList = collection.ToList();
			foreach (var port in collectionList)
			{
				if (!collectionList.Except(new[] { port }).Any(item => IsSuitable(item, port)))
				{
					yield return port;
				}
			}
		}

		/// <summary>
		/// Восоздает разорванные соединенения с новым макро элементом
		/// </summary>
		/// <param name="oldElement"></param>
		/// <param name="newElement"></param>
		/// <param name="connectionDictionary"></param>
		private void ReconnectElement(Element oldElement, Element newElement, Dictionary<PortConnection, IEnumerable<(NRoutableConnector connector, NShape elem, Guid id)>> connectionDictionary)
		{
			// Recreates each recorded connection from the new port to the port found by id on the
			// other shape. When the other shape was the old element itself, the matching port on
			// the new element is used instead. A self-loop end with no match, or a pair that is
			// already connected, is skipped.
			foreach (var pair in connectionDictionary)
			{
				PortConnection disconnectedPort = pair.Key;
				foreach (var (connector, shape, id) in pair.Value)
				{
					PortConnection connectingPort = ((NDiagramElementCollection)shape.Ports).Nodes.OfType<PortConnection>().First(n => ((NDiagramElement)n).UniqueId == id);
					// Self-connection case: the far end also belonged to the replaced element, so
					// its counterpart is looked up on the new one.
					if (shape == oldElement)
					{
						connectingPort = ((NDiagramElementCollection)((NShape)newElement).Ports).Nodes.OfType<PortConnection>()
							.FirstOrDefault(p => IsSuitable(p, connectingPort));
					}

					if (connectingPort != null && !PortConnection.HasConnection(disconnectedPort, connectingPort))
					{
						var recreatedConnector = connector.RecreateConnection(disconnectedPort, connectingPort);

						ActiveLayer.AddChild(recreatedConnector);
						recreatedConnector.ConnectTo(disconnectedPort, connectingPort);
					}
				}
			}
		}

		private static bool IsSuitable(PortConnection port1, PortConnection port2)
		{
			// A null second port never matches. Otherwise direction, line type and label text must
			// all be equal, with labels compared ordinally; both ports must belong to macro
			// elements, since reading a label throws otherwise.
			if (port2 == null)
			{
				return false;
			}

			string namePort1 = GetMacroPortName(port1);
			string namePort2 = GetMacroPortName(port2);

			return port1.TypePort == port2.TypePort
					&& port1.TypeLine == port2.TypeLine
					&& string.Equals(namePort1, namePort2);
		}

		/// <summary>
		/// Получает имя порта макроэлемента
		/// </summary>
		/// <param name="port"></param>
		/// <returns></returns>
		private static string GetMacroPortName(PortConnection port)
		{
			ElementMacro elementMacro = port.Shape as ElementMacro;
			if (elementMacro == null)
			{
				throw new InvalidOperationException();
			}

			// Labels are the macro's text primitives whose name contains TextPrimitive, in
			// collection order: inputs come first by input index, then outputs offset by the input
			// count.
			var textPrimitives = ((NDiagramElementCollection)elementMacro.Primitives).Nodes
				.OfType<NTextPrimitive>()
				.Where(tp => tp.Name.Contains("TextPrimitive"))
				.ToList();
			switch (port.TypePort)
			{
				case PortType.Input:
					int numberInput = GetPortTypeIndex(elementMacro, port);
					return textPrimitives[numberInput]?.Text;
				case PortType.Output:
					// Example: a macro with 3 inputs reads its second output's label at index 1 +
					// 3 = 4.
					int inputPortNumber = ((NDiagramElementCollection)((NShape)elementMacro).Ports).Nodes.OfType<PortConnection>().Count(n => n.TypePort == PortType.Input);
					int numberOutput = GetPortTypeIndex(elementMacro, port) + inputPortNumber;
					return textPrimitives[numberOutput]?.Text;
				default:
					throw new ArgumentOutOfRangeException(nameof(port.TypePort));
			}
		}

		private static int GetPortTypeIndex(Element element, PortConnection port)
		{
			// Position of the port among ports of the same direction, in port collection order; -1
			// when the port is not found.
			return ((NDiagramElementCollection)((NShape)element).Ports).Nodes.OfType<PortConnection>()
				.Where(n => n.TypePort == port.TypePort).ToList().IndexOf(port);
		}

		internal async Task PauseCompilingServiceAsync(Func<Task> action)
		{
			// Cancels any running update and installs the empty service, so calls to
			// SetNeedUpdateProgram inside the action are dropped. The previous service is restored
			// even when the action throws.
			await _updateUserProgramService.CancelUpdateProgram();
			var prev = Interlocked.Exchange(ref _updateUserProgramService, DomainLayer.Services.EmptyUpdateProgramService.Instance);
			try
			{
				await action.Invoke().WithAggregatedExceptions();
			}
			finally
			{
				Interlocked.Exchange(ref _updateUserProgramService, prev);
			}
		}

		public void RunUnrecordedAction(Action action)
		{
			// History is resumed even when the action throws.
			history.Pause();
			try
			{
				action();
			}
			finally
			{
				history.Resume();
			}
		}

		public void RemoveNodes(NNodeList nodes)
		{
			// Connectors of unprotected elements are removed first. Then each listed node still on
			// the active layer is removed, and nodes already gone are skipped.
			DeleteConnectors(nodes);
			foreach(INNode node in nodes)
			{
				if (ActiveLayer.Nodes.Contains(node))
				{
					ActiveLayer.RemoveChild(node);
				}
			}
		}

		/// <summary>
		/// Соединить два порта.
		/// </summary>
		public void Connect(PortConnection from, PortConnection to, IConnectorFactory factory)
		{
			// Builds an orthogonal path with the vertical segment at the midpoint x. Example: from
			// x 10 and to x 50 give 50 - 40 / 2 = 30, so the points are (10, y1), (30, y1), (30,
			// y2) and (50, y2).
			float xOfLine = Math.Max(from.Location.X, to.Location.X) - Math.Abs(from.Location.X - to.Location.X) / 2f;

			var points = new List<NPointF>
			{
				from.Location,
				new NPointF(xOfLine, from.Location.Y),
				new NPointF(xOfLine, to.Location.Y),
				to.Location
			};

			var connector = factory.Create(points, from, to, false);
			ActiveLayer.AddChild(connector);
			connector.ConnectTo(from, to);
		}

		private void AddServiceVariableDescriptors(IEnumerable<VariableDescription> serviceVariableDescriptions)
		{
			// Set difference by descriptor equality: only service variables the document does not
			// already hold get new entries owned by this document, so a second call adds nothing.
			IEnumerable<VariableDescription> variableDescriptions = serviceVariableDescriptions.Except(_variablesManager.GetVariables().OfType<ServiceVariableInfo>().Select(item => item.VariableDescriptor));

			_variablesManager.AddRange(variableDescriptions.Select(item => new ServiceVariableInfo(item, UniqueId)));
		}
	}
}
