using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ControlLibrary;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer;
using ProgramRelayFBD.Properties;
using OperationCanceledException = System.OperationCanceledException;
using Type = System.Type;

namespace ProgramRelayFBD.PresentationLayer
{
	public partial class Form1 : NForm, ILibraryView, IFormView, IWindow, IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int, object>>, IDeviceDescriptor
	{
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			Nevron.UI.WinForm.Docking.NDockZone nDockZone1 = new Nevron.UI.WinForm.Docking.NDockZone();
			Nevron.UI.WinForm.Docking.NDockZone nDockZone2 = new Nevron.UI.WinForm.Docking.NDockZone();
			Nevron.UI.WinForm.Docking.NDockingPanelHost nDockingPanelHost3 = new Nevron.UI.WinForm.Docking.NDockingPanelHost();
			Nevron.UI.WinForm.Docking.NDockingPanelHost nDockingPanelHost4 = new Nevron.UI.WinForm.Docking.NDockingPanelHost();
			BottomToolStripPanel = new ToolStripPanel();
			TopToolStripPanel = new ToolStripPanel();
			RightToolStripPanel = new ToolStripPanel();
			LeftToolStripPanel = new ToolStripPanel();
			ContentPanel = new ToolStripContentPanel();
			dockManager = new NDockManager(components);
			nCommandBarsManager1 = new NCommandBarsManager(components);
			menuNew = new NCommandContext();
			imageList1 = new ImageList(components);
			menuOpen = new NCommandContext();
			menuSave = new NCommandContext();
			menuSaveAs = new NCommandContext();
			menuExit = new NCommandContext();
			menuReNumber = new NCommandContext();
			menuShowPanelLibrary = new NCommandContext();
			menuShowPanelProperty = new NCommandContext();
			menuPort = new NCommandContext();
			menuCompiler = new NCommandContext();
			menuInformation = new NCommandContext();
			menuAbout = new NCommandContext();
			menuReadWriteTime = new NCommandContext();
			menuGrid = new NCommandContext();
			menuScaleMore = new NCommandContext();
			menuScaleLess = new NCommandContext();
			menuScaleNone = new NCommandContext();
			menuCreateText = new NCommandContext();
			imageList2 = new ImageList(components);
			menuUndo = new NCommandContext();
			menuRedo = new NCommandContext();
			menuCreateVariableOut = new NCommandContext();
			menuCreateVariableIn = new NCommandContext();
			menuCreateConstant = new NCommandContext();
			menuCreateWriteToFB = new NCommandContext();
			menuDeleteElement = new NCommandContext();
			menuEditMacro = new NCommandContext();
			menuOpenMacro = new NCommandContext();
			menuSaveMacro = new NCommandContext();
			menuToBit = new NCommandContext();
			menuToInt = new NCommandContext();
			menuNewMacro = new NCommandContext();
			menuMacroSaveAs = new NCommandContext();
			menuExportMacro = new NCommandContext();
			menuImportMacro = new NCommandContext();
			menuFilterInput = new NCommandContext();
			menuLanguage = new NCommandContext();
			menuRus = new NCommandContext();
			menuGer = new NCommandContext();
			menuUkr = new NCommandContext();
			menuScheme = new NCommandContext();
			menuArctic = new NCommandContext();
			menuCorporate = new NCommandContext();
			menuDesert = new NCommandContext();
			menuGold = new NCommandContext();
			menuGrayScale = new NCommandContext();
			menuLunaBlue = new NCommandContext();
			menuLunaOlive = new NCommandContext();
			menuLunaSilver = new NCommandContext();
			menuOcean = new NCommandContext();
			menuOffice2007Aqua = new NCommandContext();
			menuStandard = new NCommandContext();
			menuSunset = new NCommandContext();
			menuVistaPlus = new NCommandContext();
			menuWood = new NCommandContext();
			menuCopy = new NCommandContext();
			menuPaste = new NCommandContext();
			menuModeSimulator = new NCommandContext();
			menuStartSimulator = new NCommandContext();
			menuPauseSimulator = new NCommandContext();
			menuStepSimulator = new NCommandContext();
			menuStopSimulator = new NCommandContext();
			menuCreateNetReading = new NCommandContext();
			menuCreateNetWriting = new NCommandContext();
			menuPrint = new NCommandContext();
			menuToFloat = new NCommandContext();
			menuInfoOfNewVersion = new NCommandContext();
			menuCreateArrayVariableIn = new NCommandContext();
			menuWriteFirmware = new NCommandContext();
			menuNewConfig = new NCommandContext();
			menuSelectStatusPanels = new NCommandContext();
			menuCalibration = new NCommandContext();
			menuFeedback = new NCommandContext();
			menuOrderExecution = new NCommandContext();
			menuAutoUpdates = new NCommandContext();
			menuOnlineMacroes = new NCommandContext();
			menuExportElements = new NCommandContext();
			menuSetup = new NCommandContext();
			menuTableVariables = new NCommandContext();
			nCommandContext1 = new NCommandContext();
			menuDeviceSettings = new NCommandContext();
			menuReadFromFb = new NCommandContext();
			menuProperties = new NCommandContext();
			projectPropertiesContext = new NCommandContext();
			menuOpenRecent = new NCommandContext();
			nMenuBar1 = new NMenuBar();
			nCommand1 = new NCommand();
			nCommand2 = new NCommand();
			changeTargetCommand = new NCommand();
			nCommand123 = new NCommand();
			nCommand7 = new NCommand();
			nCommand44 = new NCommand();
			nCommand8 = new NCommand();
			nCommand10 = new NCommand();
			createKeyFileCommand = new NCommand();
			nCommand42 = new NCommand();
			saveMacroAsCommand = new NCommand();
			nCommand43 = new NCommand();
			nCommand36 = new NCommand();
			nCommand125 = new NCommand();
			nCommand116 = new NCommand();
			menuRecentFile = new NCommand();
			nCommand11 = new NCommand();
			viewCommand = new NCommand();
			nCommand93 = new NCommand();
			nCommand95 = new NCommand();
			commandStatusPanels = new NCommand();
			nCommand21 = new NCommand();
			nCommand24 = new NCommand();
			nCommand122 = new NCommand();
			nCommand22 = new NCommand();
			nCommand129 = new NCommand();
			nCommand26 = new NCommand();
			nCommand29 = new NCommand();
			commandDeviceSettings = new NCommand();
			nCommand19 = new NCommand();
			nCommand17 = new NCommand();
			nCommand15 = new NCommand();
			nCommand117 = new NCommand();
			commandLanguages = new NCommand();
			offlineModeCommand = new NCommand();
			nCommand20 = new NCommand();
			nCommand12 = new NCommand();
			nCommand16 = new NCommand();
			nCommand127 = new NCommand();
			nCommand119 = new NCommand();
			nCommand25 = new NCommand();
			nDockingToolbar1 = new NDockingToolbar();
			nCommand6 = new NCommand();
			nCommand4 = new NCommand();
			nCommand9 = new NCommand();
			nCommand115 = new NCommand();
			nCommand75 = new NCommand();
			nCommand90 = new NCommand();
			nCommand96 = new NCommand();
			nCommand97 = new NCommand();
			nCommand31 = new NCommand();
			nCommand3 = new NCommand();
			deviceSettingsToolbarCommand = new NCommand();
			nCommand132 = new NCommand();
			nDockingToolbar2 = new NDockingToolbar();
			nCommand98 = new NCommand();
			onlineDebuggingCommand = new NCommand();
			commandOrderExecution = new NCommand();
			nCommand107 = new NCommand();
			commandOrderOutput = new NCommand();
			nCommand32 = new NCommand();
			nDockingToolbar3 = new NDockingToolbar();
			nCommand38 = new NCommand();
			nCommand45 = new NCommand();
			nCommand46 = new NCommand();
			nCommand47 = new NCommand();
			nCommand30 = new NCommand();
			commandNetWriting = new NCommand();
			commandNetReading = new NCommand();
			nCommand48 = new NCommand();
			readFromFbCommand = new NCommand();
			nCommand49 = new NCommand();
			nCommand50 = new NCommand();
			nCommand118 = new NCommand();
			toolbarSimulator = new NDockingToolbar();
			nCommand100 = new NCommand();
			nCommand102 = new NCommand();
			nCommand101 = new NCommand();
			nCommand105 = new NCommand();
			nCommand99 = new NCommand();
			comboPeriod = new NComboBoxCommand();
			nCommand103 = new NCommand();
			comboCycleMs = new NComboBoxCommand();
			comboCycleEd = new NComboBoxCommand();
			toolbarClock = new NDockingToolbar();
			nCommand104 = new NCommand();
			panelLibrary = new NDockingPanel();
			panel1 = new Panel();
			libraryBrowser = new NLibraryBrowser();
			nuiPanel1 = new NUIPanel();
			nToolbar1 = new NToolbar();
			commandView = new NCommand();
			commandDetails = new NCommand();
			imageLibraryView = new ImageList(components);
			commandThumbnails = new NCommand();
			commandList = new NCommand();
			commandSort = new NCommand();
			commandGroup = new NCommand();
			CommandRemoveLibraryMaster = new NCommand();
			progressBar1 = new NProgressBar();
			nCommand5 = new NCommand();
			panelProperty = new NDockingPanel();
			propertyGrid = new PropertyGridEx();
			nCommand13 = new NCommand();
			nTooltip1 = new NTooltip();
			nuiManagerController1 = new NUIManagerController();
			nCommand37 = new NCommand();
			nCommand41 = new NCommand();
			nCommand23 = new NCommand();
			nCommand33 = new NCommand();
			nCommand34 = new NCommand();
			nCommand35 = new NCommand();
			nCommand39 = new NCommand();
			nCommand40 = new NCommand();
			nCommand51 = new NCommand();
			nCommand52 = new NCommand();
			nCommand53 = new NCommand();
			nCommand54 = new NCommand();
			nCommand55 = new NCommand();
			nCommand56 = new NCommand();
			nCommand57 = new NCommand();
			nCommand58 = new NCommand();
			nCommand59 = new NCommand();
			nCommand60 = new NCommand();
			nCommand61 = new NCommand();
			nCommand62 = new NCommand();
			nCommand63 = new NCommand();
			nCommand64 = new NCommand();
			nCommand65 = new NCommand();
			nCommand66 = new NCommand();
			nCommand67 = new NCommand();
			nCommand68 = new NCommand();
			nCommand69 = new NCommand();
			nCommand70 = new NCommand();
			nCommand71 = new NCommand();
			nCommand72 = new NCommand();
			nCommand73 = new NCommand();
			nCommand74 = new NCommand();
			nCommand91 = new NCommand();
			nCommand92 = new NCommand();
			nCommand94 = new NCommand();
			nCommand110 = new NCommand();
			nCommand111 = new NCommand();
			nCommand113 = new NCommand();
			nCommand114 = new NCommand();
			nCommand120 = new NCommand();
			nCommand121 = new NCommand();
			nCommand124 = new NCommand();
			nCommand27 = new NCommand();
			nCommand28 = new NCommand();
			nCommand126 = new NCommand();
			statusPanelPort = new ClickableStatusPanel();
			statusNameDevice = new ClickableStatusPanel();
			stripTableLayoutPanel = new TableLayoutPanel();
			statusStrip = new StatusStrip();
			nCommand14 = new NCommand();
			((System.ComponentModel.ISupportInitialize)(dockManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(nCommandBarsManager1)).BeginInit();
			panelLibrary.SuspendLayout();
			panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(libraryBrowser)).BeginInit();
			nuiPanel1.SuspendLayout();
			panelProperty.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(nuiManagerController1)).BeginInit();
			SuspendLayout();
			// 
			// BottomToolStripPanel
			// 
			resources.ApplyResources(BottomToolStripPanel, "BottomToolStripPanel");
			BottomToolStripPanel.Name = "BottomToolStripPanel";
			BottomToolStripPanel.Orientation = Orientation.Horizontal;
			BottomToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
			// 
			// TopToolStripPanel
			// 
			resources.ApplyResources(TopToolStripPanel, "TopToolStripPanel");
			TopToolStripPanel.Name = "TopToolStripPanel";
			TopToolStripPanel.Orientation = Orientation.Horizontal;
			TopToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
			// 
			// RightToolStripPanel
			// 
			resources.ApplyResources(RightToolStripPanel, "RightToolStripPanel");
			RightToolStripPanel.Name = "RightToolStripPanel";
			RightToolStripPanel.Orientation = Orientation.Horizontal;
			RightToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
			// 
			// LeftToolStripPanel
			// 
			resources.ApplyResources(LeftToolStripPanel, "LeftToolStripPanel");
			LeftToolStripPanel.Name = "LeftToolStripPanel";
			LeftToolStripPanel.Orientation = Orientation.Horizontal;
			LeftToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
			// 
			// ContentPanel
			// 
			resources.ApplyResources(ContentPanel, "ContentPanel");
			// 
			// dockManager
			// 
			dockManager.DocumentStyle.StripButtons = Nevron.UI.WinForm.Docking.DocumentStripButtons.CloseSelectedTab;
			dockManager.Form = this;
			dockManager.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.WindowsDefault;
			dockManager.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			dockManager.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
			dockManager.RootContainerZIndex = 0;
			dockManager.UndockToleranceSize = 2;
			dockManager.RootContainer.RootZone.AddChild(nDockZone1);
			dockManager.RootContainer.RootZone.Orientation = Orientation.Horizontal;
			nDockZone1.AddChild(dockManager.DocumentManager.DocumentViewHost);
			nDockZone1.AddChild(nDockZone2);
			nDockZone1.Name = "nDockZone1";
			nDockZone1.Orientation = Orientation.Horizontal;
			nDockZone1.Index = 0;
			nDockZone2.AddChild(nDockingPanelHost3);
			nDockZone2.AddChild(nDockingPanelHost4);
			nDockZone2.Name = "nDockZone2";
			nDockZone2.Orientation = Orientation.Vertical;
			nDockZone2.Index = 1;
			nDockZone2.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 200);
			nDockingPanelHost3.AddChild(panelLibrary);
			nDockingPanelHost3.Name = "nDockZone3";
			nDockingPanelHost3.Orientation = Orientation.Horizontal;
			nDockingPanelHost3.Index = 0;
			nDockingPanelHost3.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 229);
			nDockingPanelHost4.AddChild(panelProperty);
			nDockingPanelHost4.Name = "nDockZone4";
			nDockingPanelHost4.Orientation = Orientation.Horizontal;
			nDockingPanelHost4.Index = 1;
			nDockingPanelHost4.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 214);
			// 
			// nCommandBarsManager1
			// 
			nCommandBarsManager1.Contexts.AddRange(new Nevron.UI.WinForm.Controls.NCommandContext[] {
            menuNew,
            menuOpen,
            menuSave,
            menuSaveAs,
            menuExit,
            menuReNumber,
            menuShowPanelLibrary,
            menuShowPanelProperty,
            menuPort,
            menuCompiler,
            menuInformation,
            menuAbout,
            menuReadWriteTime,
            menuGrid,
            menuScaleMore,
            menuScaleLess,
            menuScaleNone,
            menuCreateText,
            menuUndo,
            menuRedo,
            menuCreateVariableOut,
            menuCreateVariableIn,
            menuCreateConstant,
            menuCreateWriteToFB,
            menuDeleteElement,
            menuEditMacro,
            menuOpenMacro,
            menuSaveMacro,
            menuToBit,
            menuToInt,
            menuNewMacro,
            menuMacroSaveAs,
            menuExportMacro,
            menuImportMacro,
            menuFilterInput,
            menuLanguage,
            menuScheme,
            menuCopy,
            menuPaste,
            menuModeSimulator,
            menuStartSimulator,
            menuPauseSimulator,
            menuStepSimulator,
            menuStopSimulator,
            menuCreateNetReading,
            menuCreateNetWriting,
            menuPrint,
            menuToFloat,
            menuInfoOfNewVersion,
            menuCreateArrayVariableIn,
            menuWriteFirmware,
            menuNewConfig,
            menuSelectStatusPanels,
            menuCalibration,
            menuFeedback,
            menuOrderExecution,
            menuAutoUpdates,
            menuOnlineMacroes,
            menuExportElements,
            menuSetup,
            menuTableVariables,
            menuDeviceSettings,
            menuReadFromFb,
            menuProperties,
            projectPropertiesContext,
            menuOpenRecent});
			nCommandBarsManager1.EditorConfig.HasKeyboardButton = false;
			nCommandBarsManager1.EditorConfig.HasMenuOptionsButton = false;
			nCommandBarsManager1.EditorConfig.HasPaletteButton = false;
			nCommandBarsManager1.Palette.Scheme = Nevron.UI.WinForm.Controls.ColorScheme.LunaBlue;
			nCommandBarsManager1.PaletteInheritance = Nevron.UI.WinForm.Controls.PaletteInheritance.Always;
			nCommandBarsManager1.ParentControl = this;
			nCommandBarsManager1.Ranges.AddRange(new Nevron.UI.WinForm.Controls.NRange[] {
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges1"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges2"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges3"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges4"))),
            ((Nevron.UI.WinForm.Controls.NRange)(resources.GetObject("nCommandBarsManager1.Ranges5")))});
			nCommandBarsManager1.Toolbars.Add(nMenuBar1);
			nCommandBarsManager1.Toolbars.Add(nDockingToolbar1);
			nCommandBarsManager1.Toolbars.Add(nDockingToolbar2);
			nCommandBarsManager1.Toolbars.Add(nDockingToolbar3);
			nCommandBarsManager1.Toolbars.Add(toolbarSimulator);
			nCommandBarsManager1.Toolbars.Add(toolbarClock);
			nCommandBarsManager1.PreviewKeyDown += OnPreviewKeyDown;
			// 
			// menuNew
			// 
			menuNew.Properties.ID = 0;
			menuNew.Properties.ImageIndex = 1;
			menuNew.Properties.ImageList = imageList1;
			menuNew.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.N, System.Windows.Forms.Keys.Control);
			menuNew.Properties.Text = resources.GetString("resource.Text");
			menuNew.Properties.TooltipText = resources.GetString("resource.TooltipText");
			menuNew.RangeID = 0;
			menuNew.Executed += OnNewDocument;
			// 
			// imageList1
			// 
			imageList1.ImageStream = (ImageListStreamer)(resources.GetObject("imageList1.ImageStream"));
			imageList1.TransparentColor = System.Drawing.Color.Transparent;
			imageList1.Images.SetKeyName(0, "new2.gif");
			imageList1.Images.SetKeyName(1, "rundll32.gif");
			imageList1.Images.SetKeyName(2, "hxds.gif");
			imageList1.Images.SetKeyName(3, "reseditui.gif");
			imageList1.Images.SetKeyName(4, "info.gif");
			imageList1.Images.SetKeyName(5, "ok.gif");
			imageList1.Images.SetKeyName(6, "exclamation.gif");
			imageList1.Images.SetKeyName(7, "info.png");
			imageList1.Images.SetKeyName(8, "port.png");
			imageList1.Images.SetKeyName(9, "tmp.png");
			imageList1.Images.SetKeyName(10, "grid.png");
			imageList1.Images.SetKeyName(11, "Search-Add.gif");
			imageList1.Images.SetKeyName(12, "Search-Del.gif");
			imageList1.Images.SetKeyName(13, "Image.gif");
			imageList1.Images.SetKeyName(14, "logdlg 002.ico");
			imageList1.Images.SetKeyName(15, "imageres 030.gif");
			// 
			// menuOpen
			// 
			menuOpen.Properties.ID = 1;
			menuOpen.Properties.ImageIndex = 0;
			menuOpen.Properties.ImageList = imageList1;
			menuOpen.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.O, System.Windows.Forms.Keys.Control);
			menuOpen.Properties.Text = resources.GetString("resource.Text1");
			menuOpen.Properties.TooltipText = resources.GetString("resource.TooltipText1");
			menuOpen.RangeID = 0;
			menuOpen.Executed += OnOpenDocument;
			// 
			// menuSave
			// 
			menuSave.Properties.ImageIndex = 2;
			menuSave.Properties.ImageList = imageList1;
			menuSave.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control);
			menuSave.Properties.Text = resources.GetString("resource.Text2");
			menuSave.RangeID = 0;
			menuSave.Executed += OnSaveProject;
			// 
			// menuSaveAs
			// 
			menuSaveAs.Properties.Text = resources.GetString("resource.Text3");
			menuSaveAs.RangeID = 0;
			menuSaveAs.Executed += OnSaveAsProject;
			// 
			// menuExit
			// 
			menuExit.Properties.Text = resources.GetString("resource.Text4");
			menuExit.RangeID = 0;
			menuExit.Executed += OnExit;
			// 
			// menuReNumber
			// 
			menuReNumber.Properties.BeginGroup = true;
			menuReNumber.Properties.ImageIndex = 3;
			menuReNumber.Properties.ImageList = imageList1;
			menuReNumber.Properties.Text = resources.GetString("resource.Text5");
			menuReNumber.RangeID = 2;
			resources.ApplyResources(menuReNumber, "menuReNumber");
			menuReNumber.Executed += OnReNumberElements;
			// 
			// menuShowPanelLibrary
			// 
			menuShowPanelLibrary.Properties.BeginGroup = true;
			menuShowPanelLibrary.Properties.Text = resources.GetString("resource.Text6");
			menuShowPanelLibrary.RangeID = 1;
			// 
			// menuShowPanelProperty
			// 
			menuShowPanelProperty.Properties.Text = resources.GetString("resource.Text7");
			menuShowPanelProperty.RangeID = 1;
			// 
			// menuPort
			// 
			menuPort.Properties.ImageIndex = 8;
			menuPort.Properties.ImageList = imageList1;
			menuPort.Properties.Text = resources.GetString("resource.Text8");
			menuPort.RangeID = 3;
			menuPort.Executed += OnSettingPort;
			// 
			// menuCompiler
			// 
			menuCompiler.Properties.BeginGroup = true;
			menuCompiler.Properties.ImageIndex = 15;
			menuCompiler.Properties.ImageList = imageList1;
			menuCompiler.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.Control);
			menuCompiler.Properties.Text = resources.GetString("resource.Text9");
			menuCompiler.RangeID = 3;
			menuCompiler.Executed += OnProgramming;
			// 
			// menuInformation
			// 
			menuInformation.Properties.BeginGroup = true;
			menuInformation.Properties.ImageIndex = 7;
			menuInformation.Properties.ImageList = imageList1;
			menuInformation.Properties.Text = resources.GetString("resource.Text10");
			menuInformation.Properties.TooltipText = resources.GetString("resource.TooltipText2");
			menuInformation.RangeID = 3;
			menuInformation.Executed += OnInformationDevice;
			// 
			// menuAbout
			// 
			menuAbout.Properties.ImageIndex = 9;
			menuAbout.Properties.ImageList = imageList1;
			menuAbout.Properties.Text = resources.GetString("resource.Text11");
			menuAbout.RangeID = 4;
			menuAbout.Executed += OnAbout;
			// 
			// menuReadWriteTime
			// 
			menuReadWriteTime.Properties.Text = resources.GetString("resource.Text12");
			menuReadWriteTime.RangeID = 3;
			menuReadWriteTime.Executed += OnReadWriteTime;
			// 
			// menuGrid
			// 
			menuGrid.Properties.ImageIndex = 10;
			menuGrid.Properties.ImageList = imageList1;
			menuGrid.Properties.Text = resources.GetString("resource.Text13");
			menuGrid.Properties.TooltipText = resources.GetString("resource.TooltipText3");
			menuGrid.RangeID = 1;
			// 
			// menuScaleMore
			// 
			menuScaleMore.Properties.ImageIndex = 11;
			menuScaleMore.Properties.ImageList = imageList1;
			menuScaleMore.Properties.Text = resources.GetString("resource.Text14");
			// 
			// menuScaleLess
			// 
			menuScaleLess.Properties.ImageIndex = 12;
			menuScaleLess.Properties.ImageList = imageList1;
			menuScaleLess.Properties.Text = resources.GetString("resource.Text15");
			// 
			// menuScaleNone
			// 
			menuScaleNone.Properties.ImageIndex = 13;
			menuScaleNone.Properties.ImageList = imageList1;
			menuScaleNone.Properties.Text = resources.GetString("resource.Text16");
			// 
			// menuCreateText
			// 
			menuCreateText.Properties.ImageIndex = 0;
			menuCreateText.Properties.ImageList = imageList2;
			menuCreateText.Properties.Text = resources.GetString("resource.Text17");
			// 
			// imageList2
			// 
			imageList2.ImageStream = (ImageListStreamer)(resources.GetObject("imageList2.ImageStream"));
			imageList2.TransparentColor = System.Drawing.Color.Transparent;
			imageList2.Images.SetKeyName(0, "comment.gif");
			// 
			// menuUndo
			// 
			menuUndo.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Undo_16;
			menuUndo.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.Control);
			menuUndo.Properties.Text = resources.GetString("resource.Text18");
			menuUndo.RangeID = 1;
			menuUndo.Executed += OnUndo;
			// 
			// menuRedo
			// 
			menuRedo.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Redo_16;
			menuRedo.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
			menuRedo.Properties.Text = resources.GetString("resource.Text19");
			menuRedo.RangeID = 1;
			menuRedo.Executed += OnRedo;
			// 
			// menuCreateVariableOut
			// 
			menuCreateVariableOut.Properties.ImageIndex = 1;
			menuCreateVariableOut.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesWriting_16;
			menuCreateVariableOut.Properties.Text = resources.GetString("resource.Text20");
			// 
			// menuCreateVariableIn
			// 
			menuCreateVariableIn.Properties.ImageIndex = 2;
			menuCreateVariableIn.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesReading_16;
			menuCreateVariableIn.Properties.Text = resources.GetString("resource.Text21");
			// 
			// menuCreateConstant
			// 
			menuCreateConstant.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image")));
			menuCreateConstant.Properties.Text = resources.GetString("resource.Text22");
			// 
			// menuCreateWriteToFB
			// 
			menuCreateWriteToFB.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.WriteToFB_16;
			menuCreateWriteToFB.Properties.Text = resources.GetString("resource.Text23");
			// 
			// menuDeleteElement
			// 
			menuDeleteElement.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Delete_16;
			menuDeleteElement.Properties.Text = resources.GetString("resource.Text24");
			menuDeleteElement.Executed += OnDeleteElement;
			// 
			// menuEditMacro
			// 
			menuEditMacro.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image1")));
			// 
			// menuOpenMacro
			// 
			menuOpenMacro.Properties.Text = resources.GetString("resource.Text25");
			menuOpenMacro.RangeID = 0;
			// 
			// menuSaveMacro
			// 
			menuSaveMacro.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Exclamation_24;
			menuSaveMacro.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt);
			menuSaveMacro.Properties.Text = resources.GetString("resource.Text26");
			menuSaveMacro.RangeID = 0;
			menuSaveMacro.Executed += OnSaveDocument;
			// 
			// menuToBit
			// 
			menuToBit.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToBit_16;
			menuToBit.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.B, System.Windows.Forms.Keys.Alt);
			menuToBit.Properties.Text = resources.GetString("resource.Text27");
			menuToBit.Properties.TooltipText = resources.GetString("resource.TooltipText4");
			// 
			// menuToInt
			// 
			menuToInt.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToInt_16;
			menuToInt.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.I, System.Windows.Forms.Keys.Alt);
			menuToInt.Properties.Text = resources.GetString("resource.Text28");
			// 
			// menuNewMacro
			// 
			menuNewMacro.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Exclamation_24;
			menuNewMacro.Properties.Text = resources.GetString("resource.Text7");
			menuNewMacro.Properties.TooltipText = resources.GetString("resource.TooltipText2");
			menuNewMacro.RangeID = 0;
			menuNewMacro.Executed += OnNewMacro;
			// 
			// menuMacroSaveAs
			// 
			menuMacroSaveAs.Properties.Text = resources.GetString("resource.Text30");
			menuMacroSaveAs.Properties.TooltipText = resources.GetString("resource.TooltipText6");
			menuMacroSaveAs.RangeID = 0;
			// 
			// menuExportMacro
			// 
			menuExportMacro.Properties.Text = resources.GetString("resource.Text31");
			menuExportMacro.RangeID = 0;
			menuExportMacro.Executed += OnExportMacro;
			// 
			// menuImportMacro
			// 
			menuImportMacro.Properties.Text = resources.GetString("resource.Text32");
			menuImportMacro.RangeID = 0;
			menuImportMacro.Executed += OnImportMacro;
			// 
			// menuFilterInput
			// 
			menuFilterInput.Properties.Text = resources.GetString("resource.Text33");
			menuFilterInput.RangeID = 3;
			// 
			// menuLanguage
			// 
			menuLanguage.Contexts.AddRange(new Nevron.UI.WinForm.Controls.NCommandContext[] {
            menuRus,
            menuGer,
            menuUkr});
			menuLanguage.Properties.Text = resources.GetString("resource.Text36");
			menuLanguage.Properties.TooltipText = resources.GetString("resource.TooltipText7");
			menuLanguage.RangeID = 3;
			// 
			// menuRus
			// 
			menuRus.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LanguageUkranian_16;
			menuRus.Properties.Text = resources.GetString("resource.Text34");
			// 
			// menuGer
			// 
			menuGer.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LanguageGerman_16;
			menuGer.Properties.Text = resources.GetString("resource.Text35");
			// 
			// menuUkr
			// 
			menuUkr.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LanguageUkranian_16;
			menuUkr.Properties.Text = resources.GetString("resource.Text34");
			// 
			// menuScheme
			// 
			menuScheme.Contexts.AddRange(new Nevron.UI.WinForm.Controls.NCommandContext[] {
            menuArctic,
            menuCorporate,
            menuDesert,
            menuGold,
            menuGrayScale,
            menuLunaBlue,
            menuLunaOlive,
            menuLunaSilver,
            menuOcean,
            menuOffice2007Aqua,
            menuStandard,
            menuSunset,
            menuVistaPlus,
            menuWood});
			menuScheme.Properties.Text = resources.GetString("resource.Text51");
			menuScheme.RangeID = 1;
			// 
			// menuArctic
			// 
			menuArctic.Properties.Text = resources.GetString("resource.Text37");
			// 
			// menuCorporate
			// 
			menuCorporate.Properties.Text = resources.GetString("resource.Text38");
			// 
			// menuDesert
			// 
			menuDesert.Properties.Text = resources.GetString("resource.Text39");
			// 
			// menuGold
			// 
			menuGold.Properties.Text = resources.GetString("resource.Text40");
			// 
			// menuGrayScale
			// 
			menuGrayScale.Properties.Text = resources.GetString("resource.Text41");
			// 
			// menuLunaBlue
			// 
			menuLunaBlue.Properties.Text = resources.GetString("resource.Text42");
			// 
			// menuLunaOlive
			// 
			menuLunaOlive.Properties.Text = resources.GetString("resource.Text43");
			// 
			// menuLunaSilver
			// 
			menuLunaSilver.Properties.Text = resources.GetString("resource.Text44");
			// 
			// menuOcean
			// 
			menuOcean.Properties.Text = resources.GetString("resource.Text45");
			// 
			// menuOffice2007Aqua
			// 
			menuOffice2007Aqua.Properties.Text = resources.GetString("resource.Text46");
			// 
			// menuStandard
			// 
			menuStandard.Properties.Text = resources.GetString("resource.Text47");
			// 
			// menuSunset
			// 
			menuSunset.Properties.Text = resources.GetString("resource.Text48");
			// 
			// menuVistaPlus
			// 
			menuVistaPlus.Properties.Text = resources.GetString("resource.Text49");
			// 
			// menuWood
			// 
			menuWood.Properties.Text = resources.GetString("resource.Text50");
			// 
			// menuCopy
			// 
			menuCopy.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Copy_16;
			menuCopy.Properties.Text = resources.GetString("resource.Text52");
			menuCopy.Executed += OnCopy;
			// 
			// menuPaste
			// 
			menuPaste.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Paste_16;
			menuPaste.Properties.Text = resources.GetString("resource.Text53");
			menuPaste.Executed += OnPaste;
			// 
			// menuModeSimulator
			// 
			menuModeSimulator.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Simulation_16;
			menuModeSimulator.Properties.Text = resources.GetString("resource.Text54");
			menuModeSimulator.Executed += OnModeSimulator;
			// 
			// menuStartSimulator
			// 
			menuStartSimulator.Properties.Text = resources.GetString("resource.Text55");
			menuStartSimulator.Properties.TooltipText = resources.GetString("resource.TooltipText8");
			menuStartSimulator.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F6, System.Windows.Forms.Keys.None);
			resources.ApplyResources(menuStartSimulator, "menuStartSimulator");
			menuStartSimulator.Executed += OnStartSimulator;

			// 
			// menuPauseSimulator
			// 
			menuPauseSimulator.Properties.Text = resources.GetString("resource.Text56");
			menuPauseSimulator.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F8, System.Windows.Forms.Keys.None);
			menuPauseSimulator.Executed += OnPauseSimulator;
			// 
			// menuStepSimulator
			// 
			menuStepSimulator.Properties.Text = resources.GetString("resource.Text57");
			menuStepSimulator.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F10, System.Windows.Forms.Keys.None);
			menuStepSimulator.Executed += OnStepSimulator;
			// 
			// menuStopSimulator
			// 
			menuStopSimulator.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Stop_16;
			menuStopSimulator.Properties.Text = resources.GetString("resource.Text58");
			menuStopSimulator.Properties.TooltipText = resources.GetString("resource.TooltipText9");
			menuStopSimulator.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.None);
			menuStopSimulator.Executed += OnStopSimulator;
			// 
			// menuCreateNetReading
			// 
			menuCreateNetReading.Properties.Text = resources.GetString("resource.Text59");
			// 
			// menuCreateNetWriting
			// 
			menuCreateNetWriting.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesNetworkWriting_16;
			menuCreateNetWriting.Properties.Text = resources.GetString("resource.Text60");
			// 
			// menuPrint
			// 
			menuPrint.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Print_16;
			menuPrint.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control);
			menuPrint.Properties.Text = resources.GetString("resource.Text61");
			menuPrint.RangeID = 0;
			menuPrint.Executed += OnPrinting;
			// 
			// menuToFloat
			// 
			menuToFloat.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToFloat_16;
			menuToFloat.Properties.Text = resources.GetString("resource.Text62");
			// 
			// menuInfoOfNewVersion
			// 
			menuInfoOfNewVersion.Properties.Text = resources.GetString("resource.Text63");
			menuInfoOfNewVersion.RangeID = 4;
			menuInfoOfNewVersion.Executed += OnInfoOfNewVersion;
			// 
			// menuCreateArrayVariableIn
			// 
			menuCreateArrayVariableIn.Properties.Text = resources.GetString("resource.Text64");
			// 
			// menuWriteFirmware
			// 
			menuWriteFirmware.Properties.Text = resources.GetString("resource.Text65");
			menuWriteFirmware.RangeID = 3;
			menuWriteFirmware.Executed += OnWriteFirmware;
			// 
			// menuNewConfig
			// 
			menuNewConfig.Properties.Text = resources.GetString("resource.Text66");
			menuNewConfig.RangeID = 0;
			// 
			// menuSelectStatusPanels
			// 
			menuSelectStatusPanels.Properties.Text = resources.GetString("resource.Text67");
			menuSelectStatusPanels.RangeID = 1;
			// 
			// menuCalibration
			// 
			menuCalibration.Properties.Text = resources.GetString("resource.Text68");
			menuCalibration.RangeID = 3;
			menuCalibration.Executed += OnCalibratingDevice;
			// 
			// menuFeedback
			// 
			menuFeedback.Properties.Text = resources.GetString("resource.Text69");
			menuFeedback.Properties.TooltipText = resources.GetString("resource.TooltipText10");
			// 
			// menuOrderExecution
			// 
			menuOrderExecution.Properties.Text = resources.GetString("resource.Text70");
			menuOrderExecution.Executed += OnShowOrderExecution;
			// 
			// menuAutoUpdates
			// 
			menuAutoUpdates.Properties.Text = resources.GetString("resource.Text71");
			menuAutoUpdates.RangeID = 2;
			// 
			// menuOnlineMacroes
			// 
			menuOnlineMacroes.Properties.Text = resources.GetString("resource.Text72");
			menuOnlineMacroes.RangeID = 0;
			menuOnlineMacroes.Executed += OnShowComponentManager;
			// 
			// menuExportElements
			// 
			menuExportElements.Properties.Text = resources.GetString("resource.Text73");
			menuExportElements.RangeID = 5;
			menuExportElements.Executed += OnExportElements;
			// 
			// menuSetup
			// 
			menuSetup.Properties.Text = resources.GetString("resource.Text74");
			menuSetup.RangeID = 5;
			menuSetup.Executed += OnSetupEditorProjects;
			// 
			// menuTableVariables
			// 
			menuTableVariables.Contexts.AddRange(new Nevron.UI.WinForm.Controls.NCommandContext[] {
            nCommandContext1});
			menuTableVariables.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesTable_16;
			menuTableVariables.Properties.Text = resources.GetString("resource.Text75");
			menuTableVariables.RangeID = 2;
			menuTableVariables.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.V, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
			menuTableVariables.Executed += OnTableVariables;
			// 
			// menuDeviceSettings
			// 
			menuDeviceSettings.Properties.BeginGroup = true;
			menuDeviceSettings.Properties.Text = resources.GetString("resource.Text76");
			menuDeviceSettings.RangeID = 3;
			// 
			// menuReadFromFb
			// 
			menuReadFromFb.Properties.Text = resources.GetString("resource.Text77");
			// 
			// menuProperties
			// 
			menuProperties.Properties.BeginGroup = true;
			menuProperties.Properties.Text = resources.GetString("resource.Text78");
			// 
			// projectPropertiesContext
			// 
			projectPropertiesContext.Properties.Text = resources.GetString("resource.Text79");
			projectPropertiesContext.RangeID = 0;
			projectPropertiesContext.Executed += OnProjectPropertiesClick;

			// 
			// nMenuBar1
			// 
			nMenuBar1.AutoDropDownDelay = false;
			nMenuBar1.BackgroundType = Nevron.UI.WinForm.Controls.BackgroundType.BlendParent;
			nMenuBar1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand1,
            viewCommand,
            nCommand21,
            nCommand17,
            _pluginsGroupCommand,
            nCommand20});
			nMenuBar1.DefaultCommandStyle = Nevron.UI.WinForm.Controls.CommandStyle.Text;
			nMenuBar1.DefaultLocation = new System.Drawing.Point(0, 0);
			nMenuBar1.HasGripper = false;
			nMenuBar1.HasPendantCommand = false;
			nMenuBar1.Moveable = false;
			nMenuBar1.Name = "nMenuBar1";
			nMenuBar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeLuna;
			nMenuBar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			nMenuBar1.Palette.Window = System.Drawing.Color.FromArgb(241, 239, 226);
			nMenuBar1.PrefferedRowIndex = 0;
			nMenuBar1.RowIndex = 0;
			nMenuBar1.ShowTooltips = false;
			resources.ApplyResources(nMenuBar1, "nMenuBar1");
			// 
			// nCommand1
			// 
			nCommand1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand2,
            changeTargetCommand,
            nCommand123,
            nCommand7,
            nCommand44,
            nCommand8,
            nCommand10,
            nCommand42,
            saveMacroAsCommand,
            nCommand43,
            nCommand36,
            nCommand125,
            nCommand116,
            menuRecentFile,
            nCommand11});
			nCommand1.Properties.BeginGroup = true;
			nCommand1.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Separate;
			nCommand1.Properties.Text = resources.GetString("resource.Text96");
			// 
			// nCommand2
			// 
			nCommand2.Context = menuNew;
			nCommand2.Properties.ID = 0;
			nCommand2.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.New_16;
			nCommand2.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.N, System.Windows.Forms.Keys.Control);
			nCommand2.Properties.Text = resources.GetString("resource.Text80");
			nCommand2.Properties.TooltipText = resources.GetString("resource.TooltipText11");
			// 
			// changeTargetCommand
			// 
			changeTargetCommand.Properties.Text = resources.GetString("resource.Text81");
			changeTargetCommand.Click += OnChangeTargetPlatform;
			// 
			// nCommand123
			// 
			nCommand123.Context = menuNewConfig;
			nCommand123.Properties.Text = resources.GetString("resource.Text82");
			nCommand123.Properties.Visible = false;
			// 
			// nCommand7
			// 
			nCommand7.Context = menuOpen;
			nCommand7.Properties.ID = 1;
			nCommand7.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Open_16;
			nCommand7.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.O, System.Windows.Forms.Keys.Control);
			nCommand7.Properties.Text = resources.GetString("resource.Text83");
			nCommand7.Properties.TooltipText = resources.GetString("resource.TooltipText12");
			// 
			// nCommand44
			// 
			nCommand44.Context = menuSaveMacro;
			nCommand44.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Alt);
			nCommand44.Properties.Text = resources.GetString("resource.Text84");
			// 
			// nCommand8
			// 
			nCommand8.Context = menuSave;
			nCommand8.Enabled = false;
			nCommand8.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Save_16;
			nCommand8.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control);
			nCommand8.Properties.Text = resources.GetString("resource.Text85");
			// 
			// nCommand10
			// 
			nCommand10.Context = menuSaveAs;
			nCommand10.Properties.Text = resources.GetString("resource.Text86");
			// 
			// createKeyFileCommand
			// 
			createKeyFileCommand.Properties.Text = resources.GetString("resource.Text87");
			createKeyFileCommand.Click += OnCreateKeyFileClick;
			// 
			// nCommand42
			// 
			nCommand42.Context = menuNewMacro;
			nCommand42.Enabled = false;
			nCommand42.Properties.BeginGroup = true;
			nCommand42.Properties.Text = resources.GetString("resource.Text88");
			nCommand42.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.M, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
			nCommand42.Properties.TooltipText = resources.GetString("resource.TooltipText13");
			// 
			// saveMacroAsCommand
			// 
			saveMacroAsCommand.Properties.Text = resources.GetString("resource.Text89");
			saveMacroAsCommand.Click += OnSaveMacroAs;
			// 
			// nCommand43
			// 
			nCommand43.Context = menuImportMacro;
			nCommand43.Properties.Text = resources.GetString("resource.Text90");
			// 
			// nCommand36
			// 
			nCommand36.Context = menuExportMacro;
			nCommand36.Properties.Text = resources.GetString("resource.Text91");
			// 
			// nCommand125
			// 
			nCommand125.Context = menuOnlineMacroes;
			nCommand125.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Components_16;
			nCommand125.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.C, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
			nCommand125.Properties.Text = resources.GetString("resource.Text92");
			// 
			// nCommand116
			// 
			nCommand116.Context = menuPrint;
			nCommand116.Enabled = false;
			nCommand116.Properties.BeginGroup = true;
			nCommand116.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Print_16;
			nCommand116.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control);
			nCommand116.Properties.Text = resources.GetString("resource.Text93");
			// 
			// menuRecentFile
			// 
			menuRecentFile.Context = menuOpenRecent;
			menuRecentFile.Enabled = false;
			menuRecentFile.Properties.BeginGroup = true;
			menuRecentFile.Properties.Text = resources.GetString("resource.Text94");
			// 
			// nCommand11
			// 
			nCommand11.Context = menuExit;
			nCommand11.Properties.BeginGroup = true;
			nCommand11.Properties.Text = resources.GetString("resource.Text95");
			// 
			// viewCommand
			// 
			viewCommand.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand93,
            nCommand95,
            commandStatusPanels});
			viewCommand.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Separate;
			viewCommand.Properties.Text = resources.GetString("resource.Text100");
			// 
			// nCommand93
			// 
			nCommand93.Context = menuUndo;
			nCommand93.Enabled = false;
			nCommand93.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Undo_16;
			nCommand93.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.Control);
			nCommand93.Properties.Text = resources.GetString("resource.Text97");
			// 
			// nCommand95
			// 
			nCommand95.Context = menuRedo;
			nCommand95.Enabled = false;
			nCommand95.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Redo_16;
			nCommand95.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
			nCommand95.Properties.Text = resources.GetString("resource.Text98");
			// 
			// commandStatusPanels
			// 
			commandStatusPanels.Context = menuSelectStatusPanels;
			commandStatusPanels.Properties.BeginGroup = true;
			commandStatusPanels.Properties.Text = resources.GetString("resource.Text99");
			// 
			// nCommand21
			// 
			nCommand21.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand24,
            nCommand122,
            nCommand22,
            nCommand129,
            nCommand26,
            nCommand29,
            commandDeviceSettings,
            nCommand19});
			nCommand21.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Separate;
			nCommand21.Properties.Text = resources.GetString("resource.Text109");
			// 
			// nCommand24
			// 
			nCommand24.Context = menuCompiler;
			nCommand24.Enabled = false;
			nCommand24.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceWrite_16;
			nCommand24.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.Control);
			nCommand24.Properties.Text = resources.GetString("resource.Text101");
			// 
			// nCommand122
			// 
			nCommand122.Context = menuWriteFirmware;
			nCommand122.Properties.Text = resources.GetString("resource.Text102");
			// 
			// nCommand22
			// 
			nCommand22.Context = menuInformation;
			nCommand22.Enabled = false;
			nCommand22.Properties.BeginGroup = true;
			nCommand22.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceInfo_16;
			nCommand22.Properties.Text = resources.GetString("resource.Text103");
			nCommand22.Properties.TooltipText = resources.GetString("resource.TooltipText14");
			// 
			// nCommand129
			// 
			nCommand129.Context = menuTableVariables;
			nCommand129.Enabled = false;
			nCommand129.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.V, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
			nCommand129.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesTable_16;
			nCommand129.Properties.Text = resources.GetString("resource.Text104");
			// 
			// nCommand26
			// 
			nCommand26.Context = menuReadWriteTime;
			nCommand26.Properties.Text = resources.GetString("resource.Text105");
			nCommand26.Properties.Visible = false;
			// 
			// nCommand29
			// 
			nCommand29.Context = menuCalibration;
			nCommand29.Properties.Text = resources.GetString("resource.Text106");
			// 
			// commandDeviceSettings
			// 
			commandDeviceSettings.Properties.BeginGroup = true;
			commandDeviceSettings.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceSet_16;
			commandDeviceSettings.Properties.Text = resources.GetString("resource.Text107");
			commandDeviceSettings.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
			commandDeviceSettings.Click += OnDeviceSettingsClick;
			// 
			// nCommand19
			// 
			nCommand19.Context = menuPort;
			nCommand19.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConnectionSerial_16;
			nCommand19.Properties.ImageList = imageList1;
			nCommand19.Properties.Text = resources.GetString("resource.Text108");
			// 
			// nCommand17
			// 
			nCommand17.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand15,
            nCommand117,
            commandLanguages,
            offlineModeCommand});
			nCommand17.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Separate;
			nCommand17.Properties.Text = resources.GetString("resource.Text114");
			// 
			// nCommand15
			// 
			nCommand15.Context = menuReNumber;
			nCommand15.Enabled = false;
			nCommand15.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ReassignNumbers_16;
			nCommand15.Properties.Text = resources.GetString("resource.Text110");
			// 
			// nCommand117
			// 
			nCommand117.Context = menuModeSimulator;
			nCommand117.Enabled = false;
			nCommand117.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Simulation_16;
			nCommand117.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F5, System.Windows.Forms.Keys.Shift);
			nCommand117.Properties.Text = resources.GetString("resource.Text111");
			// 
			// commandLanguages
			// 
			commandLanguages.Context = menuLanguage;
			commandLanguages.Properties.Text = resources.GetString("resource.Text112");
			commandLanguages.Properties.Visible = false;
			// 
			// offlineModeCommand
			// 
			offlineModeCommand.Properties.Text = resources.GetString("resource.Text113");
			offlineModeCommand.Click += OnOfflineModeClick;
			offlineModeCommand.QueryUIState += OnOfflineModeQueryUIState;
			// 
			// nCommand20
			// 
			nCommand20.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand127,
            nCommand119,
            nCommand25});
			nCommand20.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Separate;
			nCommand20.Properties.Text = resources.GetString("resource.Text122");
			// 
			// nCommand12
			// 
			nCommand12.Checked = true;
			nCommand12.Properties.Text = resources.GetString("resource.Text117");
			nCommand12.Click += OnAutoCheckUpdatesClick;
			nCommand12.QueryUIState += OnQueryStateAutoUpdates;
			// 
			// nCommand16
			// 
			nCommand16.Properties.Text = resources.GetString("resource.Text118");
			// 
			// nCommand127
			// 
			nCommand127.Properties.BeginGroup = true;
			nCommand127.Properties.Text = resources.GetString("resource.Text119");
			nCommand127.Click += OnHelp;
			// 
			// nCommand119
			// 
			nCommand119.Context = menuInfoOfNewVersion;
			nCommand119.Properties.Text = resources.GetString("resource.Text120");
			// 
			// nCommand25
			// 
			nCommand25.Context = menuAbout;
			nCommand25.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.About_16;
			nCommand25.Properties.ImageList = imageList1;
			nCommand25.Properties.Text = resources.GetString("resource.Text121");
			// 
			// nDockingToolbar1
			// 
			nDockingToolbar1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand6,
            nCommand4,
            nCommand9,
            nCommand115,
            nCommand75,
            nCommand90,
            nCommand96,
            nCommand97,
            nCommand31,
            nCommand3,
            deviceSettingsToolbarCommand,
            nCommand132});
			nDockingToolbar1.DefaultLocation = new System.Drawing.Point(0, 26);
			nDockingToolbar1.ImageSize = new System.Drawing.Size(24, 24);
			nDockingToolbar1.Name = "nDockingToolbar1";
			nDockingToolbar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeLuna;
			nDockingToolbar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			nDockingToolbar1.Palette.Window = System.Drawing.Color.FromArgb(241, 239, 226);
			nDockingToolbar1.PrefferedRowIndex = 1;
			nDockingToolbar1.RowIndex = 1;
			resources.ApplyResources(nDockingToolbar1, "nDockingToolbar1");
			// 
			// nCommand6
			// 
			nCommand6.Context = menuNew;
			nCommand6.Properties.ID = 0;
			nCommand6.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.New_24;
			nCommand6.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.N, System.Windows.Forms.Keys.Control);
			nCommand6.Properties.Text = resources.GetString("resource.Text123");
			nCommand6.Properties.TooltipText = resources.GetString("resource.TooltipText15");
			// 
			// nCommand4
			// 
			nCommand4.Context = menuOpen;
			nCommand4.Properties.ID = 1;
			nCommand4.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Open_24;
			nCommand4.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.O, System.Windows.Forms.Keys.Control);
			nCommand4.Properties.Text = resources.GetString("resource.Text124");
			nCommand4.Properties.TooltipText = resources.GetString("resource.TooltipText16");
			// 
			// nCommand9
			// 
			nCommand9.Context = menuSave;
			nCommand9.Enabled = false;
			nCommand9.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Save_24;
			nCommand9.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control);
			nCommand9.Properties.Text = resources.GetString("resource.Text125");
			// 
			// nCommand115
			// 
			nCommand115.Context = menuPrint;
			nCommand115.Enabled = false;
			nCommand115.Properties.BeginGroup = true;
			nCommand115.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Print_24;
			nCommand115.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control);
			nCommand115.Properties.Text = resources.GetString("resource.Text126");
			nCommand115.Properties.TooltipText = resources.GetString("resource.TooltipText17");
			// 
			// nCommand75
			// 
			nCommand75.Context = menuCopy;
			nCommand75.Enabled = false;
			nCommand75.Properties.BeginGroup = true;
			nCommand75.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Copy_24;
			nCommand75.Properties.Text = resources.GetString("resource.Text127");
			// 
			// nCommand90
			// 
			nCommand90.Context = menuPaste;
			nCommand90.Enabled = false;
			nCommand90.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Paste_24;
			nCommand90.Properties.Text = resources.GetString("resource.Text128");
			// 
			// nCommand96
			// 
			nCommand96.Context = menuUndo;
			nCommand96.Enabled = false;
			nCommand96.Properties.BeginGroup = true;
			nCommand96.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Undo_24;
			nCommand96.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.Control);
			nCommand96.Properties.Text = resources.GetString("resource.Text129");
			nCommand96.Properties.TooltipText = resources.GetString("resource.TooltipText18");
			// 
			// nCommand97
			// 
			nCommand97.Context = menuRedo;
			nCommand97.Enabled = false;
			nCommand97.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Redo_24;
			nCommand97.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
			nCommand97.Properties.Text = resources.GetString("resource.Text130");
			nCommand97.Properties.TooltipText = resources.GetString("resource.TooltipText19");
			// 
			// nCommand31
			// 
			nCommand31.Context = menuCompiler;
			nCommand31.Enabled = false;
			nCommand31.Properties.BeginGroup = true;
			nCommand31.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceWrite_24;
			nCommand31.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.Control);
			nCommand31.Properties.Text = resources.GetString("resource.Text131");
			// 
			// nCommand3
			// 
			nCommand3.Context = menuInformation;
			nCommand3.Enabled = false;
			nCommand3.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceInfo_24;
			nCommand3.Properties.Text = resources.GetString("resource.Text132");
			// 
			// deviceSettingsToolbarCommand
			// 
			deviceSettingsToolbarCommand.Enabled = false;
			deviceSettingsToolbarCommand.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.DeviceSet_24;
			deviceSettingsToolbarCommand.Properties.Text = resources.GetString("resource.Text133");
			deviceSettingsToolbarCommand.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.S, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
			deviceSettingsToolbarCommand.Properties.TooltipText = resources.GetString("resource.TooltipText20");
			deviceSettingsToolbarCommand.Click += OnDeviceSettingsClick;
			// 
			// nCommand132
			// 
			nCommand132.Context = menuTableVariables;
			nCommand132.Enabled = false;
			nCommand132.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.V, System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift);
			nCommand132.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesTable_24;
			nCommand132.Properties.Text = resources.GetString("resource.Text134");
			// 
			// nDockingToolbar2
			// 
			nDockingToolbar2.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand98,
            onlineDebuggingCommand,
            commandOrderExecution,
            nCommand32});
			nDockingToolbar2.DefaultLocation = new System.Drawing.Point(0, 61);
			nDockingToolbar2.ImageSize = new System.Drawing.Size(24, 24);
			nDockingToolbar2.Name = "nDockingToolbar2";
			nDockingToolbar2.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeLuna;
			nDockingToolbar2.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			nDockingToolbar2.Palette.Window = System.Drawing.Color.FromArgb(241, 239, 226);
			nDockingToolbar2.PrefferedRowIndex = 2;
			nDockingToolbar2.RowIndex = 2;
			resources.ApplyResources(nDockingToolbar2, "nDockingToolbar2");
			// 
			// nCommand98
			// 
			nCommand98.Context = menuModeSimulator;
			nCommand98.Enabled = false;
			nCommand98.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Simulation_24;
			nCommand98.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F5, System.Windows.Forms.Keys.Shift);
			nCommand98.Properties.Text = resources.GetString("resource.Text135");
			// 
			// onlineDebuggingCommand
			// 
			onlineDebuggingCommand.Enabled = false;
			onlineDebuggingCommand.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Debug_24;
			onlineDebuggingCommand.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F5, System.Windows.Forms.Keys.Control);
			onlineDebuggingCommand.Properties.Text = resources.GetString("resource.Text136");
			onlineDebuggingCommand.Properties.TooltipText = resources.GetString("resource.TooltipText21");
			onlineDebuggingCommand.Click += OnSwitchOnlineDebugging;
			// 
			// commandOrderExecution
			// 
			commandOrderExecution.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand107,
            commandOrderOutput});
			commandOrderExecution.Context = menuOrderExecution;
			commandOrderExecution.Enabled = false;
			commandOrderExecution.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Output_24;
			commandOrderExecution.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Image;
			commandOrderExecution.Properties.Text = resources.GetString("resource.Text139");
			commandOrderExecution.Properties.TooltipText = resources.GetString("resource.TooltipText22");
			// 
			// nCommand107
			// 
			nCommand107.Properties.ID = 0;
			nCommand107.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Feadback_24;
			nCommand107.Properties.Text = resources.GetString("resource.Text137");
			nCommand107.Click += OnSelectOrderExecution;
			// 
			// commandOrderOutput
			// 
			commandOrderOutput.Checked = true;
			commandOrderOutput.Properties.ID = 2;
			commandOrderOutput.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Output_24;
			commandOrderOutput.Properties.Text = resources.GetString("resource.Text138");
			commandOrderOutput.Click += OnSelectOrderExecution;
			// 
			// nCommand32
			// 
			nCommand32.Context = menuReNumber;
			nCommand32.Enabled = false;
			nCommand32.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ReassignNumbers_24;
			nCommand32.Properties.Text = resources.GetString("resource.Text140");
			// 
			// nDockingToolbar3
			// 
			nDockingToolbar3.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand38,
            nCommand45,
            nCommand46,
            nCommand47,
            nCommand30,
            commandNetWriting,
            commandNetReading,
            nCommand48,
            readFromFbCommand,
            nCommand49,
            nCommand50,
            nCommand118});
			nDockingToolbar3.DefaultLocation = new System.Drawing.Point(0, 96);
			nDockingToolbar3.ImageSize = new System.Drawing.Size(24, 24);
			nDockingToolbar3.Name = "nDockingToolbar3";
			nDockingToolbar3.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeLuna;
			nDockingToolbar3.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			nDockingToolbar3.Palette.Window = System.Drawing.Color.FromArgb(241, 239, 226);
			nDockingToolbar3.PrefferedRowIndex = 3;
			nDockingToolbar3.RowIndex = 3;
			resources.ApplyResources(nDockingToolbar3, "nDockingToolbar3");
			// 
			// nCommand38
			// 
			nCommand38.Context = menuCreateText;
			nCommand38.Enabled = false;
			nCommand38.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Comment_24;
			nCommand38.Properties.Text = resources.GetString("resource.Text141");
			nCommand38.Properties.TooltipText = resources.GetString("resource.TooltipText23");
			nCommand38.Click += OnCreateText;
			// 
			// nCommand45
			// 
			nCommand45.Context = menuCreateVariableOut;
			nCommand45.Enabled = false;
			nCommand45.Properties.BeginGroup = true;
			nCommand45.Properties.ImageIndex = 1;
			nCommand45.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesWriting_24;
			nCommand45.Properties.Text = resources.GetString("resource.Text142");
			nCommand45.Click += OnCreateVariableOut;
			// 
			// nCommand46
			// 
			nCommand46.Context = menuCreateVariableIn;
			nCommand46.Enabled = false;
			nCommand46.Properties.ImageIndex = 2;
			nCommand46.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesReading_24;
			nCommand46.Properties.Text = resources.GetString("resource.Text143");
			nCommand46.Click += OnCreateVariableIn;
			// 
			// nCommand47
			// 
			nCommand47.Context = menuCreateConstant;
			nCommand47.Enabled = false;
			nCommand47.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Constant_24;
			nCommand47.Properties.Text = resources.GetString("resource.Text144");
			nCommand47.Click += OnCreateConstant;
			// 
			// nCommand30
			// 
			nCommand30.Context = menuFeedback;
			nCommand30.Enabled = false;
			nCommand30.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Feadback_24;
			nCommand30.Properties.Text = resources.GetString("resource.Text145");
			nCommand30.Properties.TooltipText = resources.GetString("resource.TooltipText24");
			nCommand30.Click += OnCreateFeedBack;
			// 
			// commandNetWriting
			// 
			commandNetWriting.Context = menuCreateNetWriting;
			commandNetWriting.Enabled = false;
			commandNetWriting.Properties.BeginGroup = true;
			commandNetWriting.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesNetworkWriting_24;
			commandNetWriting.Properties.Text = resources.GetString("resource.Text146");
			commandNetWriting.Click += OnCreateNetWriting;
			// 
			// commandNetReading
			// 
			commandNetReading.Context = menuCreateNetReading;
			commandNetReading.Enabled = false;
			commandNetReading.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.VariablesNetworkReading_24;
			commandNetReading.Properties.Text = resources.GetString("resource.Text147");
			commandNetReading.Click += OnCreateNetReading;
			// 
			// nCommand48
			// 
			nCommand48.Context = menuCreateWriteToFB;
			nCommand48.Enabled = false;
			nCommand48.Properties.BeginGroup = true;
			nCommand48.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.WriteToFB_24;
			nCommand48.Properties.Text = resources.GetString("resource.Text148");
			nCommand48.Click += OnCreateWriteToFB;
			// 
			// readFromFbCommand
			// 
			readFromFbCommand.Context = menuReadFromFb;
			readFromFbCommand.Enabled = false;
			readFromFbCommand.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ReadFromFB_24;
			readFromFbCommand.Properties.Text = resources.GetString("resource.Text149");
			readFromFbCommand.Click += OnCreateReadFromFb;
			// 
			// nCommand49
			// 
			nCommand49.Context = menuToBit;
			nCommand49.Enabled = false;
			nCommand49.Properties.BeginGroup = true;
			nCommand49.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToBit_24;
			nCommand49.Properties.Text = resources.GetString("resource.Text150");
			nCommand49.Properties.TooltipText = resources.GetString("resource.TooltipText25");
			nCommand49.Click += OnCreateToBit;
			// 
			// nCommand50
			// 
			nCommand50.Context = menuToInt;
			nCommand50.Enabled = false;
			nCommand50.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToInt_24;
			nCommand50.Properties.Text = resources.GetString("resource.Text151");
			nCommand50.Click += OnCreateToInt;
			// 
			// nCommand118
			// 
			nCommand118.Context = menuToFloat;
			nCommand118.Enabled = false;
			nCommand118.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ConvertToFloat_24;
			nCommand118.Properties.Text = resources.GetString("resource.Text152");
			nCommand118.Click += OnCreateToFloat;
			// 
			// toolbarSimulator
			// 
			toolbarSimulator.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand100,
            nCommand102,
            nCommand101,
            nCommand105,
            nCommand99,
            comboPeriod,
            nCommand103,
            comboCycleMs,
            comboCycleEd});
			toolbarSimulator.DefaultLocation = new System.Drawing.Point(0, 131);
			toolbarSimulator.ImageSize = new System.Drawing.Size(24, 24);
			toolbarSimulator.Name = "toolbarSimulator";
			toolbarSimulator.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeLuna;
			toolbarSimulator.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			toolbarSimulator.Palette.Window = System.Drawing.Color.FromArgb(241, 239, 226);
			toolbarSimulator.PrefferedRowIndex = 4;
			toolbarSimulator.RowIndex = 4;
			resources.ApplyResources(toolbarSimulator, "toolbarSimulator");
			// 
			// nCommand100
			// 
			nCommand100.Context = menuStartSimulator;
			nCommand100.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F6, System.Windows.Forms.Keys.None);
			nCommand100.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.SimulatorPlay_24;
			nCommand100.Properties.Text = resources.GetString("resource.Text153");
			nCommand100.Properties.TooltipText = resources.GetString("resource.TooltipText26");
			// 
			// nCommand102
			// 
			nCommand102.Context = menuStepSimulator;
			nCommand102.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F10, System.Windows.Forms.Keys.None);
			nCommand102.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Step_24;
			nCommand102.Properties.Text = resources.GetString("resource.Text154");
			// 
			// nCommand101
			// 
			nCommand101.Context = menuPauseSimulator;
			nCommand101.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.SimulatorPause_24;
			nCommand101.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F8, System.Windows.Forms.Keys.None);
			nCommand101.Properties.Text = resources.GetString("resource.Text155");
			nCommand101.Properties.TooltipText = resources.GetString("resource.TooltipText27");
			// 
			// nCommand105
			// 
			nCommand105.Context = menuStopSimulator;
			nCommand105.Properties.BeginGroup = true;
			nCommand105.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Stop_24;
			nCommand105.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.F7, System.Windows.Forms.Keys.None);
			nCommand105.Properties.Text = resources.GetString("resource.Text156");
			nCommand105.Properties.TooltipText = resources.GetString("resource.TooltipText28");
			// 
			// nCommand99
			// 
			nCommand99.Properties.BeginGroup = true;
			nCommand99.Properties.MenuOptions.Alignment = Nevron.UI.WinForm.Controls.MenuAlignment.Right;
			nCommand99.Properties.Selectable = false;
			nCommand99.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Text;
			nCommand99.Properties.Text = resources.GetString("resource.Text157");
			nCommand99.Properties.TooltipHeading = false;
			nCommand99.Properties.TooltipImage = false;
			nCommand99.Properties.TooltipShortcut = false;
			// 
			// comboPeriod
			// 
			comboPeriod.ControlText = "";
			comboPeriod.Editable = true;
			comboPeriod.ListProperties.ColumnOnLeft = false;
			comboPeriod.PrefferedWidth = 64;
			comboPeriod.Properties.MenuOptions.ImageSpace = false;
			comboPeriod.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Separate;
			comboPeriod.Properties.TooltipHeading = false;
			comboPeriod.Properties.TooltipImage = false;
			comboPeriod.Properties.TooltipShortcut = false;
			comboPeriod.Properties.TooltipText = resources.GetString("resource.TooltipText29");
			comboPeriod.Click += OnClickPeriodCycle;
			// 
			// nCommand103
			// 
			nCommand103.Properties.Selectable = false;
			nCommand103.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Text;
			nCommand103.Properties.Text = resources.GetString("resource.Text158");
			nCommand103.Properties.TooltipHeading = false;
			nCommand103.Properties.TooltipImage = false;
			nCommand103.Properties.TooltipShortcut = false;
			// 
			// comboCycleMs
			// 
			comboCycleMs.ControlText = "";
			comboCycleMs.Editable = true;
			comboCycleMs.ListProperties.ColumnOnLeft = false;
			comboCycleMs.PrefferedWidth = 70;
			comboCycleMs.Properties.MenuOptions.ImageSpace = false;
			comboCycleMs.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Separate;
			comboCycleMs.Properties.TooltipText = resources.GetString("resource.TooltipText30");
			comboCycleMs.Click += OnClickCycleMs;
			// 
			// comboCycleEd
			// 
			comboCycleEd.ControlText = "";
			comboCycleEd.ListProperties.ColumnOnLeft = false;
			comboCycleEd.PrefferedWidth = 58;
			comboCycleEd.Properties.MenuOptions.ImageSpace = false;
			comboCycleEd.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Separate;
			comboCycleEd.Properties.TooltipHeading = false;
			comboCycleEd.Properties.TooltipImage = false;
			comboCycleEd.Properties.TooltipShortcut = false;
			comboCycleEd.Properties.TooltipText = resources.GetString("resource.TooltipText31");
			comboCycleEd.Click += OnClickCycleEd;
			// 
			// toolbarClock
			// 
			toolbarClock.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand104});
			toolbarClock.DefaultLocation = new System.Drawing.Point(0, 166);
			toolbarClock.Name = "toolbarClock";
			toolbarClock.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeLuna;
			toolbarClock.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			toolbarClock.Palette.Window = System.Drawing.Color.FromArgb(241, 239, 226);
			toolbarClock.PrefferedRowIndex = 5;
			toolbarClock.RowIndex = 5;
			resources.ApplyResources(toolbarClock, "toolbarClock");
			// 
			// nCommand104
			// 
			nCommand104.Properties.Selectable = false;
			nCommand104.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Text;
			nCommand104.Properties.Text = resources.GetString("resource.Text159");
			nCommand104.Properties.TooltipHeading = false;
			nCommand104.Properties.TooltipImage = false;
			nCommand104.Properties.TooltipShortcut = false;
			// 
			// panelLibrary
			// 
			panelLibrary.Controls.Add(panel1);
			panelLibrary.Controls.Add(nuiPanel1);
			panelLibrary.Controls.Add(progressBar1);
			panelLibrary.Key = "PanelLibrary";
			resources.ApplyResources(panelLibrary, "panelLibrary");
			panelLibrary.Name = "panelLibrary";
			panelLibrary.PrefferedState = Nevron.UI.WinForm.Docking.DockState.Floating;
			panelLibrary.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 229);
			// 
			// panel1
			// 
			panel1.Controls.Add(libraryBrowser);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// libraryBrowser
			// 
			libraryBrowser.AllowDrop = true;
			libraryBrowser.ButtonsPreferredHeight = 128;
			libraryBrowser.CaptionItem.Style.TextRenderMode = Nevron.UI.TextRenderMode.SingleBitPerPixelGridFit;
			libraryBrowser.ContextMenuGroup = null;
			libraryBrowser.DisplayOptionsCommand = false;
			resources.ApplyResources(libraryBrowser, "libraryBrowser");
			libraryBrowser.DrawBorder = false;
			libraryBrowser.IsCollapsible = false;
			libraryBrowser.Name = "libraryBrowser";
			libraryBrowser.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.WindowsDefault;
			libraryBrowser.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			libraryBrowser.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
			libraryBrowser.SelectedIndex = -1;
			libraryBrowser.ViewStyle = Nevron.Diagram.WinForm.LibraryViewStyle.Detailed;
			// 
			// nuiPanel1
			// 
			nuiPanel1.Border.Style = Nevron.UI.BorderStyle3D.None;
			nuiPanel1.Dock = DockStyle.Top;
			nuiPanel1.Size = new System.Drawing.Size(0, 26);
			nuiPanel1.Controls.Add(nToolbar1);
			resources.ApplyResources(nuiPanel1, "nuiPanel1");
			nuiPanel1.FillInfo.Color = System.Drawing.Color.White;
			nuiPanel1.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Solid;
			nuiPanel1.Name = "nuiPanel1";
			nuiPanel1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.WindowsDefault;
			nuiPanel1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			nuiPanel1.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
			// 
			// nToolbar1
			// 
			nToolbar1.BackgroundType = Nevron.UI.WinForm.Controls.BackgroundType.BlendParent;
			nToolbar1.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            commandView,
            commandSort,
            commandGroup,
            CommandRemoveLibraryMaster});
			nToolbar1.CommandSize = new System.Drawing.Size(25, 25);
			resources.ApplyResources(nToolbar1, "nToolbar1");
			nToolbar1.HasGripper = false;
			nToolbar1.Name = "nToolbar1";
			nToolbar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.WindowsDefault;
			nToolbar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			nToolbar1.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
			// 
			// commandView
			// 
			commandView.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            commandDetails,
            commandThumbnails,
            commandList});
			commandView.Properties.ImageInfo.DrawMode = Nevron.UI.WinForm.Controls.ImageDrawMode.Stretched;
			commandView.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryDetails_16;
			commandView.Properties.ImageList = imageLibraryView;
			commandView.Properties.MenuOptions.CommandSize = new System.Drawing.Size(28, 20);
			commandView.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.ImageAndText;
			// 
			// commandDetails
			// 
			commandDetails.Properties.ID = 0;
			commandDetails.Properties.ImageInfo.DrawMode = Nevron.UI.WinForm.Controls.ImageDrawMode.Stretched;
			commandDetails.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryDetails_16;
			commandDetails.Properties.ImageList = imageLibraryView;
			commandDetails.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
			commandDetails.Properties.Text = resources.GetString("resource.Text160");
			// 
			// imageLibraryView
			// 
			imageLibraryView.ImageStream = (ImageListStreamer)(resources.GetObject("imageLibraryView.ImageStream"));
			imageLibraryView.TransparentColor = System.Drawing.Color.Transparent;
			imageLibraryView.Images.SetKeyName(0, "tmp.png");
			imageLibraryView.Images.SetKeyName(1, "tmp2.png");
			imageLibraryView.Images.SetKeyName(2, "tmp1.png");
			imageLibraryView.Images.SetKeyName(3, "OUTLLIBR 054.gif");
			// 
			// commandThumbnails
			// 
			commandThumbnails.Properties.ID = 1;
			commandThumbnails.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryTile_16;
			commandThumbnails.Properties.ImageList = imageLibraryView;
			commandThumbnails.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
			commandThumbnails.Properties.Text = resources.GetString("resource.Text161");
			// 
			// commandList
			// 
			commandList.Properties.ID = 2;
			commandList.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.LibraryList_16;
			commandList.Properties.ImageList = imageLibraryView;
			commandList.Properties.MenuOptions.CommandSize = new System.Drawing.Size(16, 16);
			commandList.Properties.Text = resources.GetString("resource.Text162");
			// 
			// commandSort
			// 
			commandSort.Checked = true;
			commandSort.Properties.BeginGroup = true;
			commandSort.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.SortDescending_16;
			commandSort.Properties.TooltipText = resources.GetString("resource.TooltipText32");
			commandSort.Click += OnSortingLibrary;
			// 
			// commandGroup
			// 
			commandGroup.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Folders_16;
			commandGroup.Properties.TooltipText = resources.GetString("resource.TooltipText33");
			commandGroup.Click += OnGroupLibrary;
			// 
			// CommandRemoveLibraryMaster
			// 
			CommandRemoveLibraryMaster.Properties.BeginGroup = true;
			CommandRemoveLibraryMaster.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Delete_16;
			CommandRemoveLibraryMaster.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.Image;
			CommandRemoveLibraryMaster.Properties.Text = resources.GetString("resource.Text163");
			CommandRemoveLibraryMaster.Properties.TooltipText = resources.GetString("resource.TooltipText34");
			CommandRemoveLibraryMaster.Properties.Visible = false;
			CommandRemoveLibraryMaster.Click += OnDeleteFromLibrary;
			// 
			// progressBar1
			// 
			progressBar1.Border.Style = Nevron.UI.BorderStyle3D.None;
			resources.ApplyResources(progressBar1, "progressBar1");
			progressBar1.Name = "progressBar1";
			progressBar1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.WindowsDefault;
			progressBar1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			progressBar1.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
			progressBar1.Properties.Value = 50;
			// 
			// nCommand5
			// 
			nCommand5.Context = menuNew;
			nCommand5.Properties.ID = 0;
			nCommand5.Properties.ImageIndex = 0;
			nCommand5.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.O, System.Windows.Forms.Keys.Control);
			nCommand5.Properties.Text = resources.GetString("resource.Text164");
			nCommand5.Properties.TooltipText = resources.GetString("resource.TooltipText35");
			// 
			// panelProperty
			// 
			panelProperty.Controls.Add(propertyGrid);
			panelProperty.Key = "PanelProperty";
			resources.ApplyResources(panelProperty, "panelProperty");
			panelProperty.Name = "panelProperty";
			panelProperty.PrefferedState = Nevron.UI.WinForm.Docking.DockState.Floating;
			panelProperty.SizeInfo.PrefferedSize = new System.Drawing.Size(266, 214);
			// 
			// propertyGrid
			// 
			propertyGrid.CategoryIcon = global::ProgramRelayFBD.Properties.Resources.PropertyGridCategory_16;
			resources.ApplyResources(propertyGrid, "propertyGrid");
			propertyGrid.HelpBackColor = System.Drawing.Color.FromArgb(230, 230, 230);
			propertyGrid.HelpForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			propertyGrid.LineColor = System.Drawing.Color.FromArgb(230, 230, 230);
			propertyGrid.Name = "propertyGrid";
			propertyGrid.PagesIcon = global::ProgramRelayFBD.Properties.Resources.PropertyGridProperty_16;
			propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			propertyGrid.SortIcon = global::ProgramRelayFBD.Properties.Resources.PropertyGridAlphabetical_16;
			propertyGrid.ViewBackColor = System.Drawing.Color.FromArgb(245, 245, 245);
			propertyGrid.ViewForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			propertyGrid.PropertyValueChanged += OnPropertyValueChanged;
			propertyGrid.PropertySortChanged += OnPropertySortChanged;
			// 
			// nCommand13
			// 
			nCommand13.Checked = true;
			nCommand13.Context = menuShowPanelLibrary;
			nCommand13.Properties.Text = resources.GetString("resource.Text165");
			// 
			// nTooltip1
			// 
			nTooltip1.Content.AutoSizeMask = Nevron.UI.AutoSizeMask.HeightOnly;
			nTooltip1.Content.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			nTooltip1.Content.Padding = new Nevron.UI.NPadding(3, 0, 3, 3);
			nTooltip1.Content.Style.FontInfo = new Nevron.UI.NThemeFontInfo("Segoe UI", 8.25F, Nevron.GraphicsCore.FontStyleEx.Regular);
			nTooltip1.Content.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			nTooltip1.Content.TreatAsOneEntity = false;
			nTooltip1.HasRounding = true;
			nTooltip1.Heading.AutoSizeMask = Nevron.UI.AutoSizeMask.HeightOnly;
			nTooltip1.Heading.Image = global::ProgramRelayFBD.Properties.Resources.Information_16;
			nTooltip1.Heading.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			nTooltip1.Heading.Padding = new Nevron.UI.NPadding(3, 3, 6, 3);
			nTooltip1.Heading.Style.FontInfo = new Nevron.UI.NThemeFontInfo("Segoe UI", 8.25F, Nevron.GraphicsCore.FontStyleEx.Regular);
			nTooltip1.Heading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			nTooltip1.Heading.TreatAsOneEntity = false;
			nTooltip1.HideDelay = 100;
			nTooltip1.ShowDelay = 700;
			// 
			// nuiManagerController1
			// 
			nuiManagerController1.MenuOptions.DefaultFont = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World);
			nuiManagerController1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.WindowsDefault;
			nuiManagerController1.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			nuiManagerController1.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
			nuiManagerController1.PredefinedFrame = Nevron.UI.WinForm.Controls.PredefinedFrame.None;
			nuiManagerController1.TopLevelControl = this;
			// 
			// nCommand37
			// 
			nCommand37.Context = menuSaveMacro;
			nCommand37.Properties.Text = resources.GetString("resource.Text166");
			// 
			// nCommand41
			// 
			nCommand41.Context = menuNewMacro;
			nCommand41.Enabled = false;
			nCommand41.Properties.Text = resources.GetString("resource.Text167");
			nCommand41.Properties.TooltipText = resources.GetString("resource.TooltipText36");
			// 
			// nCommand23
			// 
			nCommand23.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand33,
            nCommand34,
            nCommand35,
            nCommand39,
            nCommand40,
            nCommand51,
            nCommand52,
            nCommand53,
            nCommand54,
            nCommand55,
            nCommand56,
            nCommand57,
            nCommand58,
            nCommand59});
			nCommand23.Context = menuScheme;
			nCommand23.Properties.Text = resources.GetString("resource.Text182");
			// 
			// nCommand33
			// 
			nCommand33.Context = menuArctic;
			nCommand33.Properties.Text = resources.GetString("resource.Text168");
			// 
			// nCommand34
			// 
			nCommand34.Context = menuCorporate;
			nCommand34.Properties.Text = resources.GetString("resource.Text169");
			// 
			// nCommand35
			// 
			nCommand35.Context = menuDesert;
			nCommand35.Properties.Text = resources.GetString("resource.Text170");
			// 
			// nCommand39
			// 
			nCommand39.Context = menuGold;
			nCommand39.Properties.Text = resources.GetString("resource.Text171");
			// 
			// nCommand40
			// 
			nCommand40.Context = menuGrayScale;
			nCommand40.Properties.Text = resources.GetString("resource.Text172");
			// 
			// nCommand51
			// 
			nCommand51.Context = menuLunaBlue;
			nCommand51.Properties.Text = resources.GetString("resource.Text173");
			// 
			// nCommand52
			// 
			nCommand52.Context = menuLunaOlive;
			nCommand52.Properties.Text = resources.GetString("resource.Text174");
			// 
			// nCommand53
			// 
			nCommand53.Context = menuLunaSilver;
			nCommand53.Properties.Text = resources.GetString("resource.Text175");
			// 
			// nCommand55
			// 
			nCommand55.Context = menuOffice2007Aqua;
			nCommand55.Properties.Text = resources.GetString("resource.Text177");
			// 
			// nCommand56
			// 
			nCommand56.Context = menuStandard;
			nCommand56.Properties.Text = resources.GetString("resource.Text178");
			// 
			// nCommand57
			// 
			nCommand57.Context = menuSunset;
			nCommand57.Properties.Text = resources.GetString("resource.Text179");
			// 
			// nCommand58
			// 
			nCommand58.Context = menuVistaPlus;
			nCommand58.Properties.Text = resources.GetString("resource.Text180");
			// 
			// nCommand59
			// 
			nCommand59.Context = menuWood;
			nCommand59.Properties.Text = resources.GetString("resource.Text181");
			// 
			// nCommand60
			// 
			nCommand60.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            nCommand61,
            nCommand62,
            nCommand63,
            nCommand64,
            nCommand65,
            nCommand66,
            nCommand67,
            nCommand68,
            nCommand69,
            nCommand70,
            nCommand71,
            nCommand72,
            nCommand73,
            nCommand74});
			nCommand60.Context = menuScheme;
			nCommand60.Properties.Text = resources.GetString("resource.Text197");
			// 
			// nCommand61
			// 
			nCommand61.Context = menuArctic;
			nCommand61.Properties.Text = resources.GetString("resource.Text183");
			// 
			// nCommand62
			// 
			nCommand62.Context = menuCorporate;
			nCommand62.Properties.Text = resources.GetString("resource.Text184");
			// 
			// nCommand63
			// 
			nCommand63.Context = menuDesert;
			nCommand63.Properties.Text = resources.GetString("resource.Text185");
			// 
			// nCommand64
			// 
			nCommand64.Context = menuGold;
			nCommand64.Properties.Text = resources.GetString("resource.Text186");
			// 
			// nCommand65
			// 
			nCommand65.Context = menuGrayScale;
			nCommand65.Properties.Text = resources.GetString("resource.Text187");
			// 
			// nCommand66
			// 
			nCommand66.Context = menuLunaBlue;
			nCommand66.Properties.Text = resources.GetString("resource.Text188");
			// 
			// nCommand67
			// 
			nCommand67.Context = menuLunaOlive;
			nCommand67.Properties.Text = resources.GetString("resource.Text189");
			// 
			// nCommand68
			// 
			nCommand68.Context = menuLunaSilver;
			nCommand68.Properties.Text = resources.GetString("resource.Text190");
			// 
			// nCommand69
			// 
			nCommand69.Context = menuOcean;
			nCommand69.Properties.Text = resources.GetString("resource.Text191");
			// 
			// nCommand70
			// 
			nCommand70.Context = menuOffice2007Aqua;
			nCommand70.Properties.Text = resources.GetString("resource.Text192");
			// 
			// nCommand71
			// 
			nCommand71.Context = menuStandard;
			nCommand71.Properties.Text = resources.GetString("resource.Text193");
			// 
			// nCommand72
			// 
			nCommand72.Context = menuSunset;
			nCommand72.Properties.Text = resources.GetString("resource.Text194");
			// 
			// nCommand73
			// 
			nCommand73.Context = menuVistaPlus;
			nCommand73.Properties.Text = resources.GetString("resource.Text195");
			// 
			// nCommand74
			// 
			nCommand74.Context = menuWood;
			nCommand74.Properties.Text = resources.GetString("resource.Text196");
			// 
			// nCommand91
			// 
			nCommand91.Context = menuUndo;
			nCommand91.Enabled = false;
			nCommand91.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Z, System.Windows.Forms.Keys.Control);
			nCommand91.Properties.Text = resources.GetString("resource.Text198");
			// 
			// nCommand92
			// 
			nCommand92.Context = menuRedo;
			nCommand92.Enabled = false;
			nCommand92.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
			nCommand92.Properties.Text = resources.GetString("resource.Text199");
			// 
			// nCommand94
			// 
			nCommand94.Context = menuRedo;
			nCommand94.Enabled = false;
			nCommand94.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.Y, System.Windows.Forms.Keys.Control);
			nCommand94.Properties.Text = resources.GetString("resource.Text200");
			// 
			// nCommand113
			// 
			nCommand113.Context = menuPrint;
			nCommand113.Enabled = false;
			nCommand113.Properties.Text = resources.GetString("resource.Text201");
			// 
			// nCommand114
			// 
			nCommand114.Context = menuPrint;
			nCommand114.Enabled = false;
			nCommand114.Properties.Shortcut = new Nevron.UI.WinForm.Controls.NShortcut(System.Windows.Forms.Keys.P, System.Windows.Forms.Keys.Control);
			nCommand114.Properties.Text = resources.GetString("resource.Text202");
			// 
			// nCommand120
			// 
			nCommand120.Context = menuWriteFirmware;
			nCommand120.Properties.Text = resources.GetString("resource.Text203");
			// 
			// nCommand121
			// 
			nCommand121.Context = menuWriteFirmware;
			nCommand121.Properties.Text = resources.GetString("resource.Text204");
			// 
			// nCommand124
			// 
			nCommand124.Properties.Text = resources.GetString("resource.Text205");
			// 
			// nCommand27
			// 
			nCommand27.Context = menuSelectStatusPanels;
			nCommand27.Properties.Text = resources.GetString("resource.Text206");
			// 
			// nCommand28
			// 
			nCommand28.Context = menuCalibration;
			nCommand28.Properties.Text = resources.GetString("resource.Text207");
			// 
			// nCommand126
			// 
			nCommand126.Context = menuExportElements;
			nCommand126.Properties.Text = resources.GetString("resource.Text208");
			// 
			// statusPanelPort
			// 
			resources.ApplyResources(statusPanelPort, "statusPanelPort");
			statusPanelPort.Dock = DockStyle.Fill;
			statusPanelPort.AutoSize = true;
			statusPanelPort.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			statusPanelPort.TextImageRelation = TextImageRelation.ImageBeforeText;
			statusPanelPort.Margin = new Padding(0);
			statusPanelPort.Selectable = false;
			// 
			// statusNameDevice
			// 
			resources.ApplyResources(statusNameDevice, "statusNameDevice");
			statusNameDevice.Dock = DockStyle.Fill;
			statusNameDevice.AutoSize = true;
			statusNameDevice.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			statusNameDevice.TextImageRelation = TextImageRelation.ImageBeforeText;
			statusNameDevice.Margin = new Padding(0);
			statusNameDevice.Selectable = false;
			// 
			// stripTableLayoutPanel
			// 
			resources.ApplyResources(stripTableLayoutPanel, "stripTableLayoutPanel");
			stripTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			stripTableLayoutPanel.AutoSize = false;
			stripTableLayoutPanel.Size = new System.Drawing.Size(10, 20);
			stripTableLayoutPanel.BackColor = System.Drawing.SystemColors.ButtonFace;
			stripTableLayoutPanel.Dock = DockStyle.Bottom;
			stripTableLayoutPanel.Name = "stripTableLayoutPanel";
			stripTableLayoutPanel.RowCount = 1;
			stripTableLayoutPanel.ColumnCount = 15;
			stripTableLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;

			stripTableLayoutPanel.Controls.Add(statusNameDevice, 11, 0);
			stripTableLayoutPanel.Controls.Add(statusPanelPort, 12, 0);
			// 
			// statusStrip
			// 
			statusStrip.AutoSize = false;
			statusStrip.Dock = System.Windows.Forms.DockStyle.None;
			statusStrip.Size = new System.Drawing.Size(15, 20);
			statusStrip.Margin = new System.Windows.Forms.Padding(0);
			statusStrip.BackColor = System.Drawing.Color.Transparent;
			// 
			// nCommand14
			// 
			nCommand14.Checked = true;
			nCommand14.Context = menuShowPanelLibrary;
			nCommand14.Properties.Text = resources.GetString("resource.Text209");
			nCommand14.Click += OnShowPanelLibrary;
			nCommand14.QueryUIState += OnStatePanelLibrary;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(statusStrip);
			Controls.Add(stripTableLayoutPanel);
			HelpButton = true;
			Name = "Form1";
			Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.OfficeLuna;
			Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
			Palette.Window = System.Drawing.Color.FromArgb(241, 239, 226);
			WindowState = System.Windows.Forms.FormWindowState.Maximized;
			FormClosing += OnFormClosing;
			FormClosed += OnFormClosed;
			Load += OnLoadForm;
			((System.ComponentModel.ISupportInitialize)(dockManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(nCommandBarsManager1)).EndInit();
			panelLibrary.ResumeLayout(false);
			panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(libraryBrowser)).EndInit();
			nuiPanel1.ResumeLayout(false);
			nuiPanel1.PerformLayout();
			panelProperty.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(nuiManagerController1)).EndInit();
			ResumeLayout(false);
		}
	}
}
