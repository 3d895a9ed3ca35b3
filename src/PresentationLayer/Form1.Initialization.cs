/*
 * Builds and wires the main form's status bar, menus, library view switching and progress
 * bindings, and reacts to device and panel changes. InitializeStatusPanels creates the status
 * panels, places them in stripTableLayoutPanel, and registers the commands from
 * CreateStatusPanelCommands in _clickableStatusPanels. The mouse handlers and
 * ChangeStatusBarCursor look up that map, so a panel becomes clickable only after this
 * registration. InitializeMenuCommands fills the period combo boxes, links menu commands into
 * MenuGroup sets, and stores a LibraryViewStyle in each view command's Tag, which
 * ChangeViewLibrary later reads back. SetConnectedDescription and the SetNeedUpdateProgram
 * overloads ask for a program update after a device change or on request.
 */
using AQteck.MessageBox;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using MasterModbus.Messages;

namespace ProgramRelayFBD.PresentationLayer
{
    public partial class Form1 : NForm, ILibraryView, IFormView, IWindow, IModifiedEventHandler, IStatusBarOwner, IDockManagerContainer, IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int, object>>, IDeviceDescriptor
    {
        /// <summary>
        /// Pairs each clickable status panel with its command. This is a lazy iterator, so nothing
        /// runs until InitializeStatusPanels enumerates it. That enumeration happens once, into a
        /// dictionary, so each yielded control must be distinct or ToDictionary throws. The
        /// isPortSettingsOpened local is captured by both lambdas of the port command, so they
        /// share one flag.
        /// </summary>
        private IEnumerable<(Control, ActionCommandEx)> CreateStatusPanelCommands()
        {
            // While the port dialog is awaited, this flag makes the port command report it cannot
            // execute, which blocks a second dialog from being opened.
            var isPortSettingsOpened = false;

            yield return (statusPanelPort, new ActionCommandEx(
                async () =>
                {
                    try
                    {
                        // The flag is set before the await and cleared in finally, so a failing
                        // dialog or discovery call cannot leave the port panel disabled for good.
                        isPortSettingsOpened = true;

                        await ShowPortSettings();

                    }
                    finally
                    {
                        isPortSettingsOpened = false;
                    }
                },
                () => !isPortSettingsOpened && _presenter.MainFormState is DefaultMainFormState));

            // Clicking the device name toggles offline mode. For example, IsOfflineMode false
            // becomes true, so communication is turned off and the panel shows "OFFLINE"; the next
            // click turns communication back on.
            yield return (statusNameDevice, new ActionCommandEx(
                () =>
                {
                    var isOffLine = !_presenter.IsOfflineMode;
                    _presenter.IsOfflineMode = isOffLine;
                    if (isOffLine)
                        TurnOffCommunication("OFFLINE", Resources.TurnOnOnlineMode, Resources.StatusOFF_16);
                    else
                        TurnOnCommunication();
                },
                CanControlConnect));

            yield return (_presenter.GetUpdatesStatusPanel(_showApplicationUpdates, this), new ActionCommandEx(
                () => _showApplicationUpdates.Show(this),
                () => true));

            // This command is enabled only when the message panel's Tag is a CompilerErrorData
            // with at least one node; a null Tag or a Tag of another type counts as zero.
            yield return (statusPanelMessage, new ActionCommandEx(
                OnStatusPanelMessageCommandExecute,
                () => ((statusPanelMessage.Tag as CompilerErrorData)?.Nodes.Count ?? 0) > 0));

            // Shared guard: the device name can be toggled only while the presenter is in its
            // default main form state.
            bool CanControlConnect() => _presenter.MainFormState is DefaultMainFormState;
        }

