/*
 * A WinForms control that shows one drawing document in two drawing views: a base panel and a
 * duplicate panel, separated by a splitter, each with its own toolbar for grid, zoom and scale.
 * The constructor takes both views and adds connector-point, warning and layer-order services to
 * the document. It subscribes to simulator-setting, watch-list and view-transformation events, and
 * pairs each subscription and registration with removal when the control is disposed. Split and
 * union commands drive the duplicate panel's width, where 0 means hidden. Simulator format and
 * background changes refresh the ShapeValue nodes on the active layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD
{
    /// <summary>
    /// As an IViewPanel it reports the base panel's content as both the focused and the main view.
    /// GetAllViews yields the base and duplicate contents in that order.
    /// </summary>
    public sealed class ContainerScheme : UserControl, IViewPanel
    {
        /// <summary>
        /// Used only to suspend and resume the dock manager's layout around a split or union.
        /// </summary>
        private readonly IFormView _mainForm;
        /// <summary>
        /// Document of the base view; the duplicate view gets this same document object when
        /// CreateDuplicateView runs.
        /// </summary>
        private readonly DrawingDocument _document;
        /// <summary>
        /// Taken from the base view and disposed when this control is disposed; it receives queued
        /// watch-list commits and background resets.
        /// </summary>
        private readonly DrawingSimulationService _simulatorService;
        private readonly DrawingView _baseView;

        /// <summary>
        /// Режим разрешения показа второй связанной с основной вьюшки
        /// </summary>
        private bool _canShowDuplicateView = true;

        /// <summary>
        /// When set to false the splitter is disabled, and ShowDuplicateView hides the duplicate
        /// panel instead of showing it; assigning the current value does nothing.
        /// </summary>
        public bool CanShowDuplicateView
        {
            get { return _canShowDuplicateView; }
            set
            {
                if(_canShowDuplicateView == value)
                    return;
                _canShowDuplicateView = value;
                nSplitter1.Enabled = value;
            }
        }

        /// <summary>
        /// Toolbar hosted by the base panel (panelBase.Toolbar).
        /// </summary>
        internal NToolbar MainToolbar
        {
            get { return nToolbar5; }
        }

        /// <summary>
        /// Toolbar hosted by the duplicate panel (panelDuplicate.Toolbar).
        /// </summary>
        internal NToolbar DuplicateToolbar
        {
            get { return nToolbar4; }
        }

        /// <summary>
        /// Builds only the designer layout; with this constructor alone every readonly field stays
        /// null.
        /// </summary>
        public ContainerScheme()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Index 0 of drawingViews becomes the base view and index 1 the duplicate; fewer than two
        /// views throws ArgumentOutOfRangeException, and views beyond the second are ignored.
        /// </summary>
        internal ContainerScheme(
            ICollection<DrawingView> drawingViews, IFormView mainForm,
            DebuggingSettingsViewModel simulatorSettings, 
            VariablesWatchViewModel variablesWatchViewModel
            ) : this()
        {
            if(simulatorSettings == null)
                throw new ArgumentNullException("simulatorSettings");
            _baseView = drawingViews.ElementAtOrDefault(0) ?? throw new ArgumentOutOfRangeException("drawingViews");
            DrawingView duplicateView = drawingViews.ElementAtOrDefault(1) ?? throw new ArgumentOutOfRangeException("drawingViews");
            // The control is bound to the base view's document; both views end up editing this one
            // document.
            _document = (DrawingDocument)_baseView.Document;
            _mainForm = mainForm ?? throw new ArgumentNullException("mainForm");

            _simulatorService = (DrawingSimulationService) _baseView.GetServiceOfType(typeof(DrawingSimulationService));

            var modifiedService = _document.GetServiceOfType(typeof (ModifiedService));
            var history = _document.GetServiceOfType(typeof (HistoryManager));

            var connectorService = new ConnectorPointsService(
                _document, new INService[] {modifiedService, history, _document.EventSinkService},
                new LineRule(new Behaviors.PointsRules.NormalRule(null)), true
                );
            var flashConnectorService = new WarningElementService(_document);
            var orderService = new OrderLayerService(_document);

            // Throws if the document already holds a service of any of these types, so a second
            // ContainerScheme built on the same document fails here.
            RegisterDocumentServices(new INService[] { connectorService, flashConnectorService, orderService });

            // Each command is grouped with the other, and SetChecked resets the group before
            // checking one, so split and union act as a two-state choice.
            MenuGroup.Create(commandUnion, new NCommand[] { commandSplit });
            MenuGroup.Create(commandSplit, new NCommand[] { commandUnion });

            Dock = DockStyle.Fill;
            panelDuplicate.Width = 0; // Кол-во колонок = 1, пока окно разделения не будет вызвано
            panelBase.Content = _baseView;
            panelDuplicate.Content = duplicateView;

            //Заполняем компоненты управления масштабом палитры элементов
            for (int i = 20; i <= 400; i += i < 200 ? 20 : 50)
            {
                // The step is 20 below 200 and 50 from there, giving 20, 40 … 200, then 250, 300,
                // 350, 400: 14 entries per combo.
                comboScaleBase.Items.Add(i + "%");
                comboScaleDuplicate.Items.Add(i + "%");
            }

            // It is not registered here, but the Disposed handler below removes and disposes it
            // together with the three services added above.
            modifiedService.Start();

            // The callback undoes what OnLoad sets up: the refresh callbacks registered with
            // Program.CommandsManager and the Leave, Click and SizeChanged handlers.
            DisposedComponent.Register(this, () =>
            {
                Program.CommandsManager.DeregisterCommands(new[] { comboScaleBase, comboScaleDuplicate, commandGridBase, commandGridDuplicate });
                comboScaleBase.HostedControl.Leave -= comboScaleBase_Leave;
                comboScaleBase.Click -= comboScale_Click;
                comboScaleDuplicate.HostedControl.Leave -= comboScaleDuplicate_Leave;
                comboScaleDuplicate.Click -= comboScale_Click;
                panelDuplicate.SizeChanged -= OnDuplicateSizeChanged;
            });
            simulatorSettings.BackgroundValueChanged += OnSimulatorBackgroundValueChanged; 
            simulatorSettings.FormatValueChanged += OnSimulatorFormatValueChanged; 
            variablesWatchViewModel.VariableViewModelValueChanged += OnVariableViewModelValueChanged;
            _baseView.TransformationsChanged += OnMainViewTransformationsChanged;
            duplicateView.TransformationsChanged += OnDuplicateViewTransformationsChanged;
            // Mirrors every subscription made above and disposes the simulator service. It removes
            // the document services, disposing any that are IDisposable.
            Disposed += (a, b) =>
            {
                _simulatorService.Dispose();
                simulatorSettings.BackgroundValueChanged -= OnSimulatorBackgroundValueChanged; 
                simulatorSettings.FormatValueChanged -= OnSimulatorFormatValueChanged; 
                variablesWatchViewModel.VariableViewModelValueChanged -= OnVariableViewModelValueChanged;
                _baseView.TransformationsChanged -= OnMainViewTransformationsChanged;
                duplicateView.TransformationsChanged -= OnDuplicateViewTransformationsChanged;
                DeregisterDocumentServices(new INService[] { flashConnectorService, connectorService, modifiedService, orderService });
            };
        }

        /// <summary>
        /// Keeps the duplicate scale combo in step with its view: a ScaleX of 1.25 yields "125%".
        /// The ordinal comparison skips the assignment when the text already matches.
        /// </summary>
        private void OnDuplicateViewTransformationsChanged(object sender, EventArgs args)
        {
            NDrawingView sourceView = (NDrawingView)sender;
            string value = string.Format("{0:F0}%", sourceView.ScaleX * 100f);
            if(!string.Equals(value, comboScaleDuplicate.ControlText, StringComparison.Ordinal))
                comboScaleDuplicate.ControlText = value;
        }

        private void OnMainViewTransformationsChanged(object sender, EventArgs args)
        {
            NDrawingView sourceView = (NDrawingView)sender;
            string value = string.Format("{0:F0}%", sourceView.ScaleX*100f);
            if(!string.Equals(value, comboScaleBase.ControlText, StringComparison.Ordinal))
                comboScaleBase.ControlText = value;
        }

        /// <summary>
        /// The edited watch-list value is not applied here; it is queued on the simulation service
        /// to run before the next compile.
        /// </summary>
        private void OnVariableViewModelValueChanged(object a, VariableViewModel variableViewModel)
        {
            _simulatorService.AddBeforeCompileCommand(new WatchListVariableValueCommitCommand(variableViewModel));
        }

        /// <summary>
        /// On a duplicate type the loop throws partway, leaving the services processed before it
        /// registered.
        /// </summary>
        private void RegisterDocumentServices(IEnumerable<INService> services)
        {
            NServiceManager manager = _document.ServiceManager;
            foreach(INService inService in services)
            {
                if(manager.ContainsServiceOfType(inService.GetType()))
                    throw new InvalidOperationException();
                manager.AddService(inService);
            }
        }

        /// <summary>
        /// Each service is removed before it is disposed, so the manager never holds a disposed
        /// service.
        /// </summary>
        private void DeregisterDocumentServices(IEnumerable<INService> services)
        {
            NServiceManager manager = _document.ServiceManager;
            foreach(INService service in services)
            {
                manager.RemoveService(service);
                IDisposable disposableService = service as IDisposable;
                if (disposableService != null) disposableService.Dispose();
            }
        }

        /// <summary>
        /// The background handler is detached and IsChangeBackgroundValue forced to false while
        /// values are reformatted. Any BackgroundValueChanged raised by that toggle therefore
        /// cannot trigger ResetBackground. Both are restored afterwards.
        /// </summary>
        private void OnSimulatorFormatValueChanged(object sender, EventArgs eventArgs)
        {
            DebuggingSettingsViewModel settingsViewModel = (DebuggingSettingsViewModel) sender;
            NNodeList nodeList = _document.ActiveLayer.Children(new NExactTypeMatchFilter(typeof(ShapeValue)));
            settingsViewModel.BackgroundValueChanged -= OnSimulatorBackgroundValueChanged;
            var backup = settingsViewModel.IsChangeBackgroundValue;
            settingsViewModel.IsChangeBackgroundValue = false;
            // Re-read from the base view rather than the cached field; a missing service throws
            // InvalidOperationException.
            var service = (DrawingSimulationService)_baseView.GetServiceOfType(typeof (DrawingSimulationService))
                          ?? throw new InvalidOperationException();
            FormatValue formatValue = service.FormatIntegerValue;
            foreach (ShapeValue node in nodeList)
            {
                // Hidden value shapes keep their old format until a later format change reaches
                // them while visible.
                if(!node.Visible)
                    continue;
                node.UpdateFormatValue(formatValue);
                node.UpdateValue();
            }
            settingsViewModel.IsChangeBackgroundValue = backup;
            settingsViewModel.BackgroundValueChanged += OnSimulatorBackgroundValueChanged; 
            _document.SmartRefreshAllViews();
        }

        /// <summary>
        /// Backgrounds are reset only when IsChangeBackgroundValue is false; when it is true,
        /// shapes keep their current backgrounds.
        /// </summary>
        private void OnSimulatorBackgroundValueChanged(object sender, EventArgs eventArgs)
        {
            if (((DebuggingSettingsViewModel) sender).IsChangeBackgroundValue)
                return;
            ResetBackground(_document);
            _document.SmartRefreshAllViews();
        }

        /// <summary>
        /// Only nodes whose type is exactly ShapeValue on the active layer are reset; subclasses
        /// and other layers are untouched.
        /// </summary>
        private void ResetBackground(NDrawingDocument drawing)
        {
            foreach (ShapeValue shape in drawing.ActiveLayer.Children(new NExactTypeMatchFilter(typeof (ShapeValue))).Cast<ShapeValue>())
            {
                _simulatorService.SetShapeBackgroundAsUnmodified(shape);
            }
        }

        /// <summary>
        /// Runs on the Load event wired in InitializeComponent. The two callbacks given to
        /// Program.CommandsManager refresh toolbar state. A scale combo is skipped while focused so
        /// typed text is not overwritten. Grid commands are disabled while the base view's
        /// simulator is enabled, and their checked state follows each view's grid.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            DrawingView viewBase = panelBase.Content as DrawingView;
            Program.CommandsManager.RegisterCommands(new[] { comboScaleBase, comboScaleDuplicate },
                item =>
                {
                    foreach (NComboBoxCommand cmd in item)
                    {
                        if (cmd.Focused)
                            continue;
                        // PanelCommands.GetPanelCommands maps a command to the panel hosting its
                        // toolbar, so one callback serves both panels.
                        DrawingView view = (PanelCommands.GetPanelCommands(cmd).Content) as DrawingView;
                        if(view == null)
                            continue;
                        string str = string.Format("{0:F0}%", view.ScaleX * 100f);
                        if(!string.Equals(str, cmd.ControlText, StringComparison.Ordinal))
                            cmd.ControlText = str;
                    }
                });
            Program.CommandsManager.RegisterCommands(new[] { commandGridBase, commandGridDuplicate }, 
                collection =>
                {
                    var enabled = !viewBase.IsEnabledSimulator;
                    foreach(NCommand cmd in collection)
                    {
                        DrawingView view = PanelCommands.GetPanelCommands(cmd).Content as DrawingView;
                        if (view == null)
                            continue;
                        if (cmd.Enabled != enabled)
                            cmd.Enabled = enabled;
                        if(cmd.Checked != view.Grid.Visible)
                            cmd.Checked = view.Grid.Visible;
                    }
                });

            comboScaleBase.HostedControl.Leave += comboScaleBase_Leave;
            comboScaleBase.Click += comboScale_Click;
            comboScaleDuplicate.HostedControl.Leave += comboScaleDuplicate_Leave;
            comboScaleDuplicate.Click += comboScale_Click;
            panelDuplicate.SizeChanged += OnDuplicateSizeChanged;
        }

        /// <summary>
        /// Click and focus loss both apply the combo text through DrawingView.ChangeScaleValue. A
        /// value typed and then left without clicking still takes effect.
        /// </summary>
        private static void comboScale_Click(object sender, CommandEventArgs e)
        {
            DrawingView.ChangeScaleValue(e.Command as NComboBoxCommand);
        }

        private void comboScaleDuplicate_Leave(object sender, EventArgs e)
        {
            DrawingView.ChangeScaleValue(comboScaleDuplicate);
        }

        private void comboScaleBase_Leave(object sender, EventArgs e)
        {
            DrawingView.ChangeScaleValue(comboScaleBase);
        }

        /// <summary>
        /// Dock layout is suspended around the width change; a split gives the duplicate half the
        /// control width, e.g. 800 px wide gives a 400 px panel.
        /// </summary>
        private void OnSplitOrUnion(object sender, CommandEventArgs e)
        {
            _mainForm.DockManager.SuspendLayout();
            if(Equals(e.Command, commandSplit))
                ShowDuplicateView(Width/2);
            else if(Equals(e.Command, commandUnion))
                HideDuplicateView();
            _mainForm.DockManager.ResumeLayout(false);
        }

        /// <summary>
        /// Does nothing if the command is already checked; otherwise it unchecks the group through
        /// ResetCommands and then checks this command.
        /// </summary>
        private static void SetChecked(NCommand command)
        {
            if(command.Checked)
                return;
            MenuGroup group = MenuGroup.GetGroup(command);
            if(group != null)
                group.ResetCommands();
            command.Checked = true;
        }

        /// <summary>
        /// Also fires when ShowDuplicateView or HideDuplicateView change the width, and when the
        /// splitter is dragged. A width under 20 px, e.g. dragged to 15, collapses the panel to 0.
        /// While the duplicate view has no document yet, the base document is attached to it
        /// instead of re-showing. Otherwise the width is re-asserted; it is already equal, so the
        /// call only checks the split command.
        /// </summary>
        private void OnDuplicateSizeChanged(object sender, EventArgs e)
        {
            var container = (PanelCommands)sender;
            DrawingView drawingView = container.Content as DrawingView;
            if(drawingView == null)
                return;
            if(container.Width < 20)
            {
                HideDuplicateView();
                return;
            }
            // trying of view union; if actual document was null
            if(drawingView.Document == null)
            {
                CreateDuplicateView(panelBase.Content as DrawingView);
                return;
            }
            ShowDuplicateView(container.Width);
        }

        /// <summary>
        /// Width 0 is the hidden state the constructor starts in; union becomes the checked
        /// command.
        /// </summary>
        public void HideDuplicateView()
        {
            if(panelDuplicate.Width > 0)
                panelDuplicate.Width = 0;
            SetChecked(commandUnion);
        }

        /// <summary>
        /// If showing is not allowed, this falls back to hiding, so split can never stay checked
        /// while CanShowDuplicateView is false.
        /// </summary>
        public void ShowDuplicateView(int panelWidth)
        {
            if(!CanShowDuplicateView)
            {
                HideDuplicateView();
                return;
            }
            if(panelDuplicate.Width != panelWidth)
                panelDuplicate.Width = panelWidth;
            SetChecked(commandSplit);
        }

        /// <summary>
        /// Captures the duplicate panel width, which records whether and how wide the split is,
        /// plus the permission flag.
        /// </summary>
        public ContainerSchemeSnapshot CreateSnapshot()
        {
            return new ContainerSchemeSnapshot(panelDuplicate.Width, CanShowDuplicateView);
        }

        /// <summary>
        /// Gives the duplicate view the same document object as the source, so edits in either view
        /// change the one document. Canvas tools follow the source view's simulator state.
        /// </summary>
        private void CreateDuplicateView(DrawingView source)
        {
            if(source == null)
                throw new ArgumentNullException("source");
            DrawingView viewDuplicated = panelDuplicate.Content as DrawingView;
            if(viewDuplicated == null)
                throw new InvalidOperationException();
            viewDuplicated.Document = source.Document;
            if(source.IsEnabledSimulator)
                viewDuplicated.DisableCanvasTools();
            else
                viewDuplicated.EnableCanvasTools();
        }

        /// <summary>
        /// The new grid state is the inverse of the command's checked state. It is stored in the
        /// user's registry under "GridEnabled", and the checked mark is then read back from the
        /// view's actual grid visibility.
        /// </summary>
        private void OnGridEnabled(object sender, CommandEventArgs e)
        {
            bool showGrid = !e.Command.Checked;
            DrawingView view = PanelCommands.GetPanelCommands(e.Command).Content as DrawingView;
            if (view != null)
            {
                DrawingView.ChangeGridView(showGrid, view);
                Microsoft.Win32.Registry.SetValue(NativeMethods.KeyUserData, "GridEnabled", showGrid);
                e.Command.Checked = view.Grid.Visible;
            }
        }

        /// <summary>
        /// The zoom handlers find their view through the command's panel, so one handler serves
        /// both toolbars; a panel without a DrawingView is ignored.
        /// </summary>
        private void OnScaleLess(object sender, CommandEventArgs e)
        {
            DrawingView drawingView = PanelCommands.GetPanelCommands(e.Command).Content as DrawingView;
            if (drawingView != null)
                drawingView.ZoomOut();
        }

        /// <summary>
        /// Zoom(1f) is 100%, the "100%" entry in the scale combos.
        /// </summary>
        private void OnScaleNone(object sender, CommandEventArgs e)
        {
            DrawingView drawingView = PanelCommands.GetPanelCommands(e.Command).Content as DrawingView;
            if (drawingView != null)
                drawingView.Zoom(1f);
        }

        private void OnScaleMore(object sender, CommandEventArgs e)
        {
            DrawingView drawingView = PanelCommands.GetPanelCommands(e.Command).Content as DrawingView;
            if (drawingView != null)
                drawingView.ZoomIn();
        }

        public IDocumentContainer GetFocusedView()
        {
            return (IDocumentContainer)panelBase.Content;
        }

        /// <summary>
        /// Panels with null content are skipped, so this yields zero, one or two containers.
        /// </summary>
        public IEnumerable<IDocumentContainer> GetAllViews()
        {
            IDocumentContainer container = (IDocumentContainer)panelBase.Content;
            if(container != null)
                yield return container;
            container = (IDocumentContainer)panelDuplicate.Content;
            if(container != null)
                yield return container;
        }

        public IDocumentContainer GetMainView()
        {
            return GetFocusedView();
        }

        /// <summary>
        /// Closing is cancelled while the simulator is enabled on the base view and allowed
        /// otherwise.
        /// </summary>
        public void OnClosing(Nevron.UI.NCancelEventArgs args)
        {
            args.Cancel = _baseView.IsEnabledSimulator;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ContainerScheme));
            this.panel3 = new System.Windows.Forms.Panel();
            this.nToolbar2 = new Nevron.UI.WinForm.Controls.NToolbar();
            this.commandSplit = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandUnion = new Nevron.UI.WinForm.Controls.NCommand();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelBase = new Owen.ExternalInterfaces.PanelCommands();
            this.nToolbar5 = new Nevron.UI.WinForm.Controls.NToolbar();
            this.commandGridBase = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandScaleLess1 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand25 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand26 = new Nevron.UI.WinForm.Controls.NCommand();
            this.comboScaleBase = new Nevron.UI.WinForm.Controls.NComboBoxCommand();
            this.nSplitter1 = new Nevron.UI.WinForm.Controls.NSplitter();
            this.panelDuplicate = new Owen.ExternalInterfaces.PanelCommands();
            this.nToolbar4 = new Nevron.UI.WinForm.Controls.NToolbar();
            this.commandGridDuplicate = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand20 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand21 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand22 = new Nevron.UI.WinForm.Controls.NCommand();
            this.comboScaleDuplicate = new Nevron.UI.WinForm.Controls.NComboBoxCommand();
            this.nCommand15 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand16 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand17 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand18 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand1 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand2 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand3 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand4 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand5 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand6 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nToolbar1 = new Nevron.UI.WinForm.Controls.NToolbar();
            this.nCommand7 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand8 = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandGrid1 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand11 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand10 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand9 = new Nevron.UI.WinForm.Controls.NCommand();
            this.commandGrid2 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand12 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand13 = new Nevron.UI.WinForm.Controls.NCommand();
            this.nCommand14 = new Nevron.UI.WinForm.Controls.NCommand();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.nToolbar2);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // nToolbar2
            // 
            resources.ApplyResources(this.nToolbar2, "nToolbar2");
            this.nToolbar2.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.commandSplit,
            this.commandUnion});
            this.nToolbar2.HasGripper = false;
            this.nToolbar2.Name = "nToolbar2";
            // 
            // commandSplit
            // 
            this.commandSplit.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Divide_16;
            this.commandSplit.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.ImageAndText;
            this.commandSplit.Properties.Text = resources.GetString("resource.Text");
            this.commandSplit.Properties.TooltipText = resources.GetString("resource.TooltipText");
            this.commandSplit.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnSplitOrUnion);
            // 
            // commandUnion
            // 
            this.commandUnion.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Combine_16;
            this.commandUnion.Properties.Style = Nevron.UI.WinForm.Controls.CommandStyle.ImageAndText;
            this.commandUnion.Properties.Text = resources.GetString("resource.Text1");
            this.commandUnion.Properties.TooltipText = resources.GetString("resource.TooltipText1");
            this.commandUnion.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnSplitOrUnion);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.panel1);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panelBase);
            this.panel1.Controls.Add(this.nSplitter1);
            this.panel1.Controls.Add(this.panelDuplicate);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panelBase
            // 
            this.panelBase.BorderColor = System.Drawing.Color.Empty;
            this.panelBase.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelBase.Content = null;
            resources.ApplyResources(this.panelBase, "panelBase");
            this.panelBase.Name = "panelBase";
            this.panelBase.Toolbar = this.nToolbar5;
            // 
            // nToolbar5
            // 
            this.nToolbar5.BackgroundType = Nevron.UI.WinForm.Controls.BackgroundType.Solid;
            this.nToolbar5.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.commandGridBase,
            this.commandScaleLess1,
            this.nCommand25,
            this.nCommand26,
            this.comboScaleBase});
            resources.ApplyResources(this.nToolbar5, "nToolbar5");
            this.nToolbar5.HasGripper = false;
            this.nToolbar5.Name = "nToolbar5";
            this.nToolbar5.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Cool;
            this.nToolbar5.Palette.BlendStyle = Nevron.UI.BlendStyle.Horizontal;
            this.nToolbar5.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.nToolbar5.Tag = this.panelBase;
            // 
            // commandGridBase
            // 
            this.commandGridBase.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Grid_16;
            this.commandGridBase.Properties.TooltipText = resources.GetString("resource.TooltipText2");
            this.commandGridBase.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnGridEnabled);
            // 
            // commandScaleLess1
            // 
            this.commandScaleLess1.Properties.BeginGroup = true;
            this.commandScaleLess1.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomOut_16;
            this.commandScaleLess1.Properties.TooltipText = resources.GetString("resource.TooltipText3");
            this.commandScaleLess1.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleLess);
            // 
            // nCommand25
            // 
            this.nCommand25.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomReset_16;
            this.nCommand25.Properties.TooltipText = resources.GetString("resource.TooltipText4");
            this.nCommand25.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleNone);
            // 
            // nCommand26
            // 
            this.nCommand26.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomIn_16;
            this.nCommand26.Properties.TooltipText = resources.GetString("resource.TooltipText5");
            this.nCommand26.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleMore);
            // 
            // comboScaleBase
            // 
            this.comboScaleBase.ControlText = "";
            this.comboScaleBase.Editable = true;
            this.comboScaleBase.ListProperties.ColumnOnLeft = false;
            this.comboScaleBase.PrefferedWidth = 60;
            this.comboScaleBase.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Auto;
            this.comboScaleBase.Properties.TooltipText = resources.GetString("resource.TooltipText6");
            // 
            // nSplitter1
            // 
            resources.ApplyResources(this.nSplitter1, "nSplitter1");
            this.nSplitter1.Name = "nSplitter1";
            this.nSplitter1.TabStop = false;
            // 
            // panelDuplicate
            // 
            this.panelDuplicate.BorderColor = System.Drawing.Color.Empty;
            this.panelDuplicate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDuplicate.Content = null;
            resources.ApplyResources(this.panelDuplicate, "panelDuplicate");
            this.panelDuplicate.Name = "panelDuplicate";
            this.panelDuplicate.Toolbar = this.nToolbar4;
            // 
            // nToolbar4
            // 
            this.nToolbar4.BackgroundType = Nevron.UI.WinForm.Controls.BackgroundType.Solid;
            this.nToolbar4.Commands.AddRange(new Nevron.UI.WinForm.Controls.NCommand[] {
            this.commandGridDuplicate,
            this.nCommand20,
            this.nCommand21,
            this.nCommand22,
            this.comboScaleDuplicate});
            resources.ApplyResources(this.nToolbar4, "nToolbar4");
            this.nToolbar4.HasGripper = false;
            this.nToolbar4.Name = "nToolbar4";
            this.nToolbar4.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Cool;
            this.nToolbar4.Palette.BlendStyle = Nevron.UI.BlendStyle.Horizontal;
            this.nToolbar4.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.nToolbar4.Tag = this.panelDuplicate;
            // 
            // commandGridDuplicate
            // 
            this.commandGridDuplicate.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Grid_16;
            this.commandGridDuplicate.Properties.TooltipText = resources.GetString("resource.TooltipText7");
            this.commandGridDuplicate.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnGridEnabled);
            // 
            // nCommand20
            // 
            this.nCommand20.Properties.BeginGroup = true;
            this.nCommand20.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomOut_16;
            this.nCommand20.Properties.TooltipText = resources.GetString("resource.TooltipText8");
            this.nCommand20.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleLess);
            // 
            // nCommand21
            // 
            this.nCommand21.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomReset_16;
            this.nCommand21.Properties.TooltipText = resources.GetString("resource.TooltipText9");
            this.nCommand21.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleNone);
            // 
            // nCommand22
            // 
            this.nCommand22.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomIn_16;
            this.nCommand22.Properties.TooltipText = resources.GetString("resource.TooltipText10");
            this.nCommand22.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleMore);
            // 
            // comboScaleDuplicate
            // 
            this.comboScaleDuplicate.ControlText = "";
            this.comboScaleDuplicate.Editable = true;
            this.comboScaleDuplicate.ListProperties.ColumnOnLeft = false;
            this.comboScaleDuplicate.PrefferedWidth = 60;
            this.comboScaleDuplicate.Properties.ShowArrowStyle = Nevron.UI.WinForm.Controls.ShowArrowStyle.Auto;
            this.comboScaleDuplicate.Properties.TooltipText = resources.GetString("resource.TooltipText11");
            // 
            // nCommand15
            // 
            this.nCommand15.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Grid_16;
            this.nCommand15.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnGridEnabled);
            // 
            // nCommand16
            // 
            this.nCommand16.Properties.BeginGroup = true;
            this.nCommand16.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomOut_16;
            this.nCommand16.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleLess);
            // 
            // nCommand17
            // 
            this.nCommand17.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomReset_16;
            this.nCommand17.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleNone);
            // 
            // nCommand18
            // 
            this.nCommand18.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomIn_16;
            this.nCommand18.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleMore);
            // 
            // nCommand1
            // 
            this.nCommand1.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image")));
            // 
            // nCommand2
            // 
            this.nCommand2.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image1")));
            // 
            // nCommand3
            // 
            this.nCommand3.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image2")));
            // 
            // nCommand4
            // 
            this.nCommand4.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image3")));
            // 
            // nCommand5
            // 
            this.nCommand5.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image4")));
            // 
            // nCommand6
            // 
            this.nCommand6.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image5")));
            // 
            // nToolbar1
            // 
            resources.ApplyResources(this.nToolbar1, "nToolbar1");
            this.nToolbar1.Name = "nToolbar1";
            // 
            // nCommand7
            // 
            this.nCommand7.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image6")));
            // 
            // nCommand8
            // 
            this.nCommand8.Properties.ImageInfo.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image7")));
            // 
            // commandGrid1
            // 
            this.commandGrid1.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Grid_16;
            this.commandGrid1.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnGridEnabled);
            // 
            // nCommand11
            // 
            this.nCommand11.Properties.BeginGroup = true;
            this.nCommand11.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomOut_16;
            this.nCommand11.Properties.Text = resources.GetString("resource.Text2");
            this.nCommand11.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleLess);
            // 
            // nCommand10
            // 
            this.nCommand10.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomReset_16;
            this.nCommand10.Properties.Text = resources.GetString("resource.Text3");
            this.nCommand10.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleNone);
            // 
            // nCommand9
            // 
            this.nCommand9.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomIn_16;
            this.nCommand9.Properties.Text = resources.GetString("resource.Text4");
            this.nCommand9.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleMore);
            // 
            // commandGrid2
            // 
            this.commandGrid2.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.Grid_16;
            this.commandGrid2.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnGridEnabled);
            // 
            // nCommand12
            // 
            this.nCommand12.Properties.BeginGroup = true;
            this.nCommand12.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomOut_16;
            this.nCommand12.Properties.Text = resources.GetString("resource.Text5");
            this.nCommand12.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleLess);
            // 
            // nCommand13
            // 
            this.nCommand13.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomReset_16;
            this.nCommand13.Properties.Text = resources.GetString("resource.Text6");
            this.nCommand13.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleNone);
            // 
            // nCommand14
            // 
            this.nCommand14.Properties.ImageInfo.Image = global::ProgramRelayFBD.Properties.Resources.ZoomIn_16;
            this.nCommand14.Properties.Text = resources.GetString("resource.Text7");
            this.nCommand14.Click += new Nevron.UI.WinForm.Controls.CommandEventHandler(this.OnScaleMore);
            // 
            // ContainerScheme
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Name = "ContainerScheme";
            this.Load += new System.EventHandler(this.OnLoad);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel3;
        private NToolbar nToolbar2;
        private NCommand commandSplit;
        private NCommand commandUnion;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel1;
        private NCommand nCommand1;
        private NCommand nCommand2;
        private NCommand nCommand3;
        private NCommand nCommand4;
        private NCommand nCommand5;
        /// <summary>
        /// Its Enabled state is driven by CanShowDuplicateView.
        /// </summary>
        private NSplitter nSplitter1;
        /// <summary>
        /// Its Width doubles as the split state: 0 hidden, positive shown.
        /// </summary>
        private PanelCommands panelDuplicate;
        private NCommand nCommand6;
        private NToolbar nToolbar1;
        private NCommand nCommand7;
        private NCommand nCommand8;
        private NCommand commandGrid2;
        private PanelCommands panelBase;
        private NCommand commandGrid1;
        private NCommand nCommand9;
        private NCommand nCommand10;
        private NCommand nCommand11;
        private NCommand nCommand12;
        private NCommand nCommand13;
        private NCommand nCommand14;
        private NCommand nCommand15;
        private NCommand nCommand16;
        private NCommand nCommand17;
        private NCommand nCommand18;
        private NToolbar nToolbar4;
        private NCommand commandGridDuplicate;
        private NToolbar nToolbar5;
        private NCommand commandGridBase;
        private NCommand commandScaleLess1;
        private NCommand nCommand25;
        private NCommand nCommand26;
        private NCommand nCommand20;
        private NCommand nCommand21;
        private NCommand nCommand22;
        /// <summary>
        /// Editable, so the user may type a value not in the list; ChangeScaleValue reads the text
        /// on click or focus loss.
        /// </summary>
        private NComboBoxCommand comboScaleBase;
        private NComboBoxCommand comboScaleDuplicate;
    }
}
