/*
 * Builds the pages shown in the variables manager for one drawing document. These are editable
 * tables for network, remote-device and RAM variables, plus lists of service, input and output
 * variables. Each table page looks up its saved layout by page name and falls back to a default
 * configuration. The table pages share the injected variable reference service. Network pages also
 * get a CSV exporter whose converter depends on the device family's container version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Views;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Annotations;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class VariablesPageFactory : IVariablePageFactory
{
    #region Data.

    private readonly DrawingDocument _document;
    private readonly IVariableReferenceService _variableReferenceService;
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    /// <summary>
    /// Saved per-page layouts, matched by PageName.
    /// </summary>
    private readonly List<VariablesPageConfig> _pagesConfig;

    #endregion Data.

    #region C-tor.

    internal VariablesPageFactory(DrawingDocument document, IVariableReferenceService variableReferenceService, IEnumerable<VariablesPageConfig> pagesConfig, IMappingParameterRepository mappingParameterRepository, IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _document = document ?? throw new ArgumentNullException(nameof(document));
        _variableReferenceService = variableReferenceService ?? throw new ArgumentNullException(nameof(variableReferenceService));
        // ToList both null-checks and copies the sequence, so it is enumerated only once.
        _pagesConfig = pagesConfig?.ToList() ?? throw new ArgumentNullException(nameof(pagesConfig));
        _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
        // Unlike the other dependencies, this repository is not null-checked and may be passed on
        // to pages as null.
        _projectSettingsModelRepo = projectSettingsModelRepo;
    }
    #endregion C-tor.

    [NotNull] 
    public IVariablesTablePage CreateNetworkVariablesPage(NetworkDataGridBaseBehavior dataGridBehavior, IRs485DeviceInfo deviceInfo, DocumentVariablesController variablesController, VariablePageMode mode = VariablePageMode.Default)
    {
        // Network pages are only built for documents whose type passes the project document
        // specification. Any other type throws.
        if (!ProjectDocumentTypeSpecification.Instance.IsSatisfied(_document.GetType()))
            throw new InvalidOperationException();

       
        // The name carries the device's slot number, so slot 3 gives "VariablesNetworkPage3" and
        // each slot keeps its own saved layout.
        var pageName = $"VariablesNetworkPage{deviceInfo.GetSlotNumber()}";

        // With no matching saved configuration, a fresh default VariablesPageConfig is used. If
        // names repeat, FirstOrDefault takes the first match.
        var pageConfig = _pagesConfig.FirstOrDefault(c => c.PageName == pageName) ?? new VariablesPageConfig();        
        // The presenter gets its own file-save service and a CSV export service built from the
        // version-dependent converter below.
        return new VariablesNetworkPage(
            new VariablesNetworkPresenter(deviceInfo, _document, variablesController, pageConfig,new SaveFileOnDiskService(), new ExportVariablesToCsvService<NetworkVariableInfo>(CreateVariableToCsvConverter()))
            {
                // Editable is false only in SelectOnly mode.
                Editable = mode != VariablePageMode.SelectOnly
            },
            dataGridBehavior,_variableReferenceService,
            _projectSettingsModelRepo,
            mode
            );
    }

    [NotNull]
    public IVariablesTablePage CreateRemoteNetworkVaraiblesPage(DataGridBaseBehavior dataGridBehavior, int slotNumber, IList<IRs485DeviceInfo> deviceInfos, DocumentVariablesController variablesController, VariablePageMode mode = VariablePageMode.Default)
    {

        // This page rejects a null grid behavior up front, which the network page does not do.
        if (dataGridBehavior == null)
            throw new ArgumentNullException(nameof(dataGridBehavior));

        if (!ProjectDocumentTypeSpecification.Instance.IsSatisfied(_document.GetType()))
            throw new InvalidOperationException();

        // The page is keyed by the given slot number, so slot 2 gives
        // "VariablesRemoteDevicePage2". No project settings repository is passed to this page.
        var pageName = $"VariablesRemoteDevicePage{slotNumber}";        
        var pageConfig = _pagesConfig.FirstOrDefault(c => c.PageName == pageName) ?? new VariablesPageConfig();        
        return new VariablesRemoteDevicePage(
            new VariablesRemoteDevicePresenter(slotNumber, deviceInfos,_document, variablesController, pageConfig ,new SaveFileOnDiskService()),
            dataGridBehavior,
            _variableReferenceService,
            mode);
    }

    [NotNull]
    public IVariablesTablePage CreateRamVariablesPage(DataGridBaseBehavior dataGridBehavior, VariablePageMode mode = VariablePageMode.Default)
    {
        if (dataGridBehavior == null)
            throw new ArgumentNullException(nameof(dataGridBehavior));

        // The RAM page uses the fixed name "VariablesPage", so it has a single saved layout.
        var pageConfig = _pagesConfig.FirstOrDefault(c => c.PageName == "VariablesPage") ?? new VariablesPageConfig();
        return new VariablesPage(
            new VariablesPresenter(_document, (VariablesPageConfig) pageConfig, new SaveFileOnDiskService()),
            dataGridBehavior,
            _variableReferenceService,
            _projectSettingsModelRepo,
            mode );
    }

    public IVariablesTablePage CreateServiceVariablesPage(bool isPageReadOnly)
    {
        // The non-short-circuit | keeps every writable service variable, and keeps read-only ones
        // only when the page is read-only. For example, with isPageReadOnly false a read-only
        // variable is dropped.
        var serviceVariables = _document.GetVariableDescriptors().OfType<ServiceVariableInfo>().Where(item => !item.VariableDescriptor.IsReadOnly | isPageReadOnly).ToList();
        // Returns null instead of an empty page when no service variable qualifies, so callers
        // must check the result.
        if (!serviceVariables.Any())
            return null;

        return new VariablesServicePage(new VariablesServicePresenter(serviceVariables))
        {
            Title = Resources.String655
        };
    }

    public IVariablesTablePage CreateInputVariablesPage()
    {   
        // Gathers the variables of every input element on the active layer, ordered by element
        // title, and wraps each in ReadOnlyVariableInfoDecorator. Cast throws if a descriptor is
        // not a BaseVariableInfo.
        return new VariablesServicePage(new VariableCollectionViewModel(_document.ActiveLayer.Nodes.OfType<BaseElementInput>().OrderBy(item => item.Title).SelectMany(item => item.GetVariableDescriptors()).Cast<BaseVariableInfo>().Select(item => new ReadOnlyVariableInfoDecorator(item)))  )
        {
            Title = Resources.Inputs
        };
    }

    public IVariablesTablePage CreateOutputVariablesPage()
    {
        // Works the same way as the input page, but for output elements.
        return new VariablesServicePage(new VariableCollectionViewModel(_document.ActiveLayer.Nodes.OfType<BaseElementOutput>().OrderBy(item => item.Title).SelectMany(item => item.GetVariableDescriptors()).Cast<BaseVariableInfo>().Select(item => new ReadOnlyVariableInfoDecorator(item))))
        {
            Title = Resources.Outputs
        };
    }

    private IVariablesToCsvConverter<NetworkVariableInfo> CreateVariableToCsvConverter()
    {
        // Version 2 containers use the converter that takes the mapping repository, and versions 1
        // and 0 use the converter without it. Any other version throws NotSupportedException with
        // the version number as its message.
        return _document.DeviceDescription.DeviceFamily.VersionContainers switch
        {
            2 => new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable.NetworkVariableToCsvConverter(_mappingParameterRepository),
            1 or 0 => new ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.NetworkVariableToCsvConverter(),
            _ => throw new NotSupportedException(_document.DeviceDescription.DeviceFamily.VersionContainers.ToString()),
        };
    }
}