        /// <summary>
        /// This is async void, so every failure must be caught here; it is reported in a message
        /// box rather than being lost. The handler scrolls the canvas to the first NModel among the
        /// error's nodes, and restores the cursor in finally whatever the outcome.
        /// </summary>
        private async void OnStatusPanelMessageCommandExecute()
        {
            if (!(statusPanelMessage.Tag is CompilerErrorData node))
                return;

            try
            {
                Cursor = Cursors.WaitCursor;
                await _presenter.ScrollCanvasToNode(node.Nodes.OfType<NModel>().FirstOrDefault());
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Device discovery is stopped before the modal port dialog opens and restarted after it
        /// closes. An exception from EndDiscoveringDevices is outside the try, so it reaches the
        /// calling command, where the finally still clears the open flag.
        /// </summary>
        private async Task ShowPortSettings()
        {
            await _presenter.EndDiscoveringDevices();

            try
            {
                // New settings take effect at once only after OK and only in online mode. In
                // offline mode they are kept, but communication stays off until the user toggles
                // back online.
                if (_presenter.ShowPortSettings(_device, this) == DialogResult.OK)
                {
                    if (!_presenter.IsOfflineMode)
                        TurnOnCommunication();
                }

                _presenter.BeginDiscoveringDevices(null);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
        }

        /// <summary>
        /// Column layout: the first column takes 100 percent of the spare width (the message
        /// panel), each middle column autosizes to its panel, and the last column is fixed at
        /// statusStrip's width. Styles are added in column order, so this order must match the
        /// column indexes.
        /// </summary>
        private void InitializeStatusPanels()
        {
            //настраиваем ячейки стриптеблелайаута очем перемещаем статусы
            stripTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // Middle columns run from 1 to ColumnCount - 2. With five columns, for example,
            // columns 1 to 3 get AutoSize.
            for (int i = 1; i < stripTableLayoutPanel.ColumnCount - 1; i++)
                stripTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            stripTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, statusStrip.Width)); //статусстрим с кнопками обновления и т.д.

            // The message panel does not autosize and fills its cell. Long text is clipped rather
            // than widening the first column.
            statusPanelMessage = new NRichTextLabel
            {
                AutoSize = false,
            };

            statusPanelMessage.ShadowInfo.Draw = false;
            statusPanelMessage.FillInfo.Draw = false;
            statusPanelMessage.Item.TextAlign = ContentAlignment.MiddleLeft;
            statusPanelMessage.Item.TextMargins = new NPadding() { All = 3 };
            statusPanelMessage.Item.ClipText = true;
            statusPanelMessage.Dock = DockStyle.Fill;
            statusPanelMessage.Margin = new Padding(0);

            SubscribeStatusStripControlToMouseEvents(statusPanelMessage);
            // Links inside compiler messages are handed to the CompilerErrorData currently stored
            // in the panel's Tag; with any other Tag the click does nothing.
            statusPanelMessage.Item.HyperLinkClick += (_, args) =>
            {
                if (statusPanelMessage.Tag is CompilerErrorData node)
                    node.ExecuteHyperLinkCommand(args.Url);
            };

            ShowStatusPanel(statusPanelMessage);

            // Only ROM, RAM, stack, variable and FB panels are shown here. The retain, system
            // retain, system RAM and visualization RAM panels are created but not shown.
            statusPanelROM = _presenter.CreateProgressBarColor(Resources.String8, 100, ChangeStatusBarCursor);
            ShowStatusPanel(statusPanelROM);

            statusPanelRAM = _presenter.CreateProgressBarColor(Resources.String9, 100, ChangeStatusBarCursor);
            ShowStatusPanel(statusPanelRAM);

            //статус ретаин не выводим! мы нашли на него замену
            statusPanelRetain = _presenter.CreateProgressBarColor(Resources.String292, 100, ChangeStatusBarCursor);
            statusPanelSystemRetain = _presenter.CreateProgressBarColor(Resources.SystemRetainPanelTooltip, 130, ChangeStatusBarCursor);

            statusPanelSystemRam = _presenter.CreateProgressBarColorWithoutFooter(Resources.SystemRamPanelToolTip, 120);
            statusPanelVisualizationRam = _presenter.CreateProgressBarColorWithoutFooter(Resources.VisualizationRamPanelToolTip, 160);

            statusPanelStack = _presenter.CreateProgressBarColor(Resources.String231, 100, ChangeStatusBarCursor);
            ShowStatusPanel(statusPanelStack);

            statusPanelVariable = _presenter.CreateProgressBarColor(Resources.String232, 100, ChangeStatusBarCursor);
            ShowStatusPanel(statusPanelVariable);

            statusPanelFB = _presenter.CreateProgressBarColor(Resources.String235, 100, ChangeStatusBarCursor);
            ShowStatusPanel(statusPanelFB);

            // Port and device name panels are designer controls, so they are hooked up here to get
            // hover cursors and left-click commands.
            SubscribeStatusStripControlToMouseEvents(statusPanelPort);
            SubscribeStatusStripControlToMouseEvents(statusNameDevice);

            SetStatusPanelData(statusPanelPort, _device.GetConnectionName(), Resources.ShowPortSettings, null);

            // Communication is started before the click commands are registered, so the device
            // name panel already reflects the online state when it becomes clickable.
            TurnOnCommunication();

            // ToDictionary throws if two commands share a panel. The pairs are then copied one by
            // one into the form's registry.
            foreach (var (key, value) in CreateStatusPanelCommands().ToDictionary(item => item.Item1, item => item.Item2))
            {
                _clickableStatusPanels.Add(key, value);
            }

            // The statusStrip sits over the table's right edge at its top, and anchoring to the
            // right and bottom keeps it there when the form resizes.
            statusStrip.Location = new Point(stripTableLayoutPanel.Right - statusStrip.Width, stripTableLayoutPanel.Location.Y);
            statusStrip.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
        }

        /// <summary>Подписывает панельку статусбара на событие найда панели и кликов по ней</summary>
        private void SubscribeStatusStripControlToMouseEvents(Control control)
        {
            // The cursor is re-evaluated on every mouse move, so it follows the command's
            // can-execute state as it changes.
            control.MouseMove += (_, _) => ChangeStatusBarCursor(control);
            control.MouseClick += (_, e) =>
            {
                // Only left clicks run the panel's command; other buttons are ignored.
                if (e.Button == MouseButtons.Left)
                    ExcecuteStatusBarCommand(control);
            };
        }

        /// <summary>
        /// The presenter decides whether a panel is clickable from the registry. The hand cursor is
        /// set on the whole layout panel, and only when it differs, to avoid resetting the same
        /// cursor on each move.
        /// </summary>
        private void ChangeStatusBarCursor(Control panel)
        {
            var newCursor = _presenter.IsStatusPanelClickable(panel, _clickableStatusPanels) ? Cursors.Hand : Cursors.Default;
            if (newCursor != stripTableLayoutPanel.Cursor)
                stripTableLayoutPanel.Cursor = newCursor;
        }

        /// <summary>Загружает информацию об отображении постоянно загруженных панелей</summary>
        private void LoadConfigPanels()
        {
            // The watch panel is docked at the bottom of the document host and then closed at
            // once, so it starts hidden with a bottom dock position.
            _watchPanel.PerformDock(dockManager.DocumentManager.DocumentViewHost, DockStyle.Bottom);
            _watchPanel.Close();

            ConfigPanels.OpenConfig(this);

            // загружаем видимость окна переменных
            if (ConfigApplication.Instance.VariablesPanelVisible)
                _presenter.MainFrameFacade.ShowDockPanel(_variablesPanel, _variablesPanel.Dock);
        }

        /// <summary>
        /// The poll period combo gets 12 values: the step is 50 below 200 and 100 from then on,
        /// giving 50, 100, 150, 200, 300 and so on up to 1000. Entries are written with the
        /// invariant culture, so they parse the same in every locale.
        /// </summary>
        private void InitializeMenuCommands()
        {
            // Записываем в комбобокс циклы поиска устройств, отображения значений переменных в панеле переменных и контроля наличия устройств
            // Период обновлении в мс. Это сделано единообразно для всех параметров. Задаётся цикл опроса только для одной переменной
            for (int i = 50; i <= 1000; i += i < 200 ? 50 : 100)
                comboPeriod.Items.Add(i.ToString(CultureInfo.InvariantCulture));

            comboPeriod.HostedControl.Leave += OnComboPeriod_Leave;

            //Произвольный цикл выполнения программы редактора. Задаётся в миллисекундах
            for (int i = 100; i < 1000; i += 100)
                comboCycleMs.Items.Add(i.ToString(CultureInfo.InvariantCulture));
            // The cycle combo gets 100 to 900 in steps of 100 (nine values), because the bound
            // 1000 is excluded.
            comboCycleMs.HostedControl.Leave += OnComboCycleMs_Leave;

            //Тактовый период временной станции. Задаётся в шестнадцатых долях секунды
            foreach (var fieldInfo in typeof(ScaleTimeCycle).GetFields())
            {
                // Only fields of ScaleTimeCycle that carry MyDescriptionAttribute add an entry;
                // other fields are skipped.
                var attribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(fieldInfo, typeof(MyDescriptionAttribute));
                if (attribute != null)
                    comboCycleEd.Items.Add(attribute.Description);
            }

            BuildCommandDependencies();

            // ChangeViewLibrary casts these Tags back to LibraryViewStyle, so every command in the
            // view menu needs one.
            commandDetails.Properties.Tag = LibraryViewStyle.Details;
            commandList.Properties.Tag = LibraryViewStyle.List;
            commandThumbnails.Properties.Tag = LibraryViewStyle.Thumbnails;
            commandView.Click += OnNextView;
            commandDetails.Click += OnViewLibrary;
            commandList.Click += OnViewLibrary;
            commandThumbnails.Click += OnViewLibrary;

            //Меню в главном окне
            menuProperties.Executed += OnMenuProperties;
            //Кнопка загрузка обновления для FBD
            nCommand16.Click += (a, b) => _showApplicationUpdates.Show(this);

            // The language submenu stays hidden unless the brand supplies at least one language
            // command for the current culture.
            var commands = Brand.Current.CreateLanguageCommands(_selectedCulture.Name).ToArray();
            if (commands.Length != 0)
            {
                commandLanguages.Commands.AddRange(commands);
                commandLanguages.Properties.Visible = true;
            }

            var dateTimePicker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = Resources.String204 };
            dateTimePicker.CloseUp += DateTime_CloseUp;
            // The date picker is hosted inside a toolbar command. Its close-up, focus-leave and
            // click events are each handled separately.
            _commandDateTime.SetControl(dateTimePicker);
            _commandDateTime.PrefferedWidth = 156;
            _commandDateTime.HostedControl.Leave += CommandDateTime_Leave;
            _commandDateTime.Click += commandDateTime_Click;
            // The picker goes third on the clock toolbar, or last when the toolbar holds fewer commands (only its label).
            toolbarClock.Commands.Insert(Math.Min(2, toolbarClock.Commands.Count), _commandDateTime);

            // The project properties command is placed right after the key file command in the
            // File menu.
            InsertToFileMenu(new[] { projectPropertiesContext.CreateCommand() }, nCommand1.Commands.IndexOf(createKeyFileCommand) + 1);
        }

