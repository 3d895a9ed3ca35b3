/*
 * Lets the user pick a variable from the first scheme document through the host's variable table
 * dialog. The caller passes the allowed variable types. The public SelectVariableDescriptor turns
 * them into a page behavior factory, and the private overload builds the pages, shows the dialog
 * and disposes the pages afterwards. The page list is built by two lazy iterators. The RAM page
 * always comes first. After it come network pages, one per device slot, with the device mode in
 * each slot deciding the page kind. The other public members pass straight through to the
 * presenter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AQteck.MessageBox;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal abstract class BaseHostAdapter : ISelectVariableDescriptor
{
    protected readonly FormPresenter _host;
    protected readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    protected BaseHostAdapter(FormPresenter host, 
      IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _host = host;
        _projectSettingsModelRepo = projectSettingsModelRepo;
    }

    public DeviceDescription GetDeviceDescription() => 
      _host.GetDeviceDescription();

    public DialogResult ShowMessage(string text, MessageBoxButtons buttons, 
      Image image, IWin32Window owner = null, 
      IHyperLinkProcessor hyperLinkProcessor = null) => 
      _host.ShowMessage(text, buttons, image, owner, hyperLinkProcessor);

    public void ShowNotification(string title, string message, Image image) => 
      _host.ShowNotification(title, message, image);

    public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner) => 
      _host.ShowErrorMessageWithDetails(exception, owner);

    public IDisposable CreateWaitCursor() => 
      _host.CreateWaitCursor();

    /// <summary>
    /// Returns null if the user cancels the dialog. The type list is copied once so it can be both
    /// checked and enumerated. META_VOID anywhere in the list throws. An empty list shows every
    /// variable through the default behavior. Otherwise each type becomes a cast specification, and
    /// these are joined with AND, so a variable must be castable to every listed type. For example,
    /// with two types listed, a variable that casts to only one of them is filtered out. Only the
    /// first type goes to the filter factory as its primary type.
    /// </summary>
    public IVariableDescriptor SelectVariableDescriptor(
        IEnumerable<VariableType> variableTypes, 
        IVariableDescriptor current)
    {
        List<VariableType> variableTypesList = variableTypes.ToList();
        if (variableTypesList.Any(item=>item == VariableType.META_VOID))
            throw new InvalidOperationException();

        if (variableTypesList.Count == 0)
            return SelectVariableDescriptor(DefaultDataGridBehaviorFactory.Instance, current);

        var spec = new Owen.General.AndSpecification<BaseVariableInfo>(
          variableTypesList
            .Select(item => new DomainLayer.VariableDescriptors.Specifications.
              FromVariableTypeCastSpecification(item))
            .ToArray<Owen.General.ISpecification<BaseVariableInfo>>());

        return SelectVariableDescriptor(new FilterDataGridBehaviorFactory(
            variableTypesList.ElementAtOrDefault(0), spec), current);
    }

    private IVariableDescriptor SelectVariableDescriptor(
        IDataGridBehaviorProvider behaviorFactory, IVariableDescriptor current)
    {
        // First() throws if the host has no scheme document, so at least one must be open.
        DrawingDocument drawingDocument = 
          _host.GetSchemeDocuments().First();

        ApplicationLayer.VariablesTable.
          DocumentVariablesController variablesController = 
            new(drawingDocument.ManagerInfoVariables, 
            _projectSettingsModelRepo);

        // ToList creates every page before the dialog opens, and the finally block disposes that
        // same set of pages. Enumerating the lazy iterator a second time would build new pages
        // instead.
        var tablePages = CreateVariablePages(drawingDocument, 
          variablesController, behaviorFactory).ToList();

        // The pages are disposed whether the selection succeeds, is cancelled or throws. Only
        // OperationCanceledException is turned into a null result; any other exception reaches the
        // caller.
        try
        {
            return _host.SelectVariableFromTable(tablePages, 
              (BaseVariableInfo)current, drawingDocument, 
              Properties.Resources.String419, null).InfoVariable;
        }
        catch (OperationCanceledException)
        {
            return null;
        }
        finally
        {
            foreach (IVariablesTablePage page in tablePages)
                page.Dispose();
        }
    }

    private IEnumerable<IVariablesTablePage> CreateVariablePages(
        DrawingDocument drawingDocument, 
        ApplicationLayer.VariablesTable.DocumentVariablesController variablesController, 
        IDataGridBehaviorProvider behaviorFactory)
    {
        // Because this is an iterator, the page factory is created only when enumeration starts,
        // not when the method is called.
        IVariablePageFactory pagesFactory = 
          _host.CreateVariablePageFactory(drawingDocument);

        yield return pagesFactory.CreateRamVariablesPage(
          behaviorFactory.GetRamVariablesPageBehavior(), VariablePageMode.Default);

        foreach (IVariablesTablePage page in GetNetworkVariablesTablePages(
          pagesFactory, behaviorFactory, variablesController))
            yield return page;
    }

    private IEnumerable<IVariablesTablePage> GetNetworkVariablesTablePages(
        IVariablePageFactory pageFactory, 
        IDataGridBehaviorProvider behaviorFactory, 
        ApplicationLayer.VariablesTable.DocumentVariablesController variablesController)
    {
        // The network behavior may come back null. In that case master-mode slots get no page,
        // while remote pages are still produced.
        DeviceDescription deviceDescription = GetDeviceDescription();
        var networkBehavior = behaviorFactory.GetNetworkVariablesPageBehavior(
          deviceDescription.Architecture.GetNetworkDescriptions());
        var remoteNetworkBehavior = behaviorFactory.GetRemoteVariablesPageBehavior();
        foreach (KeyValuePair<int, List<IRs485DeviceInfo>> kvp in 
          _host.SortToSlotNumber(_host.GetDeviceOptions<IRs485DeviceInfo>()))
        {
            // Only the first device in each slot decides the page kind, so every slot list must
            // have at least one entry. A slot not in master mode gets one remote page covering all
            // of its devices. A master slot gets a network page for its first device only.
            if (kvp.Value[0].Mode != Rs485Mode.Master)
                yield return pageFactory.CreateRemoteNetworkVaraiblesPage(
                  remoteNetworkBehavior, kvp.Key, kvp.Value, 
                  variablesController, VariablePageMode.Default);
            else if (networkBehavior != null)
                yield return pageFactory.CreateNetworkVariablesPage(
                  networkBehavior, kvp.Value[0], variablesController, 
                  VariablePageMode.Default);
        }
    }
}
