/*
 * Holds the state of the main editor window: its presenters, the device it is tied to and that
 * device's description, the current project state, the active document, and the docking, menu,
 * toolbar and status-bar controls. Most members are thin properties that pass these objects to
 * presenters and services through the many view interfaces the form implements. One of these is
 * IProgress, through which the form receives progress reports as (int, object) pairs. The two
 * custom events keep their handlers in an EventManager under key objects owned by each form. The
 * constructor sets the thread culture first and only then calls InitializeComponent.
 */
using ProgramRelayFBD.DomainLayer.Helper;
using AQteck;
using AQteck.MessageBox;
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Ninject;
using Owen.Compiling;
using Owen.ControlLibrary;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;
using Simulator;
using STContext.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Timer = System.Timers.Timer;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources;
using ProgramRelayFBD.Models;
using NCommand = Nevron.UI.WinForm.Controls.NCommand;
using NCommandBarsManager = Nevron.UI.WinForm.Controls.NCommandBarsManager;
using File = System.IO.File;
using UnhandledExceptionEventArgs = System.UnhandledExceptionEventArgs;
using ProgramRelayFBD.DomainLayer.Project;

namespace ProgramRelayFBD.PresentationLayer
{
	public partial class Form1 : NForm, ILibraryView, IFormView, IWindow, IModifiedEventHandler, IDockManagerContainer, 
		IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int,object>>,
		IDeviceDescriptor
	{
		#region Кнопки

		/// <summary>
		/// Gives code in this assembly the time-simulator button. The getter only returns the
		/// readonly field, so it yields null if no constructor assigned it.
		/// </summary>
		internal NButton PanelTimeSimulator
		{
			get
			{
				return panelTimeSimulator;
			}
		}

		/// <summary>
		/// Gives assembly code the clickable port panel of the status bar without widening the
		/// private access of the designer field behind it.
		/// </summary>
		internal ClickableStatusPanel StatusPanelPort
		{
			get
			{
				return statusPanelPort;
			}
		}

		/// <summary>
		/// Returns the same private statusNameDevice control, so anything set through this property
		/// acts directly on the status-bar panel the user sees.
		/// </summary>
		internal ClickableStatusPanel StatusPanelNameDevice
		{
			get
			{
				return statusNameDevice;
			}
		}

		#endregion

		#region Свойства, Поля

		/// <summary>
		/// The three presenters are readonly, so each reference can only come from an initializer
		/// or a constructor. After construction the form keeps the same presenter objects for its
		/// whole life.
		/// </summary>
		private readonly LibraryPresenter _presenterLibrary;
		private readonly SerializationPresenter _serializationPresenter;
		private readonly FormPresenter _presenter;

		/// <summary>
		/// The document container the form currently treats as active. It starts as null, so users
		/// of ActiveView must cope with the state in which no document has been activated yet.
		/// </summary>
		private Owen.ExternalInterfaces.Interfaces.IDocumentContainer _curActiveView = null;

		/// <summary>
		/// Backing store for the custom events below. Instead of one delegate field per event,
		/// handlers are registered here under a key object. The initializer runs before the
		/// constructor body, so the manager already exists when InitializeComponent runs.
		/// </summary>
		private readonly Managers.EventManager eventManager = new Managers.EventManager();

		/// <summary>
		/// Свойство определяющее событие во время калибровки
		/// </summary>
		public event EventHandler CalibratingDevice
		{
			// Subscribing and unsubscribing both go through eventManager with
			// CalibratingDeviceKey. Because the key is a new object for each form, two Form1
			// instances never share a handler list.
			add
			{
				eventManager.AddHandler(CalibratingDeviceKey, value);
			}
			remove
			{
				eventManager.RemoveHandler(CalibratingDeviceKey, value);
			}
		}

		/// <summary>
		/// Follows the same pattern as CalibratingDevice but is keyed by ClosedAllDocumentsKey. A
		/// handler added to one event cannot be removed through the other, because the two keys are
		/// distinct objects.
		/// </summary>
		public event EventHandler ClosedAllDocuments
		{
			add
			{
				eventManager.AddHandler(ClosedAllDocumentsKey, value);
			}
			remove
			{
				eventManager.RemoveHandler(ClosedAllDocumentsKey, value);
			}
		}
		
		/// <summary>
		/// Keys for eventManager that carry no data; only their reference identity matters.
		/// FindFocusedCommandKey and DeviceConnectedChangedKey are declared next to the two keys
		/// that the events above use.
		/// </summary>
		private readonly object CalibratingDeviceKey = new object();
		private readonly object FindFocusedCommandKey = new object();
		private readonly object ClosedAllDocumentsKey = new object();
		private readonly object DeviceConnectedChangedKey = new object();

		/// <summary>
		/// Bindable one-way, so a binding source pushes its value into the control. Get and set go
		/// straight to progressBar1.Properties.Maximum. For example, with a minimum of 0, Maximum
		/// 40 and Value 10 show a bar that is a quarter full.
		/// </summary>
		[Bindable(true, BindingDirection.OneWay)]
		public int ProgressLibraryMaxValue
		{
			get
			{
				return progressBar1.Properties.Maximum;
			}
			set
			{
				progressBar1.Properties.Maximum = value;
			}
		}

		/// <summary>
		/// Writes straight into the progress bar's Value. This setter does no range check against
		/// ProgressLibraryMaxValue; it only forwards the number.
		/// </summary>
		[Bindable(true, BindingDirection.OneWay)]
		public int ProgressLibraryValue
		{
			get
			{
				return progressBar1.Properties.Value;
			}
			set
			{
				progressBar1.Properties.Value = value;
			}
		}

		/// <summary>
		/// Toggles the Visible flag of the whole progressBar1 control. Binding false hides the bar,
		/// while its Value and Maximum keep their last settings.
		/// </summary>
		[Bindable(true, BindingDirection.OneWay)]
		public bool ProgressLibraryVisibled
		{
			get
			{
				return progressBar1.Visible;
			}
			set
			{
				progressBar1.Visible = value;
			}
		}

		/// <summary>
		/// Presenter
		/// </summary>
		public LibraryPresenter LibraryPresenter
		{
			get
			{
				return _presenterLibrary;
			}
		}

		/// <summary>
		/// Exposes the element-initialization service only through its interface, so callers see
		/// IInitializeElementService and not the concrete object.
		/// </summary>
		public IInitializeElementService InitializeElementService => _initializeElementService;

		/// <summary>
		/// Presenter
		/// </summary>
		public FormPresenter Presenter
		{
			get
			{
				return _presenter;
			}
		}

		public SerializationPresenter SerializationPresenter
		{
			get
			{
				return _serializationPresenter;
			}
		}

		/// <summary>
		/// Created non-signaled. An AutoResetEvent lets one waiting thread through per Set and then
		/// returns to non-signaled by itself. Two Set calls with no waiter in between therefore
		/// release only one later wait.
		/// </summary>
		private readonly AutoResetEvent _eventInterval = new AutoResetEvent(false);

		/// <summary>
		/// Менеджер уведомления о разного
		/// рода событиях.
		/// </summary>
		public PopupNotifyService PopupNotifyService
		{
			// Returns messageTool, which is neither readonly nor initialized, so the property
			// gives whichever instance was last assigned, or null.
			get
			{
				return messageTool;
			}
		}

		public VisibledStatusPanel StateStatusPanels
		{
			get
			{
				return stateStatusPanels;
			}
		}

		/// <summary>
		/// Returns the child commands of commandStatusPanels as an array. The NCommand objects in
		/// it are the ones in the menu, so changing their properties changes the menu itself.
		/// </summary>
		public NCommand[] CommandsStatusPanel
		{
			get
			{
				return commandStatusPanels.Commands.ToArray();
			}
		}

		/// <summary>
		/// Docking
		/// </summary>
		public NDockManager DockManager
		{
			get
			{
				return dockManager;
			}
		}

		/// <summary>
		/// Starts as typeof(MyLibraryDocument) and is exposed read-only through
		/// TypeLibraryDocument. The field is not readonly, so code inside the class can still
		/// replace the type.
		/// </summary>
		private System.Type typeLibraryDocument = typeof(MyLibraryDocument);
		/// <summary>
		/// Readonly reference to a list that ListModuleDescriptions hands out directly. Callers add
		/// to or clear this same list, and the form never swaps it for another.
		/// </summary>
		private readonly List<ModuleDescription> listModuleDescriptions = new List<ModuleDescription>();
		
		/// <summary>
		/// Устройство к которому подключились
		/// </summary>
		private DeviceDescription _connectedDescription = null;

		/// <summary>
		/// Plain field behind the public Device property, whose setter stores any value, null
		/// included, with no check and no notification.
		/// </summary>
		private Device _device;

		private readonly IDeviceTargetRepository _deviceTargetRepo;

		public Device Device
		{
			get
			{
				return _device;
			}
			set
			{
				_device = value;
			}
		}

		/// <summary>
		/// Read-only from outside the class. It stays null until something inside the class assigns
		/// it, so readers must handle the case where no device is connected.
		/// </summary>
		public DeviceDescription ConnectedDescription
		{
			get
			{
				return _connectedDescription;
			}
		}

		/// <summary>
		/// Список модулей
		/// </summary>
		public List<ModuleDescription> ListModuleDescriptions
		{
			get
			{
				return listModuleDescriptions;
			}
		}

		/// <summary>
		/// The project state starts as the ClosedProject.Instance object rather than null, so code
		/// can query Project before anything is opened. The setter replaces the state with no
		/// checks, null included.
		/// </summary>
		private IProjectState _projectInState = ClosedProject.Instance;

		public IProjectState Project
		{
			get
			{
				return _projectInState;
			}
			set
			{
				_projectInState = value;
			}
		}

		/// <summary>
		/// Returns the form itself, so callers that only hold the IWindow interface can still reach
		/// the Windows Forms Form object.
		/// </summary>
		public System.Windows.Forms.Form Window
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Plain get and set over _curActiveView. Setting it does not activate or focus any
		/// document; it only records which container the form treats as active.
		/// </summary>
		public Owen.ExternalInterfaces.Interfaces.IDocumentContainer ActiveView
		{
			get
			{
				return _curActiveView;
			}
			set
			{
				_curActiveView = value;
			}
		}

		/// <summary>
		/// Команда для удаления библиотеки мастеров
		/// </summary>
		public NCommand CommandRemoveLibraryMaster { get; private set; }

		/// <summary>
		/// Тип библиотечного документа
		/// </summary>
		public System.Type TypeLibraryDocument
		{
			get
			{
				return typeLibraryDocument;
			}
		}

		/// <summary>
		/// Returns the dictionary reference itself. The backing field has no initializer, so this
		/// is null until assigned, and callers that edit the lists change the table the form holds.
		/// </summary>
		public System.Collections.Generic.Dictionary<Owen.ProgrammableRelay.StorageType, System.Collections.Generic.IList<Owen.ProgrammableRelay.AddressOutside>> TableAddressModbus
		{
			get
			{
				return tableAddressModbus;
			}
		}

		/// <summary>
		/// Readonly, so it is set only during construction; PanelTimeSimulator exposes it to the
		/// assembly.
		/// </summary>
		private readonly NButton panelTimeSimulator;
		private readonly NControlHostCommand _commandDateTime;
		public ValuePropertyColor ColorBackgroundValue { get; set; }

		#endregion

		// инициализация формы
		public Form1()
		{
			// set the current culture to the selected language when application starts
			_selectedCulture = GetSelectedCulture();

			// CurrentCulture drives number and date formatting, while CurrentUICulture drives
			// resource lookup. Both are set on this thread before InitializeComponent, so the
			// controls it builds get the chosen culture.
			Thread.CurrentThread.CurrentCulture = _selectedCulture;
			Thread.CurrentThread.CurrentUICulture = _selectedCulture;
			// Passes the same culture object that was read once by GetSelectedCulture, so all
			// three culture settings agree.
			System.Threading.Thread.CurrentThread.SetDefaultCultureForAllThreads(_selectedCulture);
			// Runs only after the culture is set. Field initializers, such as the plugin commands'
			// Resources text, ran earlier, before the constructor body began.
			InitializeComponent();
		}

		/// <summary>
		/// Backing field of PopupNotifyService. It is not readonly and has no initializer.
		/// </summary>
		private ProgramRelayFBD.ApplicationLayer.PopupNotifyService messageTool;

		/// <summary>
		/// Keyed by storage type, with each entry holding a list of AddressOutside values. It is
		/// handed out unchanged through TableAddressModbus.
		/// </summary>
		private System.Collections.Generic.Dictionary<Owen.ProgrammableRelay.StorageType, System.Collections.Generic.IList<Owen.ProgrammableRelay.AddressOutside>> tableAddressModbus;

		private VisibledStatusPanel stateStatusPanels;
		/// <summary>
		/// A callback that takes a sender and ActionEventArgs&lt;string&gt; and returns bool. It is
		/// null until assigned.
		/// </summary>
		private System.Func<object, Owen.General.ActionEventArgs<string>, bool> exportElements;
		private readonly HelpProvider helpProvider;
		private readonly HelloFormPresenter _helloFormPresenter;
		/// <summary>
		/// Set once in the constructor before any other constructor step and never changed after
		/// that, because the field is readonly.
		/// </summary>
		private readonly CultureInfo _selectedCulture;
		private readonly NDockingPanel _watchPanel;
		private readonly ImageList _dockManagerImageList;
		private readonly PanelCommandsAgent _panelCommandsController;
		
		private readonly NCommand _watchPanelCommand;
		/// <summary>
		/// Maps each clickable status-bar control to its command. Lookups use the control reference
		/// as the key, so a different control instance finds no entry.
		/// </summary>
		private readonly Dictionary<Control, ActionCommandEx> _clickableStatusPanels;
		private readonly TaskScheduler _currentTaskScheduler;
		private readonly NDockingPanel _variablesPanel;
		private readonly SimulatorDateTimeProvider _simulatorDateTimeProvider;
		private readonly PanelTimeSimulatorHelper _panelTimeSimulatorHelper;
		/// <summary>Shows a failure of the background build of the program in the status bar.</summary>
		private readonly Func<Exception, CancellationToken, ProgramRelayFBD.DomainLayer.Compilers.BaseCompiler, bool> _messageSender;
		/// <summary>Where the last move over the time panel was, and whether the drag of the panel has started there.</summary>
		private System.Drawing.Point _lastPositionFromScreen;
		private bool _wasOffSetSet;
		private readonly UpdateToolbarService _updateToolbarService;
		private readonly CommandLineParser _commandLineParser;
		private readonly IInitializeElementService _initializeElementService;
		private readonly DrawingDocumentRepository _drawingDocumentRepo;
		private readonly ImportComponentToProjectService _importComponentToProjectService;
		private readonly ProgressViewModel _componentsLibraryProgress;
		private readonly EventAggregator _eventAggregator;
		private readonly StContextProcessorProxy _stContextProcessorProxy;
		private readonly NCommandContext _createStFunctionCommandContext;
		private readonly ShowComponentManager _showComponentManager;
		private readonly IReadFromFileService _readFromFileService;
		private readonly ShowApplicationUpdatesView _showApplicationUpdates;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Вспомогательные переменные
		private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
		private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
		private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
		private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
		private System.Windows.Forms.ToolStripContentPanel ContentPanel;
		private Nevron.UI.WinForm.Docking.NDockManager dockManager;
		internal Nevron.UI.WinForm.Controls.NCommandBarsManager nCommandBarsManager1;
		private System.Windows.Forms.ImageList imageList1;
		private Nevron.UI.WinForm.Docking.NDockingPanel panelLibrary;
		internal Nevron.Diagram.WinForm.NLibraryBrowser libraryBrowser;
		private Nevron.UI.WinForm.Controls.NToolbar nToolbar1;
		private Nevron.UI.WinForm.Controls.NCommand commandView;
		private Nevron.UI.WinForm.Controls.NCommandContext menuNew;
		private Nevron.UI.WinForm.Controls.NDockingToolbar nDockingToolbar1;
		private Nevron.UI.WinForm.Controls.NCommand nCommand5;
		private Nevron.UI.WinForm.Controls.NCommandContext menuOpen;
		private Nevron.UI.WinForm.Controls.NCommand nCommand4;
		private Nevron.UI.WinForm.Controls.NCommand nCommand2;
		private Nevron.UI.WinForm.Controls.NCommand nCommand6;
		private Nevron.UI.WinForm.Controls.NCommand nCommand7;
		private Nevron.UI.WinForm.Controls.NCommandContext menuSave;
		private Nevron.UI.WinForm.Controls.NCommand nCommand8;
		private Nevron.UI.WinForm.Controls.NCommand nCommand9;
		private Nevron.UI.WinForm.Controls.NCommandContext menuSaveAs;
		private Nevron.UI.WinForm.Controls.NCommand nCommand10;
		private Nevron.UI.WinForm.Controls.NCommandContext menuExit;
		private Nevron.UI.WinForm.Controls.NCommand nCommand11;
		internal Nevron.UI.WinForm.Controls.NCommand menuRecentFile;
		private Nevron.UI.WinForm.Controls.NCommandContext menuReNumber;
		private Nevron.UI.WinForm.Controls.NCommand viewCommand;
		internal Nevron.UI.WinForm.Docking.NDockingPanel panelProperty;
		internal Owen.ExternalInterfaces.PropertyGridEx propertyGrid;
		private Nevron.UI.WinForm.Controls.NCommandContext menuShowPanelLibrary;
		private Nevron.UI.WinForm.Controls.NCommand nCommand13;
		private Nevron.UI.WinForm.Controls.NCommandContext menuShowPanelProperty;
		private Nevron.UI.WinForm.Controls.NCommandContext menuPort;
		private Nevron.UI.WinForm.Controls.NCommand nCommand17;
		private Nevron.UI.WinForm.Controls.NCommand nCommand15;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCompiler;
		private Nevron.UI.WinForm.Controls.NTooltip nTooltip1;
		private Nevron.UI.WinForm.Controls.NCommand nCommand21;
		private Nevron.UI.WinForm.Controls.NCommand nCommand19;
		private Nevron.UI.WinForm.Controls.NCommand nCommand20;
		private Nevron.UI.WinForm.Controls.NCommandContext menuInformation;
		private Nevron.UI.WinForm.Controls.NCommand nCommand22;
		private Nevron.UI.WinForm.Controls.NCommandContext menuAbout;
		private Nevron.UI.WinForm.Controls.NCommand nCommand25;
		private Nevron.UI.WinForm.Controls.NCommand commandDetails;
		private Nevron.UI.WinForm.Controls.NCommand commandThumbnails;
		private Nevron.UI.WinForm.Controls.NCommand commandList;
		private System.Windows.Forms.ImageList imageLibraryView;
		private Nevron.UI.WinForm.Controls.NCommand nCommand3;
		private Nevron.UI.WinForm.Controls.NCommandContext menuReadWriteTime;
		private Nevron.UI.WinForm.Controls.NCommand nCommand26;
		internal Nevron.UI.WinForm.Controls.NUIManagerController nuiManagerController1;
		private Nevron.UI.WinForm.Controls.NDockingToolbar nDockingToolbar2;
		private Nevron.UI.WinForm.Controls.NCommandContext menuGrid;
		private Nevron.UI.WinForm.Controls.NCommandContext menuScaleMore;
		private Nevron.UI.WinForm.Controls.NCommandContext menuScaleLess;
		private Nevron.UI.WinForm.Controls.NCommandContext menuScaleNone;
		private Nevron.UI.WinForm.Controls.NCommand nCommand24;
		private Nevron.UI.WinForm.Controls.NCommand nCommand31;
		private Nevron.UI.WinForm.Controls.NCommand nCommand32;
		internal Nevron.UI.WinForm.Controls.NCommandContext menuCreateText;
		private System.Windows.Forms.ImageList imageList2;
		private Nevron.UI.WinForm.Controls.NCommandContext menuUndo;
		private Nevron.UI.WinForm.Controls.NCommandContext menuRedo;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCreateVariableOut;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCreateVariableIn;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCreateConstant;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCreateWriteToFB;
		internal Nevron.UI.WinForm.Controls.NCommandContext menuDeleteElement;
		internal Nevron.UI.WinForm.Controls.NCommandContext menuEditMacro;
		private Nevron.UI.WinForm.Controls.NCommandContext menuOpenMacro;
		private Nevron.UI.WinForm.Controls.NCommandContext menuSaveMacro;
		private Nevron.UI.WinForm.Controls.NCommand nCommand37;
		private Nevron.UI.WinForm.Controls.NCommandContext menuToBit;
		private Nevron.UI.WinForm.Controls.NCommandContext menuToInt;
		private Nevron.UI.WinForm.Controls.NCommandContext menuNewMacro;
		private Nevron.UI.WinForm.Controls.NCommand nCommand41;
		private Nevron.UI.WinForm.Controls.NCommand nCommand42;
		private Nevron.UI.WinForm.Controls.NCommandContext menuMacroSaveAs;
		private Nevron.UI.WinForm.Controls.NCommandContext menuExportMacro;
		private Nevron.UI.WinForm.Controls.NCommand nCommand36;
		private Nevron.UI.WinForm.Controls.NCommandContext menuImportMacro;
		private Nevron.UI.WinForm.Controls.NCommand nCommand43;
		private Nevron.UI.WinForm.Controls.NCommand nCommand44;
		private Nevron.UI.WinForm.Controls.NDockingToolbar nDockingToolbar3;
		private Nevron.UI.WinForm.Controls.NCommand nCommand38;
		private Nevron.UI.WinForm.Controls.NCommand nCommand45;
		private Nevron.UI.WinForm.Controls.NCommand nCommand46;
		private Nevron.UI.WinForm.Controls.NCommand nCommand47;
		private Nevron.UI.WinForm.Controls.NCommand nCommand48;
		private Nevron.UI.WinForm.Controls.NCommand nCommand49;
		private Nevron.UI.WinForm.Controls.NCommand nCommand50;
		private Nevron.UI.WinForm.Controls.NCommandContext menuFilterInput;
		private Nevron.UI.WinForm.Controls.NCommandContext menuLanguage;
		private Nevron.UI.WinForm.Controls.NCommandContext menuRus;
		private Nevron.UI.WinForm.Controls.NCommandContext menuGer;
		private Nevron.UI.WinForm.Controls.NCommandContext menuUkr;
		private Nevron.UI.WinForm.Controls.NCommandContext menuScheme;
		private Nevron.UI.WinForm.Controls.NCommandContext menuDesert;
		private Nevron.UI.WinForm.Controls.NCommandContext menuArctic;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCorporate;
		private Nevron.UI.WinForm.Controls.NCommandContext menuGold;
		private Nevron.UI.WinForm.Controls.NCommandContext menuGrayScale;
		private Nevron.UI.WinForm.Controls.NCommandContext menuLunaBlue;
		private Nevron.UI.WinForm.Controls.NCommandContext menuLunaOlive;
		private Nevron.UI.WinForm.Controls.NCommandContext menuLunaSilver;
		private Nevron.UI.WinForm.Controls.NCommandContext menuOcean;
		private Nevron.UI.WinForm.Controls.NCommandContext menuOffice2007Aqua;
		private Nevron.UI.WinForm.Controls.NCommandContext menuStandard;
		private Nevron.UI.WinForm.Controls.NCommandContext menuSunset;
		private Nevron.UI.WinForm.Controls.NCommandContext menuVistaPlus;
		private Nevron.UI.WinForm.Controls.NCommandContext menuWood;
		private Nevron.UI.WinForm.Controls.NCommand nCommand23;
		private Nevron.UI.WinForm.Controls.NCommand nCommand33;
		private Nevron.UI.WinForm.Controls.NCommand nCommand34;
		private Nevron.UI.WinForm.Controls.NCommand nCommand35;
		private Nevron.UI.WinForm.Controls.NCommand nCommand39;
		private Nevron.UI.WinForm.Controls.NCommand nCommand40;
		private Nevron.UI.WinForm.Controls.NCommand nCommand51;
		private Nevron.UI.WinForm.Controls.NCommand nCommand52;
		private Nevron.UI.WinForm.Controls.NCommand nCommand53;
		private Nevron.UI.WinForm.Controls.NCommand nCommand54;
		private Nevron.UI.WinForm.Controls.NCommand nCommand55;
		private Nevron.UI.WinForm.Controls.NCommand nCommand56;
		private Nevron.UI.WinForm.Controls.NCommand nCommand57;
		private Nevron.UI.WinForm.Controls.NCommand nCommand58;
		private Nevron.UI.WinForm.Controls.NCommand nCommand59;
		private Nevron.UI.WinForm.Controls.NCommand nCommand60;
		private Nevron.UI.WinForm.Controls.NCommand nCommand61;
		private Nevron.UI.WinForm.Controls.NCommand nCommand62;
		private Nevron.UI.WinForm.Controls.NCommand nCommand63;
		private Nevron.UI.WinForm.Controls.NCommand nCommand64;
		private Nevron.UI.WinForm.Controls.NCommand nCommand65;
		private Nevron.UI.WinForm.Controls.NCommand nCommand66;
		private Nevron.UI.WinForm.Controls.NCommand nCommand67;
		private Nevron.UI.WinForm.Controls.NCommand nCommand68;
		private Nevron.UI.WinForm.Controls.NCommand nCommand69;
		private Nevron.UI.WinForm.Controls.NCommand nCommand70;
		private Nevron.UI.WinForm.Controls.NCommand nCommand71;
		private Nevron.UI.WinForm.Controls.NCommand nCommand72;
		private Nevron.UI.WinForm.Controls.NCommand nCommand73;
		private Nevron.UI.WinForm.Controls.NCommand nCommand74;
		private Nevron.UI.WinForm.Controls.NCommand nCommand75;
		private Nevron.UI.WinForm.Controls.NCommand nCommand90;
		internal Nevron.UI.WinForm.Controls.NCommandContext menuCopy;
		internal Nevron.UI.WinForm.Controls.NCommandContext menuPaste;
		private Nevron.UI.WinForm.Controls.NCommand nCommand91;
		private Nevron.UI.WinForm.Controls.NCommand nCommand92;
		private Nevron.UI.WinForm.Controls.NCommand nCommand93;
		private Nevron.UI.WinForm.Controls.NCommand nCommand94;
		private Nevron.UI.WinForm.Controls.NCommand nCommand95;
		private Nevron.UI.WinForm.Controls.NCommand nCommand96;
		private Nevron.UI.WinForm.Controls.NCommand nCommand97;
		private Nevron.UI.WinForm.Controls.NCommandContext menuModeSimulator;
		private Nevron.UI.WinForm.Controls.NCommand nCommand98;
		private Nevron.UI.WinForm.Controls.NDockingToolbar toolbarSimulator;
		private Nevron.UI.WinForm.Controls.NComboBoxCommand comboPeriod;
		private Nevron.UI.WinForm.Controls.NCommand nCommand99;
		private Nevron.UI.WinForm.Controls.NCommandContext menuStartSimulator;
		private Nevron.UI.WinForm.Controls.NCommand nCommand100;
		private Nevron.UI.WinForm.Controls.NCommandContext menuPauseSimulator;
		private Nevron.UI.WinForm.Controls.NCommand nCommand101;
		private Nevron.UI.WinForm.Controls.NCommandContext menuStepSimulator;
		private Nevron.UI.WinForm.Controls.NCommand nCommand102;
		private Nevron.UI.WinForm.Controls.NCommand nCommand103;
		private Nevron.UI.WinForm.Controls.NComboBoxCommand comboCycleEd;
		/// <summary>
		/// comboCycleMs is internal while comboCycleEd and comboPeriod are private, so of the three
		/// simulator combo boxes only comboCycleMs can be reached from other classes in the
		/// assembly.
		/// </summary>
		internal Nevron.UI.WinForm.Controls.NComboBoxCommand comboCycleMs;
		private Nevron.UI.WinForm.Controls.NDockingToolbar toolbarClock;
		private Nevron.UI.WinForm.Controls.NCommand nCommand104;
		private Nevron.UI.WinForm.Controls.NCommandContext menuStopSimulator;
		private Nevron.UI.WinForm.Controls.NCommand nCommand105;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCreateNetReading;
		private Nevron.UI.WinForm.Controls.NCommand commandNetReading;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCreateNetWriting;
		private Nevron.UI.WinForm.Controls.NCommand commandNetWriting;
		private Nevron.UI.WinForm.Controls.NCommand nCommand110;
		private Nevron.UI.WinForm.Controls.NCommand nCommand111;
		private Nevron.UI.WinForm.Controls.NCommandContext menuPrint;
		private Nevron.UI.WinForm.Controls.NCommand nCommand113;
		private Nevron.UI.WinForm.Controls.NCommand nCommand114;
		private Nevron.UI.WinForm.Controls.NCommand nCommand116;
		private Nevron.UI.WinForm.Controls.NCommand nCommand115;
		private Nevron.UI.WinForm.Controls.NCommand nCommand117;
		private Nevron.UI.WinForm.Controls.NCommandContext menuToFloat;
		private Nevron.UI.WinForm.Controls.NCommand nCommand118;
		private Nevron.UI.WinForm.Controls.NCommandContext menuInfoOfNewVersion;
		private Nevron.UI.WinForm.Controls.NCommand nCommand119;
		private Nevron.UI.WinForm.Controls.NCommand commandSort;
		private Nevron.UI.WinForm.Controls.NCommand commandGroup;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCreateArrayVariableIn;
		private Nevron.UI.WinForm.Controls.NCommandContext menuWriteFirmware;
		private Nevron.UI.WinForm.Controls.NCommand nCommand120;
		private Nevron.UI.WinForm.Controls.NCommand nCommand121;
		private Nevron.UI.WinForm.Controls.NCommand nCommand122;
		private Nevron.UI.WinForm.Controls.NCommandContext menuNewConfig;
		private Nevron.UI.WinForm.Controls.NCommand nCommand123;
		private Nevron.UI.WinForm.Controls.NCommand nCommand124;
		private Nevron.UI.WinForm.Controls.NUIPanel nuiPanel1;
		private System.Windows.Forms.Panel panel1;
		private Nevron.UI.WinForm.Controls.NCommandContext menuSelectStatusPanels;
		private Nevron.UI.WinForm.Controls.NCommand nCommand27;
		private Nevron.UI.WinForm.Controls.NCommand commandStatusPanels;
		private Nevron.UI.WinForm.Controls.NCommandContext menuCalibration;
		private Nevron.UI.WinForm.Controls.NCommand nCommand28;
		private Nevron.UI.WinForm.Controls.NCommand nCommand29;
		private Nevron.UI.WinForm.Controls.NCommandContext menuFeedback;
		private Nevron.UI.WinForm.Controls.NCommand nCommand30;
		private Nevron.UI.WinForm.Controls.NCommandContext menuOrderExecution;
		private Nevron.UI.WinForm.Controls.NCommand commandOrderExecution;
		private Nevron.UI.WinForm.Controls.NCommand commandOrderOutput;
		private Nevron.UI.WinForm.Controls.NCommand nCommand107;
		private Nevron.UI.WinForm.Controls.NCommandContext menuAutoUpdates;
		private Nevron.UI.WinForm.Controls.NCommandContext menuOnlineMacroes;
		private Nevron.UI.WinForm.Controls.NCommandContext menuExportElements;
		private Nevron.UI.WinForm.Controls.NCommand nCommand126;
		private Nevron.UI.WinForm.Controls.NCommandContext menuSetup;
		private Nevron.UI.WinForm.Controls.NCommand nCommand127;
		internal Nevron.UI.WinForm.Controls.NMenuBar nMenuBar1;
		internal Nevron.UI.WinForm.Controls.NCommand nCommand125;
		internal Nevron.UI.WinForm.Controls.NCommand nCommand1;
		internal Nevron.UI.WinForm.Controls.NCommand commandLanguages;
		private Nevron.UI.WinForm.Controls.NCommandContext menuTableVariables;
		private Nevron.UI.WinForm.Controls.NCommandContext nCommandContext1;
		private Nevron.UI.WinForm.Controls.NCommand nCommand129;
		private Nevron.UI.WinForm.Controls.NCommand nCommand132;
		internal TableLayoutPanel stripTableLayoutPanel;
		private StatusStrip statusStrip;
		private NRichTextLabel statusPanelMessage;
		private ProgressBarColor statusPanelFB;
		private ProgressBarColor statusPanelVariable;
		private ProgressBarColor statusPanelStack;
		private ProgressBarColor statusPanelROM;
		private ProgressBarColor statusPanelRAM;
		/// <summary>
		/// statusNameDevice and statusPanelPort below are the controls returned by
		/// StatusPanelNameDevice and StatusPanelPort.
		/// </summary>
		private ClickableStatusPanel statusNameDevice;
		private ClickableStatusPanel statusPanelPort;
		private ProgressBarColor statusPanelRetain;
		private ProgressBarColor statusPanelSystemRetain;
		private ProgressBarColor statusPanelSystemRam;
		private ProgressBarColor statusPanelVisualizationRam;
		private NCommand nCommand14;
		private NCommandContext menuDeviceSettings;
		private NCommand commandDeviceSettings;
		private NCommand readFromFbCommand;
		private NCommandContext menuReadFromFb;
		private NCommand saveMacroAsCommand;
		internal NCommandContext menuProperties;
		/// <summary>
		/// The control behind the three Bindable ProgressLibrary properties, which read and write
		/// its Maximum, Value and Visible directly.
		/// </summary>
		private NProgressBar progressBar1;
		private Nevron.UI.WinForm.Controls.NCommand nCommand12;
		private Nevron.UI.WinForm.Controls.NCommand nCommand16;
		private Nevron.UI.WinForm.Controls.NCommand changeTargetCommand;
		private Nevron.UI.WinForm.Controls.NCommand deviceSettingsToolbarCommand;
		private Nevron.UI.WinForm.Controls.NCommand offlineModeCommand;
		private Nevron.UI.WinForm.Controls.NCommand createKeyFileCommand;
		private Nevron.UI.WinForm.Controls.NCommandContext projectPropertiesContext;
		/// <summary>
		/// Field initializers run before the constructor body, so Resources.Plugins here and
		/// Resources.PluginManager below are read before the constructor switches the thread's UI
		/// culture.
		/// </summary>
		private Nevron.UI.WinForm.Controls.NCommand _pluginsGroupCommand = new Nevron.UI.WinForm.Controls.NCommand { Properties = { Text = Resources.Plugins } };
		private Nevron.UI.WinForm.Controls.NCommand _pluginsCommand = new Nevron.UI.WinForm.Controls.NCommand { Properties = { Text = Resources.PluginManager } };
		private Nevron.UI.WinForm.Controls.NCommand onlineDebuggingCommand;
		private Nevron.UI.WinForm.Controls.NCommandContext menuOpenRecent;

		#endregion
	}
}