        /// <summary>
        /// Commands are inserted in reverse at the same index, which keeps their given order. For
        /// example, [A, B] at position p inserts B and then A, giving A, B.
        /// </summary>
        internal void InsertToFileMenu(IEnumerable<NCommand> commands, int position)
        {
            foreach (var contextCommand in commands.Reverse())
                nCommand1.Commands.Insert(position, contextCommand);
        }

        /// <summary>
        /// Links menu commands through MenuGroup objects. Each command's Tag holds a group of the
        /// other commands tied to it, and MenuGroup.Create builds groups from the listed commands.
        /// </summary>
        private void BuildCommandDependencies()
        {
            MenuGroup.Create(menuOrderExecution, menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateVariableIn,
                             menuCreateWriteToFB, menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuModeSimulator, menuFeedback);

            MenuGroup.Create(menuFeedback, menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateVariableIn,
                             menuCreateWriteToFB, menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuToFloat);

            // The grid command is tied only to simulator mode.
            menuGrid.Properties.Tag = new MenuGroup(menuModeSimulator);

            menuModeSimulator.Properties.Tag =
                new MenuGroup(menuGrid, menuCreateConstant, menuCreateText, menuCreateVariableIn, menuCreateVariableOut, menuCreateWriteToFB, menuCreateNetReading,
                              menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuFeedback, menuOrderExecution);

            menuCreateVariableIn.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateWriteToFB,
                                                                menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuFeedback);

