/*
 * Builds and maintains a component library browser whose groups come from document containers,
 * with special handling for the groups named "Macroes" and "fxST". An in-memory macro instance
 * collection is the shared state: macros are added to it, and from it come macro elements,
 * macro-tab contents, unique names and usage searches. When the active drawing changes, the macro
 * and ST-function tabs are rebuilt by disposing the group's old document and creating a new one.
 * Removing a macro or ST function from a library document goes through a NodeRemoving handler,
 * which asks for confirmation or defers to a service and cancels the library's own removal. The
 * SelectedBandChanged handler is detached while bands are cleared and rebuilt, then attached
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.Annotations;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ComponentsLibrary;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.HyperLinks;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using Image = System.Drawing.Image;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
///     The presenter class of the library document.
/// </summary>
public sealed class LibraryPresenter : MVP.BasePresenter<ILibraryView>, ILibraryController, ILibraryPresenter, IDisposable
{
    /// <summary>
    /// Supplies the edit-macro, show-usages and edit-ST-function commands placed in the group
    /// context menus.
    /// </summary>
    private readonly DomainLayer.Factories.IContextMenuCommandFactory _contextMenuCommandFactory;

    /// <summary>
    /// Macros are removed from this repository by unique id, and its boolean result decides whether
    /// the project is marked as modified.
    /// </summary>
    private readonly DomainLayer.IDrawingDocumentRepository _drawingDocumentRepository;
    private readonly NLibraryBrowser _libraryBrowser;

    private readonly IFormView _mainForm;
    /// <summary>
    /// Cache of macro instances keyed by Guid, created per presenter and emptied only through
    /// ClearCache.
    /// </summary>
    private readonly MacroInstanceCollection _macroInstanceCollection;
    /// <summary>
    /// A single menu object reused across library rebuilds: its commands are disposed and replaced
    /// each time InitializeMacroContextMenu runs.
    /// </summary>
    private readonly NContextMenu _macroesContextMenu;
    /// <summary>
    /// Searches the project document and the macro cache for the documents that use a given macro.
    /// </summary>
    private readonly DocumentSearchEngine _documentSearchEngine;
    /// <summary>
    /// The progress methods write to this model; it is the only constructor argument checked for
    /// null.
    /// </summary>
    private readonly ProgressViewModel _componentsLibraryViewModel;

    private readonly CommandProcessor.ICommandProcessor _stCommandProcessor;
    private readonly DomainLayer.ST.IFunctionRepository _stFunctionRepo;
    private readonly NContextMenu _stFunctionNContextMenu;
    /// <summary>
    /// Set at the end of Dispose so that later calls return at once.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Библиотека компонентов
    /// </summary>
    public NLibraryBrowser LibraryBrowser => _libraryBrowser;

    /// <summary>
    ///     Constructor of the LibraryPresenter class
    /// </summary>
    /// <param name="view"> view </param>
    /// <param name="libraryBrowser"> library browser control </param>
    /// <param name="stFunctionRepo">Репозиторий, хранящий ST-функции</param>
    /// <param name="stCommandProcessor">Механизм выполнения команд</param>
    /// <param name="contextMenuCommandFactory">Фабрика комманд контекстного меню</param>
    /// <param name="drawingDocumentRepository"> DrawingDocument repo</param>
    /// <param name="componentsLibraryViewModel">Модель прогресса</param>
    public LibraryPresenter(ILibraryView view, IFormView mainForm,
        NLibraryBrowser libraryBrowser, DomainLayer.ST.IFunctionRepository stFunctionRepo, CommandProcessor.ICommandProcessor stCommandProcessor,
        DomainLayer.Factories.IContextMenuCommandFactory contextMenuCommandFactory, DomainLayer.IDrawingDocumentRepository drawingDocumentRepository, ProgressViewModel componentsLibraryViewModel) : base(view)
    {
        _mainForm = mainForm;
        _macroInstanceCollection = new MacroInstanceCollection();
        _libraryBrowser = libraryBrowser;
        _stFunctionRepo = stFunctionRepo;
        _macroesContextMenu = new NContextMenu();
        _stFunctionNContextMenu = new NContextMenu();
        _stCommandProcessor = stCommandProcessor;
        _contextMenuCommandFactory = contextMenuCommandFactory;
        _drawingDocumentRepository = drawingDocumentRepository;
        _documentSearchEngine = new DocumentSearchEngine();
        _componentsLibraryViewModel = componentsLibraryViewModel ?? throw new ArgumentNullException(nameof(componentsLibraryViewModel));
        // Attached here so that changing the expanded band toggles the visibility of the
        // remove-master command.
        _libraryBrowser.SelectedBandChanged += libraryBrowser_SelectedBandChanged;
        view.ClosedAllDocuments += View_ClosedAllDocuments;
    }

    private void View_ClosedAllDocuments(object sender, EventArgs e)
    {
        //Без этой подписки на событие, пользователь сможет удалить компоненты, что уберёт некоторые из типов, которые могли еще остаться в библиотеке.
        _libraryBrowser.SelectedBandChanged -= libraryBrowser_SelectedBandChanged;
        // ClearLibrary disposes each group's document and then the group, so the existing band
        // objects must not be used after this call.
        ClearLibrary(_libraryBrowser);
        // Re-attached so that band changes after the clear again update the remove command.
        _libraryBrowser.SelectedBandChanged += libraryBrowser_SelectedBandChanged;
    }

    /// <summary>
    ///     Creates an ElementMacro instance
    /// </summary>
    /// <param name="uniqueId"> unique id </param>
    /// <returns> ElementMacro </returns>
    internal ElementMacro CreateElementMacro(Guid uniqueId)
    {
        // Initialize(null) is called before the element is returned, which follows the same
        // pattern as CreateElementMacroFromTemplates.
        var element = ElementMacro.Create(_macroInstanceCollection.GetInstance(uniqueId));
        element.Initialize(null);
        return element;
    }

    /// <summary>
    ///     Removes the macro from the list
    /// </summary>
    /// <param name="guidMacro"> guid macro </param>
    /// <returns> Is removing a success </returns>
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.InstantiatedNoFixedConstructorSignature)]
    internal bool RemoveFromListMacroes(Guid guidMacro)
    {
        // The cache entry is removed whatever the repository returns; the returned flag reflects
        // only the repository removal.
        var removeResult = _drawingDocumentRepository.RemoveByUniqueId(guidMacro);
        RemoveMacroFromCache(guidMacro);
        return removeResult;
    }

    /// <summary>
    ///     Removes all macro instances
    /// </summary>
    internal void ClearMacroCollection()
    {
        ClearCache();
    }

    /// <summary>
    ///     library browser selected band changed
    /// </summary>
    private void libraryBrowser_SelectedBandChanged(object sender, EventArgs e)
    {
        // ExpandedGroup is null when no group is expanded, and then the command's visibility is
        // left as it was.
        var groupContainer = _libraryBrowser.ExpandedGroup;
        // ReSharper disable once InvertIf
        if (groupContainer is not null)
            View.CommandRemoveLibraryMaster.Properties.Visible = groupContainer.Name == "Macroes";
    }

    #region ILibraryController members

    /// <summary>
    ///     Initializes the library of the CheckBoxes or TrackBars or
    ///     TipTextBoxes or EditBoxes or other
    /// </summary>
    /// <param name="documentContainer"> Document Container </param>
    public void InitializeLibrary(IDocumentContainer documentContainer)
    {
        // Wraps the single container in a one-element sequence so that both overloads share one
        // rebuild path.
        InitializeLibrary(Enumerable.Repeat(documentContainer, 1));
    }

    /// <summary>
    ///     Initializes the library of the CheckBoxes or TrackBars or
    ///     TipTextBoxes or EditBoxes or other
    /// </summary>
    /// <param name="documentContainers"> Document Containers </param>
    public void InitializeLibrary(IEnumerable<IDocumentContainer> documentContainers)
    {
        // Detached so that selection changes raised while the bands are cleared and rebuilt do not
        // reach the visibility handler.
        _libraryBrowser.SelectedBandChanged -= libraryBrowser_SelectedBandChanged;
        // Saved before clearing so that the same band position can be selected again after the
        // rebuild.
        var selectedIndex = _libraryBrowser.SelectedIndex;
        ClearLibrary(_libraryBrowser);
        foreach (var documentContainer in documentContainers)
            documentContainer.InitializeLibrary(View.TypeLibraryDocument);
        // The menus are built after the containers run because both look up their group by name
        // among the new bands.
        InitializeMacroContextMenu();
        InitializeStFunctionContextMenu();
        _libraryBrowser.SelectedBandChanged += libraryBrowser_SelectedBandChanged;

        // With no bands there is nothing to select, so the saved index is discarded.
        if (_libraryBrowser.Bands.Length == 0)
            return;
        // Clamps the saved index. For example, -1 becomes 0, 5 with three bands becomes 0, and 2
        // with three bands stays 2.
        selectedIndex = Math.Max(selectedIndex, 0);
        if (selectedIndex >= _libraryBrowser.Bands.Length)
            selectedIndex = 0;
        // Assigned after the handler is re-attached, so a resulting SelectedBandChanged updates
        // the remove command.
        _libraryBrowser.SelectedIndex = selectedIndex;
    }

    /// <summary>
    /// Обновляет вкладку с макросами
    /// </summary>
    internal void UpdateMacrosTab()
    {
        // Uses the same group name as the other lookups, here with an explicit ordinal comparison.
        var macroesGroup = _libraryBrowser.Bands
            .OfType<NLibraryGroup>()
            .FirstOrDefault(item => string.Equals(item.Name, "Macroes", StringComparison.Ordinal));
        if (macroesGroup is null)
            return;
        // The active document is checked before the old macro document is disposed. If the check
        // throws, the group keeps its current document.
        var activeDocument = View.GetActiveDocument<DrawingDocument>();
        // Thrown without a message, so callers must make sure a DrawingDocument is active.
        if (activeDocument == null)
            throw new InvalidOperationException();
        // The old document is disposed before the new one is built; the group refers to a disposed
        // document until the assignment below.
        macroesGroup.Document.Dispose();
        var document = CreateMacroLibraryDocument(View.TypeLibraryDocument);
        // Every cached macro except the one whose id equals the active document's id becomes an
        // element in the new tab.
        foreach (Element element in CreateElementMacroFromTemplates(activeDocument))
            DrawingDocument.AddElementToLibrary(document, element, element.Title, activeDocument);
        macroesGroup.Document = document;
    }

    /// <summary>
    /// создаёт документ макросов
    /// </summary>
    /// <param name="typeLibraryDocument">Тип библиотеки макросов</param>
    internal LibraryDocumentBase CreateMacroLibraryDocument(Type typeLibraryDocument)
    {
        // The type must derive from LibraryDocumentBase and have a public parameterless
        // constructor; otherwise the cast or Activator throws.
        var libraryDocument = (LibraryDocumentBase)Activator.CreateInstance(typeLibraryDocument);
        libraryDocument.Info.Title = Resources.String4;
        // Each child removal asks RemoveMacroFromCollection, and a false result cancels the
        // removal. The child is cast to NMaster, so any other node type throws here.
        libraryDocument.EventSinkService.NodeRemoving += args =>
        {
            var master = (NMaster)args.Child;
            args.Cancel = !RemoveMacroFromCollection(master);
        };
        return libraryDocument;
    }


    /// <summary>
    /// Удаляет макрос из библиотеки
    /// </summary>
    /// <param name="master">Макрос</param>
    /// <returns>Был ли макрос удалён</returns>
    internal bool RemoveMacroFromCollection(NDiagramElementCollection master)
    {
        // Returns true to let the library remove the node and false to cancel it. For a macro it
        // always returns false, because either the macro is still in use or this method has
        // already removed the child itself.
        var mainForm = _mainForm;
        if (MessageBoxEx.Show(Resources.String162,
                Brand.Current.AppTitle,
                MessageBoxButtons.YesNo, OwenSystemImages.Information, mainForm.Window, null) != DialogResult.Yes)
        {
            // Any answer other than Yes cancels the removal before any search is made.
            return false;
        }

        // A null or empty master skips all checks and reaches the program-update flag, so the
        // removal proceeds.
        if (master is not null && master.ChildrenCount(null) > 0)
        {
            var element = master.GetChildAt(0) as Element;
            if (element is not null)
            {
                var macro = element as ElementMacro;
                if (macro is not null)
                {
                    var drawingDocument = mainForm.GetProjectDocument();
                    // Materialized once so that the count check and the message below use the same
                    // list.
                    var documentsWhenIsUsed = _documentSearchEngine.FindMacroUsages(macro.UniqueIdMacro, drawingDocument, _macroInstanceCollection).ToList();
                    if (documentsWhenIsUsed.Count == 0)
                    {
                        var libraryDocument = (NLibraryDocument)master.Document;
                        // A child that the library document refuses to remove produces a warning
                        // and a cancelled removal.
                        if (!libraryDocument.CanRemoveChild(master))
                        {
                            ShowMessageBox(Resources.String670, MessageBoxButtons.OK,
                                OwenSystemImages.Exclamation);
                            return false;
                        }

                        // Pausing the event sink keeps this RemoveChild from raising NodeRemoving
                        // again and re-entering this method.
                        libraryDocument.EventSinkService.Pause();
                        libraryDocument.RemoveChild(master);
                        libraryDocument.EventSinkService.Resume();
                        // The |= operator only ever sets IsModified to true: an unsuccessful
                        // repository removal leaves the previous flag unchanged.
                        drawingDocument.IsModified |= RemoveFromListMacroes(macro.UniqueIdMacro);
                        // Closes the editor for the removed macro, if one is open, through the
                        // main presenter.
                        _mainForm.Presenter.CloseMacroDocument(macro.UniqueIdMacro);
                        libraryDocument.UpdateAllViews();
                    }
                    else
                    {
                        // Lists each using document as a link whose href is "show document "
                        // followed by its UniqueId, separated by <br/>. ShowMessageBox passes a
                        // ShowMacroEditorProcessor with the box.
                        ShowMessageBox(string.Format(Resources.String669, "<br/>" +
                            string.Join("<br/>",
                                documentsWhenIsUsed.Select(item => $"<a href='show document {item.UniqueId}'>{item}</a>")) + "<br/><br/>"), MessageBoxButtons.OK,
                            OwenSystemImages.Information);
                    }

                    // Returns false in both the removed and the in-use case, so the library's own
                    // removal is cancelled.
                    return false;
                }

                // For a block, its type name is dropped from the identifier list of the active
                // view's drawing; a non-DrawingDocument view is skipped.
                if (element is ElementBlock)
                {
                    var drawDocument = mainForm.GetActiveView().Document as DrawingDocument;
                    drawDocument?.ListTypesWithIdentificator.Remove(((ElementBlock)element).NameType);
                }
            }
        }

        // Reached only for non-macro nodes, or when the master is null or empty, after the user
        // confirmed.
        mainForm.SetNeedUpdateProgram();

        return true;
    }


    /// <summary>
    /// Генерация шаблонных макросов
    /// </summary>
    /// <returns>Коллекция элементов макросов</returns>
    internal IEnumerable<Element> CreateElementMacroFromTemplates(NDrawingDocument exceptedDocument)
    {
        // The method is an iterator, so this check and all element creation run only when the
        // result is enumerated, and again on each enumeration.
        if (exceptedDocument is null)
        {
            yield break;
        }

        // The exclusion compares each cached macro's UniqueId with the document's UniqueId, which
        // leaves out the macro that is itself open as the document.
        foreach (var item in _macroInstanceCollection.Where(item => !Equals(item.UniqueId, exceptedDocument.UniqueId)))
        {
            var element = ElementMacro.Create(item);
            element.Initialize(null);
            yield return element;
        }
    }

    /// <summary>
    ///     Reinitializes the library of the CheckBoxes or TrackBars or
    ///     TipTextBoxes or EditBoxes or other
    /// </summary>
    /// <param name="panel"> panel to view </param>
    internal void ReinitializeLibrary(IViewPanel panel)
    {
        // Checked before the cast below, which throws InvalidCastException if the panel is not a
        // Control.
        if (panel is null)
        {
            throw new ArgumentNullException(nameof(panel));
        }

        // The wait cursor is restored when the using block ends, even if initialization throws.
        using (new WaitCursor((Control)panel))
        {
            InitializeLibrary(panel.GetMainView());
        }
    }

    /// <summary>
    ///     Removes the macro
    /// </summary>
    /// <param name="macroGroup"> Macro group </param>
    /// <param name="macroMaster"> Macro </param>
    internal void RemoveMacroFromLibrary(NLibraryGroup macroGroup, NMaster macroMaster)
    {
        // Removes the macro without confirmation or a usage search. Pausing the event sink keeps
        // the NodeRemoving handler out of the removal.
        var library = macroGroup.Document;
        library.EventSinkService.Pause();
        library.RemoveChild(macroMaster);
        library.EventSinkService.Resume();
        // Uses the master's UniqueId as the macro key and ignores the repository result.
        RemoveFromListMacroes(macroMaster.UniqueId);
        library.UpdateAllViews();
    }

    /// <summary>
    ///     Shows a message box
    /// </summary>
    /// <param name="content"> content </param>
    /// <param name="buttons"> message box buttons </param>
    /// <param name="image"> image </param>
    /// <returns> message box result </returns>
    internal DialogResult ShowMessageBox(string content, MessageBoxButtons buttons, Image image)
    {
        // The library browser owns the box, and the processor is given the main presenter and the
        // browser.
        return MessageBoxEx.Show(content, Brand.Current.AppTitle, buttons, image, _libraryBrowser, new ShowMacroEditorProcessor(_mainForm.Presenter, _libraryBrowser));
    }

    /// <summary>
    /// Инициализирует контекстное меню для макросов
    /// </summary>
    private void InitializeMacroContextMenu()
    {
        // Returns without building commands when the current bands have no "Macroes" group.
        var groupContainer = _libraryBrowser.Bands.OfType<NLibraryGroup>()
            .FirstOrDefault(item => string.Equals(item.Name, "Macroes"));
        if (groupContainer is null)
            return;
        var libraryView = groupContainer.View;
        // Iterates over a snapshot so that each old command is disposed before the collection is
        // cleared.
        foreach (var command in _macroesContextMenu.Commands.ToArray())
        {
            command.Dispose();
        }

        _macroesContextMenu.Commands.Clear();
        _macroesContextMenu.Commands.AddRange(GetMacroesContextMenuCommans(libraryView).ToArray());
        // The handler casts the sender to NLibraryView and passes the shared menu, which therefore
        // always holds the latest commands.
        libraryView.MouseUp += (sender, args) => { OnGroupViewMouseUp((NLibraryView)sender, _macroesContextMenu, args.Button); };
    }

    /// <summary>
    /// Инициализирует контекстное меню для ST-функций
    /// </summary>
    private void InitializeStFunctionContextMenu()
    {
        var groupContainer = _libraryBrowser.Bands.OfType<NLibraryGroup>()
            .FirstOrDefault(item => string.Equals(item.Name, "fxST"));
        if (groupContainer is null)
            return;
        var libraryView = groupContainer.View;

        // Same snapshot-then-dispose step as for the macro menu, applied to the ST-function menu.
        foreach (var command in _stFunctionNContextMenu.Commands.ToArray())
        {
            command.Dispose();
        }

        _stFunctionNContextMenu.Commands.Clear();
        _stFunctionNContextMenu.Commands.AddRange(GetStFunctionContextMenuCommands(libraryView).ToArray());
        // Same wiring as for macros: the shared ST menu is shown on a right-button release over
        // the fxST view.
        libraryView.MouseUp += (sender, args) => { OnGroupViewMouseUp((NLibraryView)sender, _stFunctionNContextMenu, args.Button); };
    }

    /// <summary>
    /// Обработчик события клика мышью по группе библиотеки
    /// Будет срабатывать только если кликнули по объекту предметной области
    /// </summary>
    /// <param name="view">Вид</param>
    /// <param name="groupContextMenu">Контекстное меню группы</param>
    /// <param name="button">Кнопка мыши</param>
    private void OnGroupViewMouseUp(object view, NContextMenu groupContextMenu, MouseButtons button)
    {
        // Only the right button opens the menu. Cursor.Position is in screen coordinates.
        if (button != MouseButtons.Right) return;
        groupContextMenu.Show(view, Cursor.Position);
    }

    /// <summary>
    /// Возвращает команды контекстного меню для библиотеки с макросами
    /// </summary>
    /// <param name="libraryView">Вид библиотеки</param>
    /// <returns>Команды</returns>
    private IEnumerable<NCommand> GetMacroesContextMenuCommans(NLibraryView libraryView)
    {
        // Shared by the two commands: they are enabled only while at least one node is selected in
        // this view.
        QueryCommandUIStateEventHandler handler = (_, e) => e.Command.Enabled = libraryView.Selection.Nodes.Count > 0;

        NCommand command;

        // The selector runs when the command executes and collects the ElementMacro nodes inside
        // every selected master.
        command = _contextMenuCommandFactory.CreateEditMacroCommand(() =>
            {
                return libraryView.Selection.Nodes
                    .OfType<NMaster>()
                    .SelectMany(item => item.Nodes.OfType<ElementMacro>()).ToList();
            }
        );

        command.QueryUIState += handler;
        yield return command;

        command = new NCommand(new NCommandProperties { Text = Owen.ExternalInterfaces.Properties.Resources.Remove });
        command.Properties.ImageInfo.Image = Owen.ExternalInterfaces.Properties.Resources.Delete_16;
        // Each selected node goes through RemoveChild with events active. In a document from
        // CreateMacroLibraryDocument, that means the confirmation and usage check for each one.
        command.Click += (_, _) =>
        {
            var library = libraryView.Document;
            foreach (INNode node in libraryView.Selection.Nodes) library.RemoveChild(node);
        };
        command.QueryUIState += handler;
        yield return command;
    }

    private IEnumerable<NCommand> GetStFunctionContextMenuCommands(NLibraryView libraryView)
    {
        QueryCommandUIStateEventHandler handler = (_, e) => e.Command.Enabled = libraryView.Selection.Nodes.Count > 0;

        NCommand command;

        // SingleOrDefault returns the default id when no ST function is selected and throws
        // InvalidOperationException when more than one is selected.
        command = _contextMenuCommandFactory.CreateShowStFunctionUsagesCommand(() =>
        {
            return libraryView.Selection.Nodes
                .OfType<NMaster>()
                .SelectMany(master => master.Nodes.OfType<StFunctionElement>())
                .Select(item => item.FunctionUId)
                .SingleOrDefault();
        });
        command.QueryUIState += handler;
        yield return command;
        
        // The same selection rule as the usages command applies to editing.
        command = _contextMenuCommandFactory.CreateEditStFunctionCommand(() =>
        {
            return libraryView.Selection.Nodes
                .OfType<NMaster>()
                .SelectMany(master => master.Nodes.OfType<StFunctionElement>())
                .Select(item => item.FunctionUId)
                .SingleOrDefault();
        });

        command.QueryUIState += handler;
        yield return command;

        command = new NCommand(new NCommandProperties { Text = Owen.ExternalInterfaces.Properties.Resources.Remove });
        command.Properties.ImageInfo.Image = Owen.ExternalInterfaces.Properties.Resources.Delete_16;
        // In a document from CreateStFunctionDocument, each removal reaches OnNodeRemoving, which
        // cancels it and lets the service decide.
        command.Click += (_, _) =>
        {
            var library = libraryView.Document;
            foreach (INNode node in libraryView.Selection.Nodes) library.RemoveChild(node);
        };
        command.QueryUIState += handler;
        yield return command;
    }

    /// <summary>
    ///     Clears the library
    /// </summary>
    /// <param name="libraryBrowser">Библиотека</param>
    private static void ClearLibrary(NLibraryBrowser libraryBrowser)
    {
        // Each group's document is disposed before the group, and then ClearBands empties the
        // browser.
        foreach (var item in libraryBrowser.Bands.OfType<NLibraryGroup>())
        {
            item.Document.Dispose();
            item.Dispose();
        }

        libraryBrowser.ClearBands();
    }

    #endregion
        
    /// <summary>
    ///     Добавляет макрос
    /// </summary>
    /// <param name="macro">Макрос</param>
    public void AddMacroInstance(Macro macro)
    {
        // Removing first makes a repeated add with the same id replace the cached macro.
        _macroInstanceCollection.RemoveInstance(macro.UniqueId);
        _macroInstanceCollection.AddInstance(macro.UniqueId, macro);
    }

    /// <summary>
    /// Отобразить прогресс
    /// </summary>
    public void ShowProgress(int? maxValue = null)
    {
        // The maximum changes only when a value is given; a null argument keeps the previous
        // maximum.
        _componentsLibraryViewModel.Visibled = true;
        if (maxValue.HasValue)
        {
            _componentsLibraryViewModel.MaxValue = maxValue.Value;
        }
    }

    /// <summary>
    /// Скрыть прогресс
    /// </summary>
    public void HideProgress()
    {
        _componentsLibraryViewModel.Visibled = false;
    }

    /// <summary>
    /// Обновить прогресс
    /// </summary>
    public void ReportProgress(int value)
    {
        _componentsLibraryViewModel.Report(value);
    }

    /// <summary>
    ///     Удаляет запись о макросе по его GUID
    /// </summary>
    /// <param name="key">Id макроса</param>
    private void RemoveMacroFromCache(Guid key)
    {
        // Only the cache is touched; the repository and library documents are left as they are.
        _macroInstanceCollection.RemoveInstance(key);
    }

    /// <summary>
    ///     Полностью очищает список макросов
    /// </summary>
    private void ClearCache()
    {
        _macroInstanceCollection.RemoveAllInstances();
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        // Detaches both handlers attached in the constructor, then empties the macro cache.
        _libraryBrowser.SelectedBandChanged -= libraryBrowser_SelectedBandChanged;
        View.ClosedAllDocuments -= View_ClosedAllDocuments;
        ClearCache();
        _macroesContextMenu.Dispose();
        _disposed = true;
    }

    public string GetUniqueMacroName()
    {
        // The distinct document names of all cached macros, the set that candidate names are
        // checked against.
        var existingMacroNames = _macroInstanceCollection.GetAllInstanceIds()
            .Select(item => _macroInstanceCollection.GetInstance(item).DocumentName).Distinct().ToList();
        int index = 1;
        string proposedName;
        int previousIndex;
        const int maxIndex = 9999;
        // Tries the prefix followed by 1, 2, 3 and so on, stopping at the first unused name. For
        // example, with prefix1 and prefix2 taken, the result is prefix3.
        do
        {
            proposedName = Resources.String51 + index.ToString();
            if (!existingMacroNames.Contains(proposedName)) break;
            previousIndex = index++;
        }
        while (previousIndex <= maxIndex);

        // Once the candidates pass 9999, index ends at 10000 or more, and this check throws with
        // MacroIndexOverflow formatted with 9999.
        if (index >= maxIndex)
            throw new InvalidOperationException(string.Format(Resources.MacroIndexOverflow, maxIndex));

        return proposedName;
    }


    /// <summary>
    /// Returns null when the current bands have no "Macroes" group.
    /// </summary>
    public NLibraryGroup? GetMacroGroup()
    {
        return _libraryBrowser.Bands
            .OfType<NLibraryGroup>()
            .FirstOrDefault(group => group.Name == "Macroes");
    }

    internal IEnumerable<NLibraryGroup> GetAllGroups()
    {
        // The filter is lazy, so it reflects the bands present when the caller enumerates it.
        return _libraryBrowser.Bands.OfType<NLibraryGroup>();
    }

    /// <summary>
    /// Создаёт документ для библиотеки с методами ST
    /// </summary>
    /// <param name="drawingDocument">Принимающий документ</param>
    /// <returns>Документ</returns>
    internal NLibraryDocument CreateStFunctionDocument(DrawingDocument drawingDocument)
    {
        var document = (LibraryDocumentBase)Activator.CreateInstance(View.TypeLibraryDocument);
        document.Info.Title = Resources.LibraryComponentStFunctions;
        // Every removal from this document goes through OnNodeRemoving, which always cancels it.
        document.EventSinkService.NodeRemoving += OnNodeRemoving;
        // Bulk adds are bracketed by BeginInit and EndInit, and the finally block calls EndInit
        // even if loading a function throws.
        document.BeginInit();
        try
        {
            foreach (var function in _stFunctionRepo.LoadAll())
            {
                // Each stored function becomes an element built from its name, id, a director and
                // its last modification id, and is added against the receiving drawing.
                var element = StFunctionElement.Create(function.Name, function.Id, StFunctionElementDirectorFactory.Create(function), function.LastModificationId);
                DrawingDocument.AddElementToLibrary(document, element, element.Title, drawingDocument);
            }
        }
        finally
        {
            document.EndInit();
        }

        return document;
    }

    /// <summary>
    /// Обновляет вкладку ST-функций в библиотеке
    /// </summary>
    public void UpdateStFunctionsTab()
    {
        var libraryGroup = _libraryBrowser.Bands
            .OfType<NLibraryGroup>()
            .FirstOrDefault(item => item.Name == "fxST");
        // Unlike the macro tab, a missing group or a missing active drawing returns silently here.
        if (libraryGroup is null)
            return;
        // The old document is disposed only when there is an active drawing. Otherwise the
        // group keeps its current document.
        var document = View.GetActiveDocument<DrawingDocument>();
        if (document is null)
            return;
        libraryGroup.Document.Dispose();
        libraryGroup.Document = CreateStFunctionDocument(document);
    }

    /// <summary>
    /// Покажет; что компонент используется
    /// </summary>
    public DialogResult ShowFunctionUsedDialog()
    {
        // OK and Cancel buttons, with the library browser as owner and no link processor.
        return MessageBoxEx.Show(Resources.StFunctionHasReferences, Brand.Current.AppTitle,
            MessageBoxButtons.OKCancel,
            OwenSystemImages.Information, _libraryBrowser, null);
    }

    public IEnumerable<NDrawingDocument> FindMacroUsages(Guid macroUId)
    {
        var mainDocument = _mainForm.GetProjectDocument();
        // Searches from the project document with the same engine and cache used when removing
        // macros.
        return _documentSearchEngine.FindMacroUsages(macroUId, mainDocument, _macroInstanceCollection);
    }

    private void OnNodeRemoving(NChildNodeCancelEventArgs args)
    {
        // A fresh service is created for each removal, with the command processor, the main
        // presenter and the function repository.
        var removeStFunctionService = new RemoveStFunctionService(_stCommandProcessor, _mainForm.Presenter, _stFunctionRepo);
        try
        {
            removeStFunctionService.RemoveFromLibraryByNode(args.Child as NMaster, args.Node as NLibraryDocument, _mainForm.Presenter.View.GetProjectDocument(), this, 
                new FindFunctionUsagesService(_stCommandProcessor, _mainForm.Presenter, _stFunctionRepo));
        }
        catch (InvalidOperationException exception)
        {
            // Only InvalidOperationException is shown to the user. Other exceptions propagate
            // after the finally block has set Cancel.
            _mainForm.Presenter.ShowErrorMessageWithDetails(exception);
        }
        finally
        {
            // Always cancelled, so the library never removes the node itself; any removal is left
            // to the service.
            args.Cancel = true;
        }
    }
}
