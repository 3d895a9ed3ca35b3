/*
 * Routes the main form's editing and simulation commands to the presenter, the active view or the
 * active document. Each element-creation handler builds a template element only when its command
 * is being switched on, then passes it to EnableVariableTool, which arms or disarms the variable
 * tool on the DrawingViews of the active drawing document. Every status message goes through
 * SetStatusMessage(CompilerErrorData), which keeps the last data in the status panel's Tag so
 * repeated calls change nothing. Simulation handlers read the period, cycle step and scale from
 * toolbar controls and push them into the DrawingSimulationService of the active view.
 * OnPreviewKeyDown sends F6, F7, F8 and F10 to the same handlers the menu commands use.
 */
#region

using AQteck.MessageBox;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Главная форма приложения.
    /// </summary>
    public partial class Form1: NForm, ILibraryView, IFormView, IWindow, IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner, IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow, IProgress<Tuple<int, object?>>, IDeviceDescriptor
    {
        #region Methods

        /// <summary>
        /// An unchecked command is treated as a request to turn the tool on: a new template element
        /// is created and enabled is passed as true. A checked command turns the tool off with no
        /// element.
        /// </summary>
        private void OnCreateNetWriting(object? sender, CommandEventArgs e)
        {
            // Stays null when the command is already checked, so EnableVariableTool only disables
            // the tool and never activates it.
            var element = (Element?)null;

            // Before arming the tool, the command's menu group is reset through
            // ResetCommandsWithClick, but only if the context's Tag holds a MenuGroup.
            if (!e.Command.Checked)
            {
                (e.Command.Context.Properties.Tag as MenuGroup)?.ResetCommandsWithClick();
                // The network element starts with an empty name and serves only as the template
                // handed to the variable tool.
                element = VariableElementFactory.Instance.CreateWritingNetworkElement(String.Empty);
            }

            this.EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Same pattern as OnCreateNetWriting, but the template is a reading network element.
        /// </summary>
        private void OnCreateNetReading(object? sender, CommandEventArgs e)
        {
            var element = (Element?)null;

            if (!e.Command.Checked)
            {
                (e.Command.Context.Properties.Tag as MenuGroup)?.ResetCommandsWithClick();
                // The template is created with an empty name, just like the writing element.
                element = VariableElementFactory.Instance.CreateReadingNetworkElement(String.Empty);
            }

            this.EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Same on/off pattern; the template is a store element with a literal title.
        /// </summary>
        private void OnCreateWriteToFB(object? sender, CommandEventArgs e)
        {
            var element = (Element?)null;

            if (!e.Command.Checked)
            {
                (e.Command.Context.Properties.Tag as MenuGroup)?.ResetCommandsWithClick();
                // The title string is passed as shown and is not taken from resources.
                element = ElementStoreFB.Create("Write to FB");
            }

            this.EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Same on/off pattern; the template is a load element.
        /// </summary>
        private void OnCreateReadFromFb(object? sender, CommandEventArgs e)
        {
            var element = (Element?)null;

            if (!e.Command.Checked)
            {
                (e.Command.Context.Properties.Tag as MenuGroup)?.ResetCommandsWithClick();
                // Besides the title, the load element also receives FB.Загрузить.
                element = ElementLoadFB.Create("Read from FB", FB.Загрузить);
            }

            this.EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Same on/off pattern; the template is a conversion element with the title "x→B".
        /// </summary>
        private void OnCreateToBit(object? sender, CommandEventArgs e)
        {
            var element = (Element?)null;

            if (!e.Command.Checked)
            {
                (e.Command.Context.Properties.Tag as MenuGroup)?.ResetCommandsWithClick();
                element = ElementToBit.Create("x→B");
            }

            this.EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Same on/off pattern. This template is built with a constructor rather than a static
        /// Create call.
        /// </summary>
        private void OnCreateToInt(object? sender, CommandEventArgs e)
        {
            var element = (Element?)null;

            if (!e.Command.Checked)
            {
                (e.Command.Context.Properties.Tag as MenuGroup)?.ResetCommandsWithClick();
                // Because the constructor is used, Initialize is called on the next line before
                // the element reaches the tool.
                element = new ElementToInt("x→I");
                element.Initialize();
            }

            this.EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Same as OnCreateToInt, but for the float conversion element: it is constructed, then
        /// initialized explicitly.
        /// </summary>
        private void OnCreateToFloat(object? sender, CommandEventArgs e)
        {
            var element = (Element?)null;

            if (!e.Command.Checked)
            {
                (e.Command.Context.Properties.Tag as MenuGroup)?.ResetCommandsWithClick();
                element = new ElementToFloat("x→F");
                element.Initialize();
            }

            this.EnableVariableTool(!e.Command.Checked, e.Command.Context, element);
        }

        /// <summary>
        /// Unlike the other creation handlers, this one ignores the Checked state for the tool
        /// itself. It flips the FeedbackTool on each drawing view of the active document panel.
        /// </summary>
        private void OnCreateFeedBack(object? sender, CommandEventArgs e)
        {
            if (!e.Command.Checked)
            {
                (e.Command.Context.Properties.Tag as MenuGroup)?.ResetCommandsWithClick();
            }

            // The active document's client must be an IViewPanel. Otherwise the handler throws
            // instead of returning quietly.
            if (this.dockManager.DocumentManager.ActiveDocument.Client is not IViewPanel viewPanel)
            {
                throw new InvalidOperationException();
            }

            // Each view's flag is inverted on its own. Views whose feedback states differ stay
            // different after the toggle.
            foreach (var view in viewPanel.GetAllViews().OfType<DrawingView>())
            {
                view.FeedbackTool.Enabled = (!view.FeedbackTool.Enabled);
            }
        }

        /// <summary>
        /// Установить состояние инструмента переменных.
        ///  </summary>
        /// <param name="enabled">Устанавливаемое состояние.</param>
        /// <param name="context">Контекст для передачи нажатия кнопки.</param>
        /// <param name="elementToCreate">Создаваемый элемент.</param>
        public void EnableVariableTool(bool enabled, NCommandContext context, Element elementToCreate)
        {
            // With no active drawing document the call does nothing, so a creation command pressed
            // with no open scheme has no effect on any view.
            var activeDocument = this.GetActiveDocument<DrawingDocument>();

            if (activeDocument is null)
            {
                return;
            }

            // Views that are not DrawingView are skipped. Only DrawingView exposes the
            // VariableTool.
            foreach (var view in activeDocument.Views)
            {
                if (view is not DrawingView dv)
                {
                    continue;
                }

                // The enabled flag is set on every drawing view. Activation with the template and
                // the command context happens only when enabling, so disabling never touches
                // elementToCreate.
                dv.VariableTool.Enabled = enabled;

                if (enabled)
                {
                    dv.VariableTool.Activate(context, elementToCreate);
                }
            }

        }

        /// <summary>
        /// Отмена действия.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private void OnUndo(object? sender, CommandContextEventArgs e)
        {
            // The command's enabled state is checked first, so a disabled Undo reached by a
            // shortcut or a direct call does nothing.
            if (!e.Context.GetEnabled())
            {
                return;
            }

            // Undo itself is done by the presenter on the active document; the form only picks
            // which document that is.
            this.Presenter.DoUndo(this.GetActiveDocument<IDocument>());
        }
        
        /// <summary>
        /// Повтор действия.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private void OnRedo(object? sender, CommandContextEventArgs e)
        {
            // Same guard as OnUndo: a disabled Redo command is ignored.
            if (!e.Context.GetEnabled())
            {
                return;
            }

            this.Presenter.DoRedo(this.GetActiveDocument<IDocument>());
        }
   
        /// <summary>
        /// Удаление выделенного элемента(ов).
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private void OnDeleteElement(object? sender, CommandContextEventArgs e)
        {
            // Deletion needs an active DrawingView; with any other view or none, the command does
            // nothing.
            if (this.GetActiveView() is not DrawingView dv)
            {
                return;
            }

            // Only InvalidOperationException is caught. The message of its base exception is shown
            // as a warning, and other exceptions propagate.
            try
            {
                this._presenter.RemoveSelectedElementsFromView(dv);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                MessageBoxEx.Show(invalidOperationException.GetBaseException().Message, Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Exclamation);
            }
        }

        /// <summary>
        /// Редактирование макроса, заменяющего выбранный элемент.
        /// </summary>
        /// <param name="elementMacros">Макроэлементы, макросы которых открываются для редактирования.</param>
        internal async void OnEditMacro(IEnumerable<ElementMacro> elementMacros)
        {
            // The method needs an active DrawingView and throws when there is none. Because the
            // method is async void, the exception is raised on the synchronization context, not
            // returned to the caller.
            if (this.GetActiveView() is not DrawingView)
            {
                throw new ArgumentNullException(String.Format(Resources.ObjectMustBeDerived, nameof(DrawingView)));
            }

            // Macros are opened one after another, each awaited before the next. Errors are caught
            // inside the loop, so a failure on one macro still lets the rest be opened.
            foreach (var elementMacro in elementMacros)
            {
                try
                {
                    // The presenter reports its own problems through the callback as error boxes.
                    // Failures of the returned task reach the catch clauses below.
                    await this._presenter.ShowDocumentEditor(elementMacro.UniqueIdMacro,
                                                                message => MessageBoxEx.Show(message, Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Error)).WithAggregatedExceptions();
                }
                catch (KeyNotFoundException)
                {
                    // A KeyNotFoundException is shown with a fixed pair of resource strings as
                    // text and caption.
                    MessageBoxEx.Show(Resources.String43,
                                      Resources.String44, owner: this, image: OwenSystemImages.Error);
                }
                catch (AggregateException ex)
                {
                    // Flatten merges nested aggregates, and GetBaseException then gives the
                    // innermost cause, which decides the message.
                    Exception? baseEx = ex.Flatten().GetBaseException();

                    // A missing macro template gets a message naming the element's Title. Any
                    // other cause shows its own message.
                    string messageText = baseEx is MacroNotFoundException
                                             ? String.Format(Resources.MacroTemplateNotFound, elementMacro.Title)
                                             : baseEx.Message;

                    MessageBoxEx.Show(messageText, Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Error);
                }
            }
        }

        /// <summary>
        /// Удаление группы из библиотеки пользователя.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private void OnDeleteFromLibrary(object? sender, CommandEventArgs e)
        {
            // Works on the library group that is currently expanded. Every node selected in that
            // group's view is removed from the group's document.
            var expandedGroup = this.libraryBrowser.ExpandedGroup;

            foreach (INNode node in expandedGroup.View.Selection.Nodes)
            {
                expandedGroup.Document.RemoveChild(node);
            }
        }

        /// <summary>
        ///     Копирование элементов схемы.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private void OnCopy(object? sender, CommandContextEventArgs e)
        {
            // A disabled Copy command does nothing.
            if (!e.Context.GetEnabled())
            {
                return;
            }

            // Copying is left to the active view, and only views implementing ICopyPaste support
            // it; for any other view the command does nothing.
            if (this.GetActiveView() is ICopyPaste cp)
            {
                cp.CopyFromDocument();
            }
        }

        /// <summary>
        ///     Вставка элементов схемы.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private async void OnPaste(object? sender, CommandContextEventArgs e)
        {
            // A disabled Paste command does nothing.
            if (!e.Context.GetEnabled())
            {
                return;
            }

            // Pasting, like copying, needs a view implementing ICopyPaste.
            if (this.GetActiveView() is not ICopyPaste cp)
            {
                return;
            }

            try
            {
                // The paste is awaited so that an InvalidOperationException it raises can be
                // caught and shown as a warning. This box has no owner window.
                await cp.PasteToDocument();
            }
            catch (InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, image: OwenSystemImages.Exclamation);
            }
        }

        /// <summary>
        /// Сообщение в окно со статусом.
        /// </summary>
        /// <param name="text">Сообщение.</param>
        public void SetExclamationMessage(string text)
        {
            // A warning with the attention icon. It is a shortcut for
            // SetStatusMessage(CompilerErrorData).
            this.SetStatusMessage(new CompilerErrorData(text, ProgramErrorSeverityStatus.Warning)
            {
                Image = Resources.StatusAttention_16
            });
        }

        /// <summary>
        /// Сообщение в окно со статусом.
        /// </summary>
        /// <param name="text">Сообщение.</param>
        public void SetExclamationMessage(string text, ICollection<INNode> nodes)
        {
            // The node collection is required here and a null one is rejected. The exception is
            // given the parameter's name.
            if (nodes is null)
            {
                throw new ArgumentNullException($"{nameof(nodes)}");
            }

            // Same warning as the one-argument overload, with the related diagram nodes attached
            // to the status data.
            this.SetStatusMessage(new CompilerErrorData(text, ProgramErrorSeverityStatus.Warning)
            {
                Image = Resources.StatusAttention_16,
                Nodes = nodes
            });
        }

        /// <summary>
        /// Сообщение в окно со статусом.
        /// </summary>
        /// <param name="text">Сообщение.</param>
        public void SetErrorMessage(string text)
        {
            // Error severity with the error icon.
            this.SetStatusMessage(new CompilerErrorData(text, ProgramErrorSeverityStatus.Error)
            {
                Image = Resources.Error_16
            });
        }

        /// <summary>
        /// Очистка сообщения в окне статуса.
        /// </summary>
        public void ResetStatusMessage()
        {
            // Clears by showing CompilerErrorData.Empty. A second reset in a row matches the
            // stored Tag and returns early.
            this.SetStatusMessage(CompilerErrorData.Empty);
        }

        /// <summary>
        /// Статусное сообщение окна приложения.
        /// </summary>
        /// <param name="text">Текст сообщения.</param>
        /// <param name="status">Статус сообщения.</param>
        /// <param name="image">Изображение, иллюстрирующее статус.</param>
        public void SetStatusMessage(String text, ProgramErrorSeverityStatus status, Image image)
        {
            // Builds the status data from the given text, severity and image, then hands it to the
            // main overload.
            this.SetStatusMessage(new CompilerErrorData(text, status) { Image = image });
        }

        /// <summary>
        /// Статусное сообщение окна приложения.
        /// </summary>
        /// <param name="text">Текст сообщения.</param>
        public void SetStatusMessage(String text)
        {
            // Normal severity and no image, so the panel's image is set to whatever
            // CompilerErrorData holds by default.
            this.SetStatusMessage(new CompilerErrorData(text, ProgramErrorSeverityStatus.Normal));
        }

        /// <summary>
        /// Статусное сообщение окна приложения.
        /// </summary>
        /// <param name="data">Сообщение для вывода.</param>
        public void SetStatusMessage(CompilerErrorData data)
        {
            // The data last shown is kept in the panel's Tag. object.Equals skips the update when
            // the same instance is passed again, or when an equal one is, if CompilerErrorData
            // overrides Equals.
            if (Equals(this.statusPanelMessage.Tag, data))
            {
                return;
            }

            // Stored first, so the next call can compare against it.
            this.statusPanelMessage.Tag = data;
            string text = data.Message;
            // Multi-line text is turned into HTML with ToHtml, and that result is used for both
            // the tooltip and the panel text. Single-line or null text is used unchanged.
            string tooltip = text != null && text.Contains(Environment.NewLine) ? text.ToHtml() : text;
            this.statusPanelMessage.TooltipInfo.ContentText = tooltip;
            this.statusPanelMessage.Item.Text = tooltip;
            // The colour comes from the data and is applied to the status panel, and possibly to
            // the document area below.
            Color backColor = data.BackColor;
            this.statusPanelMessage.BackColor = backColor;
            var documentManager = this.dockManager.DocumentManager;
            NDocumentView? documentView = documentManager.DocumentView;

            if (documentView is not null)
            {
                // The document view's background follows the status colour only when a document is
                // open, or when the colour is Color.Empty. For example, a warning colour with no
                // documents open leaves the empty work area as it was, while a reset to Empty
                // still clears it.
                if (documentManager.Documents.Length != 0 || Equals(backColor, Color.Empty))
                {
                    // The assignment is skipped when the colour is already the same.
                    if (!Equals(documentView.BackColor, backColor))
                    {
                        documentView.BackColor = backColor;
                    }
                }
            }

            // The image is set last, after the text and colours.
            this.statusPanelMessage.Item.Image = data.Image;
        }

        /// <summary>
        /// Пометить вкладку как заблокированную для записи.
        /// </summary>
        /// <param name="tab">Вкладка для которой необходимо отобразить значок заблокированности.</param>
        public void ShowTabAsLocked(NUIDocument tab)
        {
            // The image list is attached lazily, the first time a tab is marked.
            if (this.dockManager.ImageList is null)
            {
                this.dockManager.ImageList = this._dockManagerImageList;
            }

            // ImageIndex 0 points to the first image of _dockManagerImageList.
            tab.ImageIndex = 0;
        }

        /// <summary>
        /// Убрать у вкладок отображение заблокированности.
        /// </summary>
        public void ShowAllTabsAsUnlocked()
        {
            // Detaching the image list hides the icon on all tabs at once, without visiting each
            // tab. ShowTabAsLocked attaches the list again when it is next called.
            this.dockManager.ImageList = null;
        }

        #region Меню "Тест" / Control-panel "Test"

        /// <summary>
        /// Открыть окно печати.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private void OnPrinting(Object? sender, CommandContextEventArgs e)
        {
            // A disabled Print command does nothing.
            if (!e.Context.GetEnabled())
            {
                return;
            }

            try
            {
                // The print form is built for the active Nevron drawing document and disposed by
                // the using declaration once the modal dialog closes.
                using var form = new PrintForm(this.GetActiveDocument<NDrawingDocument>()!);
                form.ShowDialog(this);
            }
            catch (InvalidPrinterException invalidPrinterException)
            {
                // A printer problem, such as no valid printer, is shown as an error box with no
                // owner window.
                MessageBoxEx.Show(invalidPrinterException.Message, Brand.Current.AppTitle, owner: null, image: OwenSystemImages.Error);
            }
        }

        /// <summary>
        /// Показывает окно с новыми изменениями программы относительно текущей версии
        /// </summary>
        /// <param name="sender">Источник вызова</param>
        /// <param name="e">Контекст события</param>
        private void OnInfoOfNewVersion(Object? sender, CommandContextEventArgs e)
        {
            // Each caught failure only records its message here, so one message box at the end
            // covers all three exception types.
            string? strErr = null;

            try
            {
                var b = Brand.Current;
                string? extIsolationVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString();

                if (extIsolationVersion is null)
                {
                    // A missing version is raised as InvalidOperationException so it goes through
                    // the same reporting path as the other failures.
                    throw new InvalidOperationException();
                }

                // UseShellExecute set to true opens the path with its associated program through
                // the shell, instead of trying to run it as an executable.
                Process.Start(new ProcessStartInfo(b.GetVersionHistoryPath(extIsolationVersion)) { UseShellExecute = true });
            }
            catch (Win32Exception w32Err)
            {
                strErr = w32Err.Message;
            }
            catch (FileNotFoundException fnfe)
            {
                strErr = fnfe.Message;
            }
            catch (InvalidOperationException ioe)
            {
                strErr = ioe.Message;
            }

            // A message box appears only when one of the catch blocks recorded a non-empty
            // message.
            if (!String.IsNullOrEmpty(strErr))
            {
                MessageBoxEx.Show(strErr, Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Exclamation);
            }
        }

        /// <summary>
        /// Нажата кнопка в пункте меню "Сортировка"
        /// </summary>
        /// <param name="sender">источник вызова</param>
        /// <param name="e">Контекст события</param>
        private void OnSortingLibrary(object? sender, CommandEventArgs e)
        {
            // Already in sort mode: the command does nothing and the library is not rebuilt.
            if (this.typeLibraryDocument == typeof(MyLibraryDocument))
            {
                return;
            }

            // The two check marks are kept opposite. The chosen document type tells the library
            // presenter how to lay out the library.
            this.commandGroup.Checked = false;
            this.commandSort.Checked = true;
            this.typeLibraryDocument = typeof(MyLibraryDocument);

            using (new WaitCursor(this))
            {
                // The library is rebuilt for the active view under a wait cursor. The WaitCursor
                // is disposed when the block ends.
                this._presenterLibrary.InitializeLibrary(this.GetActiveView());
            }
        }

        /// <summary>
        /// Установка стиля библиотеки
        /// </summary>
        private void SetFolderStyleLibrary()
        {
            // Switches the check marks and document type to folder mode without rebuilding the
            // library. OnGroupLibrary rebuilds it afterwards.
            this.commandSort.Checked = false;
            this.commandGroup.Checked = true;
            this.typeLibraryDocument = typeof(FolderLibraryDocument);
        }

        /// <summary>
        /// Нажата кнопка в пункте меню "Папки устройств"
        /// </summary>
        /// <param name="sender">источник вызова</param>
        /// <param name="e">Контекст события</param>
        void OnGroupLibrary(object? sender, CommandEventArgs e)
        {
            // Already in folder mode: the command does nothing.
            if (this.typeLibraryDocument == typeof(FolderLibraryDocument))
            {
                return;
            }

            this.SetFolderStyleLibrary();

            using (new WaitCursor(this))
            {
                this._presenterLibrary.InitializeLibrary(this.GetActiveView());
            }
        }
        /// <summary>
        /// Прошивка в устройство
        /// </summary>
        /// <param name="sender">источник вызова</param>
        /// <param name="e">Контекст события</param>        
        private async void OnWriteFirmware(object? sender, CommandContextEventArgs e)
        {
            if (!e.Context.GetEnabled())
            {
                return;
            }

            try
            {
                // Device discovery is stopped before the firmware is written. The finally block
                // restarts it with a null argument, whether the write succeeds, fails or returns
                // false.
                await this._presenter.EndDiscoveringDevices();

                // The success box appears only when the write returns true. A false result shows
                // nothing.
                if (await this.WriteFirmwareToDevice().WithAggregatedExceptions())
                {
                    Owen.ExternalInterfaces.MessageBoxEx.Show(Resources.FirmwareUpdateWasSuccessful,
                                                             Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Information);
                }
            }
            catch (AggregateException ex)
            {
                // The innermost cause of an aggregated failure is shown as a warning. Exceptions
                // of other types are not caught here, though the finally block still runs.
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Flatten().GetBaseException().Message, Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Exclamation);
            }
            finally
            {
                this._presenter.BeginDiscoveringDevices(null);
            }
        }

        #region Кнопки панели инструментов

        /// <summary>
        /// Нажата кнопка в пункте меню "Время цикла"
        /// </summary>
        private void ChangePeriodValue()
        {
            if (this.GetActiveView() is not DrawingView dv)
            {
                return;
            }

            Exception? exc = null;
            // The simulation settings live in a DrawingSimulationService obtained from the view's
            // services by type.
            var drawingSimulationService = (DrawingSimulationService)((NView)dv).GetServiceOfType(typeof(DrawingSimulationService));

            try
            {
                // Convert.ToInt32 parses the combo text with the current culture. Non-numeric text
                // throws FormatException, text outside the int range throws OverflowException, and
                // any ArgumentException raised during the assignment is caught alongside them.
                drawingSimulationService.TimerInterval = Convert.ToInt32(this.comboPeriod.ControlText);
            }
            catch (ArgumentException ex)
            {
                exc = ex;
            }
            catch (FormatException ex)
            {
                exc = ex;
            }
            catch (OverflowException ex)
            {
                exc = ex;
            }

            // A valid value has already been stored, so nothing more is needed.
            if (exc is null)
            {
                return;
            }

            // On failure the message is shown and the combo text is restored from the service. For
            // example, typing "abc" while the interval is 100 shows the FormatException message
            // and puts "100" back.
            MessageBoxEx.Show(exc.Message, Brand.Current.AppTitle, image: OwenSystemImages.Exclamation);
            this.comboPeriod.ControlText = drawingSimulationService.TimerInterval.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Leaving the period combo applies its text, just as clicking the command does.
        /// </summary>
        private void OnComboPeriod_Leave(object? sender, EventArgs e)
        {
            this.ChangePeriodValue();
        }

        /// <summary>
        /// The click applies the same value as leaving the combo.
        /// </summary>
        private void OnClickPeriodCycle(object? sender, CommandEventArgs e)
        {
            this.ChangePeriodValue();
        }

        /// <summary>
        /// Потеря фокуса элементом ввода ComboCycleMs
        /// </summary>
        private void OnComboCycleMs_Leave(object? sender, EventArgs e)
        {
            // The cycle step only applies to an active drawing view.
            if (this.GetActiveView() is not DrawingView dv)
            {
                return;
            }

            try
            {
                // Parsing and checking the step text are left to the presenter, which reports
                // problems through the message tool as warnings. Anything it throws is shown in a
                // message box.
                _presenter.SetTimeCycle(this.comboCycleMs.ControlText,
                                        (DrawingSimulationService)dv.GetServiceOfType(typeof(DrawingSimulationService)),
                                        message => this.messageTool.ShowMessage(new MessageItem(Brand.Current.AppTitle, message), true, OwenSystemImages.Exclamation));
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Exclamation);
            }
        }

        /// <summary>
        /// Нажата кнопка в пункте меню "Шаг циклограммы (мс)"
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private void OnClickCycleMs(object? sender, CommandEventArgs e)
        {
            // Same work as OnComboCycleMs_Leave, run when the command is clicked.
            if (this.GetActiveView() is not DrawingView dv)
            {
                return;
            }

            var drawingSimulationService = (DrawingSimulationService)dv.GetServiceOfType(typeof(DrawingSimulationService));

            try
            {
                this._presenter.SetTimeCycle(this.comboCycleMs.ControlText,
                drawingSimulationService,
                message => this.messageTool.ShowMessage(new MessageItem(Brand.Current.AppTitle, message), true, OwenSystemImages.Exclamation));
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Exclamation);
            }
        }

        /// <summary>
        /// Нажата кнопка в пункте меню "Шаг циклограммы (ед.)"
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Контекст события.</param>
        private void OnClickCycleEd(object? sender, CommandEventArgs e)
        {
            // The sender is expected to be the combo command whose hosted NComboBox holds the
            // chosen unit.
            var command = sender as NComboBoxCommand;

            if (this.GetActiveView() is not DrawingView dv)
            {
                return;
            }

            // The combo's SelectedIndex is read as a position in Enum.GetValues, which lists
            // values in order of their underlying numbers. The combo items must follow that order;
            // for example, index 1 picks the second value of ScaleTimeCycle.
            var enumValues = Enum.GetValues(typeof(ScaleTimeCycle));
            var drawingSimulationService = (DrawingSimulationService)dv.GetServiceOfType(typeof(DrawingSimulationService));
            drawingSimulationService.ScaleTimeCycle = (ScaleTimeCycle)enumValues.GetValue(((NComboBox)command!.HostedControl).SelectedIndex)!;

            // The current step text is applied again so the new unit takes effect at once.
            this._presenter.SetTimeCycle(this.comboCycleMs.ControlText,
                                    drawingSimulationService,
                                    message => this.messageTool.ShowMessage(new MessageItem(Brand.Current.AppTitle, message), true, OwenSystemImages.Exclamation));
        }

        /// <summary>
        /// Пошаговый запуск симулятора
        /// </summary>
        private async void OnStepSimulator(object? sender, CommandContextEventArgs e)
        {
            if (!e.Context.GetEnabled())
            {
                return;
            }

            try
            {
                // If the active view provides no DrawingSimulationService, null is passed to the
                // presenter.
                await this._presenter.RunOneSimulationStepOnly((this.GetActiveView() as INServiceProvider)?.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService).WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                // Step errors go to the status bar as a warning, not to a message box. ToString
                // includes the exception type and stack trace.
                this.SetExclamationMessage(ex.Flatten().GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Запуск циклограммы.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Аргументы события.</param>
        private void OnStartSimulator(Object? sender, CommandContextEventArgs e)
        {
            if (!e.Context.GetEnabled())
            {
                return;
            }

            // Start runs synchronously with no error handling here; the presenter picks the
            // simulation from the active view.
            this._presenter.StartSimulation(this.GetActiveView());
        }

        /// <summary>
        /// Приостановить выполнение циклограммы.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Аргументы передаваемого события.</param>
        private void OnPauseSimulator(Object? sender, CommandContextEventArgs e)
        {
            if (!e.Context.GetEnabled())
            {
                return;
            }

            // Pause, like Start, hands the active view to the presenter with no error handling
            // here.
            this._presenter.PauseSimulation(this.GetActiveView());
        }

        /// <summary>
        /// Остановить выполнение циклограммы.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Аргументы передаваемого события.</param>
        private async void OnStopSimulator(Object? sender, CommandContextEventArgs e)
        {
            if (!e.Context.GetEnabled())
            {
                return;
            }
            try
            {
                // The handler updates the time panel only while the stop runs. Disposing the
                // registration after the await removes it, so SimulatorCurrentTimeChangedEvent
                // raised later no longer reaches this form through it.
                using (DomainEvents.RegisterHandler<SimulatorCurrentTimeChangedEvent>(ev => this.UpdatePanelTimeSimulator(ev.CurrentTime)))
                {
                    await this._presenter.StopSimulation(this.GetActiveView()).WithAggregatedExceptions();
                }
            }
            catch (AggregateException ex)
            {
                // The full text of the innermost inner exception is shown as a warning.
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Flatten().GetBaseInnerException().ToString(), Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Exclamation);
            }
        }

        /// <summary>
        /// Включить или выключить режим симуляции.
        /// </summary>
        /// <param name="sender">Источник вызова.</param>
        /// <param name="e">Аргументы передаваемого события.</param>
        private async void OnModeSimulator(Object? sender, CommandContextEventArgs e)
        {
            if (!e.Context.GetEnabled())
            {
                return;
            }
            try
            {
                // The form itself is handed to the presenter to switch simulation mode.
                await this._presenter.SwitchSimulationMode(this).WithAggregatedExceptions();
            }
            catch (AggregateException ex)
            {
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Flatten().GetBaseInnerException().ToString(), Brand.Current.AppTitle, owner: this, image: OwenSystemImages.Exclamation);
            }
        }

        #region commandDateTime

        /// <summary>
        /// Closing the date picker's drop-down applies the chosen date and time.
        /// </summary>
        private void DateTime_CloseUp(object? sender, EventArgs e)
        {
            this.ResetCurrentDateTime();
        }

        /// <summary>
        /// Установка контрола взаимодействия с временем симулятора
        /// </summary>
        private void ResetCurrentDateTime()
        {
            // The picker's Value becomes the starting point of the simulator's clock. The
            // close-up, leave and click handlers all end here.
            this._simulatorDateTimeProvider.ResetTo(((DateTimePicker)this._commandDateTime.HostedControl).Value);
        }

        /// <summary>
        /// Событие потери фокуса контролом "Дата и время этального устройства".
        /// Вызов метода сброса установленной даты и времени на значение, установленное в контроле.
        /// Может быть вызван пользователем при принудительной установке времени.
        /// </summary>
        private void CommandDateTime_Leave(Object? sender, EventArgs e)
        {
            // Leaving the control applies the value as well, so typed changes take effect without
            // opening the drop-down.
            this.ResetCurrentDateTime();
        }

        /// <summary>
        /// Clicking the command applies the value the same way.
        /// </summary>
        private void commandDateTime_Click(object? sender, CommandEventArgs e)
        {
            this.ResetCurrentDateTime();
        }

        #endregion commandDateTime

        #endregion кнопки панели инструментов

        #endregion Меню "Тест"

        /// <summary>
        /// Обработка горячих клавиш формы
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Контекст события</param>
        private void OnPreviewKeyDown(object? sender, KeyEventArgs e)
        {
            // Each function key calls the matching menu handler with arguments built from that
            // menu command. The handler's GetEnabled check then follows the menu item's state, so
            // a hotkey cannot start a simulation the menu has disabled. These keys are not marked
            // Handled.
            switch (e.KeyCode)
            {
                case Keys.F6: // Старт
                {
                    this.OnStartSimulator(this, new CommandContextEventArgs(this.menuStartSimulator));
                    break;
                }

                case Keys.F7: // Стоп
                {
                    this.OnStopSimulator(this, new CommandContextEventArgs(this.menuStopSimulator));
                    break;
                }

                case Keys.F8: // Пауза
                {
                    this.OnPauseSimulator(this, new CommandContextEventArgs(this.menuPauseSimulator));
                    break;
                }

                case Keys.F10: // Пошагово
                {
                    this.OnStepSimulator(this, new CommandContextEventArgs(this.menuStepSimulator));
                    break;
                }

                // Enter first looks for a focused command through the event manager, then among
                // the toolbar input controls.
                case Keys.Return:
                {
                    // A subscriber to FindFocusedCommandKey reports the focused command by putting
                    // it in Tag. A null Tag means none answered.
                    var commandEventArgs = new ObjectEventArgs();
                    this.eventManager.Fire(this.FindFocusedCommandKey, this, commandEventArgs);
                    NCommand? command;

                    if (commandEventArgs.Tag is not null)
                    {
                        // The key is marked handled only when a command is found.
                        e.Handled = true;
                        command = commandEventArgs.Tag as NCommand;
                        command?.PerformClick();
                    }
                    else
                    {
                        // Array.Find returns the first of the four hosted controls that has focus,
                        // or null. Enter in the period combo, for example, runs that command's
                        // click handler and so applies the typed value.
                        command = Array.Find(new NControlHostCommand[] { this.comboPeriod, this.comboCycleMs, this.comboCycleEd, this._commandDateTime },
                                                               item => item.Focused);

                        // If nothing has focus, the key is left unhandled.
                        if (command != null)
                        {
                            e.Handled = true;
                            command.PerformClick();
                        }
                    }

                    break;
                }
            }
        }

        #endregion Methods
    }
}