            menuCreateVariableOut.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableIn, menuCreateWriteToFB,
                                                                  menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuFeedback);

            menuCreateConstant.Properties.Tag = new MenuGroup(menuCreateVariableIn, menuCreateText, menuCreateVariableOut, menuCreateWriteToFB,
                                                               menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuFeedback);

            menuCreateText.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateVariableIn, menuCreateVariableOut, menuCreateWriteToFB,
                                                            menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuFeedback);

            menuCreateVariableOut.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableIn, menuCreateWriteToFB,
                                                                   menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuFeedback);

            menuCreateWriteToFB.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateVariableIn,
                                                                 menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuFeedback);

            menuToBit.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateWriteToFB, menuCreateVariableIn,
                                                       menuCreateNetReading, menuCreateNetWriting, menuToInt, menuToFloat, menuFeedback);
            menuToInt.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateWriteToFB, menuCreateVariableIn,
                                                       menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToFloat, menuFeedback);
            menuToFloat.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateWriteToFB, menuCreateVariableIn,
                                                         menuCreateNetReading, menuCreateNetWriting, menuToBit, menuToInt, menuFeedback);

            menuCreateNetReading.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateVariableIn, menuCreateWriteToFB,
                                                                 menuCreateNetWriting, menuToBit, menuToInt, menuToFloat, menuFeedback);
            menuCreateNetWriting.Properties.Tag = new MenuGroup(menuCreateConstant, menuCreateText, menuCreateVariableOut, menuCreateVariableIn, menuCreateWriteToFB,
                                                                  menuCreateNetReading, menuToBit, menuToInt, menuToFloat, menuFeedback);
        }

        /// <summary>
        /// The watch view is rebuilt each time the panel is shown, for whichever view is active
        /// then. A non-DrawingView active view is passed as null.
        /// </summary>
        private void OnPresenterWatchPanelVisibleChanged(object sender, EventArgs eventArgs)
        {
            if (_presenter.WatchPanelVisible)
            {
                _presenter.MainFrameFacade.SetContent(_watchPanel, _presenter.CreateVariablesWatchView(GetActiveView() as DrawingView));
                _presenter.MainFrameFacade.ShowDockPanel(_watchPanel, DockStyle.Bottom);
            }
            else _presenter.MainFrameFacade.HideDockPanel(_watchPanel);
        }


        /// <summary>
        /// The updates panel goes into the second-to-last column of row 0; the last column is
        /// reserved for statusStrip. It is added only if the layout does not already hold it.
        /// </summary>
        private void OnShowUpdatesStatusPanel()
        {
            var controls = stripTableLayoutPanel.Controls;
            var pannel = _presenter.GetUpdatesStatusPanel(_showApplicationUpdates, this);
            if (controls.Contains(pannel))
                return;
            stripTableLayoutPanel.Controls.Add(pannel, stripTableLayoutPanel.ColumnCount - 2, 0);
        }

        /// <summary>
        /// Binds three form properties to the library progress object. They update as soon as its
        /// properties change, not on validation.
        /// </summary>
        private void InitializeBindings()
        {
            var bindingSource = new BindingSource(components) { _componentsLibraryProgress };
            DataBindings.Add("ProgressLibraryVisibled", bindingSource, "Visibled", false, DataSourceUpdateMode.OnPropertyChanged);
            DataBindings.Add("ProgressLibraryValue", bindingSource, "Value", false, DataSourceUpdateMode.OnPropertyChanged);
            DataBindings.Add("ProgressLibraryMaxValue", bindingSource, "MaxValue", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// F1 opens the help home page by default. Over a drawing, the cursor's screen position
        /// becomes client, then world (by inverting scene-to-world), then device coordinates. The
        /// topmost hit Element then supplies its own help page.
        /// </summary>
        private void Form1_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            var helpPage = Brand.Current.GetHelpHomePage();
            var drawingView = GetActiveView() as NDrawingView;
            if (drawingView != null)
            {
                var worldPoint = drawingView.SceneToWorld.InvertPoint(new NPointF(drawingView.PointToClient(Cursor.Position)));
                var point = drawingView.SceneToDevice.TransformPoint(worldPoint);

                var nodes = drawingView.HitTestDocument(point, new NInstanceOfTypeFilter(typeof(Element)));
                if (nodes.Count > 0)
                    helpPage = ((Element)nodes[0]).GetUrlHelp(_presenter.GetHelpPages());
            }

            Help.ShowHelp(this, helpProvider.HelpNamespace, HelpNavigator.Topic, helpPage);
        }

        /// <summary>
        /// The same description again returns early, so the event fires and an update is scheduled
        /// only on a real change. A null description still fires and schedules, but leaves the
        /// calibration menu state as it was.
        /// </summary>
        private void SetConnectedDescription(DeviceDescription deviceDescription)
        {
            if (_connectedDescription == deviceDescription)
                return;

            _connectedDescription = deviceDescription;
            eventManager.Fire(DeviceConnectedChangedKey, this, EventArgs.Empty);
            SetNeedUpdateProgram();

            if (deviceDescription == null)
                return;

            // Calibration state is frozen as true when calibration is not factory, or when the
            // device is a Series200 controller with at least one module.
            var status = deviceDescription.TypeCalibration != TypeCalibration.Factory ||
                                 (deviceDescription.DeviceFamily is Series200System controller && controller.DeviceModules.Any());

            _updateToolbarService.FreezeCommandContextState(menuCalibration, status);
        }

        private void propertyGrid_TextChanged(object sender, EventArgs e)
        {
            panelProperty.Text = propertyGrid.Text;
        }

        /// <summary>
        /// Clicking the view button cycles Details, then Thumbnails, then List, then Details again.
        /// Any other current style does nothing.
        /// </summary>
        private void OnNextView(object sender, EventArgs e)
        {
            switch (libraryBrowser.ViewStyle)
            {
                case LibraryViewStyle.Details:
                    ChangeViewLibrary(commandThumbnails);
                    break;
                case LibraryViewStyle.Thumbnails:
                    ChangeViewLibrary(commandList);
                    break;
                case LibraryViewStyle.List:
                    ChangeViewLibrary(commandDetails);
                    break;
            }
        }

        /// <summary>
        /// The library's style is taken from the command's Tag, and the button's image is copied
        /// from that command. The command is then the only checked one.
        /// </summary>
        private void ChangeViewLibrary(NCommand command)
        {
            libraryBrowser.ViewStyle = (LibraryViewStyle)command.Properties.Tag;
            commandView.Properties.ImageIndex = command.Properties.ImageIndex;
            foreach (NCommand item in commandView.Commands)
                item.Checked = item == command;
        }

        /// <summary>
        /// Restores the saved view by command ID. If no command matches, the view stays as it is.
        /// Folder grouping is switched on when the saved setting is not the default grouping.
        /// </summary>
        internal void SetStyleViewLibrary()
        {
            var configApplication = ConfigApplication.Instance;
            foreach (NCommand command in commandView.Commands)
            {
                if (command.Properties.ID == configApplication.IdCommandViewLibrary)
                {
                    ChangeViewLibrary(command);
                    break;
                }
            }
            if (!configApplication.IsDefaultGroupingLibrary)
                SetFolderStyleLibrary();
        }

        internal void GetStyleViewLibrary()
        {
            // Saves the ID of the first checked view command. If none is checked, FirstOrDefault
            // yields the default ID.
            var id = commandView.Commands.Cast<NCommand>().Where(command => command.Checked).Select(command => command.Properties.ID).FirstOrDefault();
            var configApplication = ConfigApplication.Instance;
            configApplication.IdCommandViewLibrary = id;
            // Stored inverted: the default grouping is the state where commandGroup is unchecked.
            configApplication.IsDefaultGroupingLibrary = !commandGroup.Checked;
        }

        private void OnViewLibrary(object sender, CommandEventArgs e)
        {
            ChangeViewLibrary((NCommand)sender);
        }
        /// <summary>
        /// Requests an update with an argument of 500, while SetNeedUpdateProgramImmediately passes
        /// 0.
        /// </summary>
        public void SetNeedUpdateProgram()
        {
            SetNeedUpdateProgram(500);
        }

        /// <summary>
        /// Cancelling is left to the presenter's compilation task; the returned task lets callers
        /// await it.
        /// </summary>
        public Task CancelUpdateProgram()
        {
            return _presenter.CancelCompilationTask();
        }

        public void SetNeedUpdateProgramImmediately()
        {
            SetNeedUpdateProgram(0);
        }
    }
}
