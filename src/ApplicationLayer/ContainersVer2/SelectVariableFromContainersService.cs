/*
 * Opens the variable selection dialog with a set of variable table pages and returns the chosen
 * variable. Each public method turns the preferred variable type and a filter specification into a
 * behavior provider. It builds a lazy sequence of pages from that provider and passes the
 * sequence, with the current variable, to the injected select service. The simple variant offers
 * only the RAM page, while the complex one adds a network page for each RS-485 device option. A
 * cancelled or empty selection comes back as EmptyVariableInfo.Instance, never as null.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;

// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

internal sealed class SelectVariableFromContainersService : ISelectVariableFromContainersService
{
    private readonly ISelectVariableService _selectVariableService;
    private readonly IVariablePageFactory _variablesPageFactory;
    private readonly IVariableManager _variableManager;
    private readonly INetworkDevicesInfo _networkDevices;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly DeviceDescription _deviceDescription;

    public SelectVariableFromContainersService(ISelectVariableService selectVariableService, 
        IVariablePageFactory variablesPageFactory,
        IVariableManager variableManager, 
        INetworkDevicesInfo networkDevices, 
        IProjectSettingsModelRepository projectSettingsModelRepo, 
        DeviceDescription projectDeviceDescription)
    {
        _selectVariableService = selectVariableService;
        _variablesPageFactory = variablesPageFactory;
        _variableManager = variableManager;
        _networkDevices = networkDevices;
        _projectSettingsModelRepo = projectSettingsModelRepo;
        _deviceDescription = projectDeviceDescription;
    }

    public IVariableDescriptor SelectVariableFromSimpleContainer(VariableType preferVariableType,
        IVariableDescriptor current,
        ISpecification<BaseVariableInfo> variableSpecification)
    {
        var dataGridBehaviorFactory = CreateDataGridBehaviorProvider(preferVariableType, variableSpecification);
        // The current value is passed on only if it is a BaseVariableInfo; null or any other
        // descriptor type becomes EmptyVariableInfo.Instance. The page sequence is an iterator, so
        // no page is created until the select service enumerates it.
        var result = _selectVariableService.SelectVariableFromProjectDocument(CreatePagesForSimpleContainers(dataGridBehaviorFactory), 
            current as BaseVariableInfo ?? EmptyVariableInfo.Instance, string.Empty);

        // A null result, or a result whose InfoVariable is null, maps to the empty variable.
        return result?.InfoVariable ?? EmptyVariableInfo.Instance;
    }

    public IVariableDescriptor SelectVariableFromComplexContainer(VariableType preferVariableType, 
        IVariableDescriptor current,
        ISpecification<BaseVariableInfo> variableSpecification)
    {
        var dataGridBehaviorFactory = CreateDataGridBehaviorProvider(preferVariableType, variableSpecification);
        // Same flow as the simple variant, but the page sequence also holds network variable
        // pages.
        var result = _selectVariableService.SelectVariableFromProjectDocument(CreatePages(dataGridBehaviorFactory), 
            current as BaseVariableInfo ?? EmptyVariableInfo.Instance, string.Empty);

        return result?.InfoVariable ?? EmptyVariableInfo.Instance;
    }

    private static IDataGridBehaviorProvider CreateDataGridBehaviorProvider(VariableType preferVariableType,
        ISpecification<BaseVariableInfo> variableSpecification)
    {
        // Only Discrete, UnsignedInt and Float get a filtering provider; any other type throws
        // ArgumentException before any page is built. The preferred type and the specification are
        // both handed to that provider.
        return preferVariableType switch
        {
            VariableType.Discrete 
                or VariableType.UnsignedInt 
                    or VariableType.Float => new FilterDataGridBehaviorFactory(preferVariableType,
                variableSpecification),
            _ => throw new ArgumentException(nameof(preferVariableType))
        };
    }

    /// <summary>
    /// Yields exactly one page, the RAM variables page in CreateOnly mode.
    /// </summary>
    private IEnumerable<IVariablesTablePage> CreatePagesForSimpleContainers(IDataGridBehaviorProvider dataGridBehaviorFactory)
    {
        yield return _variablesPageFactory.CreateRamVariablesPage(dataGridBehaviorFactory.GetRamVariablesPageBehavior(),
                VariablePageMode.CreateOnly);
    }
    
    /// <summary>
    /// The RAM page comes first, followed by the network pages in the order the device options are
    /// returned.
    /// </summary>
    private IEnumerable<IVariablesTablePage> CreatePages(IDataGridBehaviorProvider dataGridBehaviorFactory)
    {
        yield return _variablesPageFactory.CreateRamVariablesPage(dataGridBehaviorFactory.GetRamVariablesPageBehavior(),
            VariablePageMode.CreateOnly);

        foreach (var variablesTablePage in CreateNetworkVariablePages(dataGridBehaviorFactory))
        {
            yield return variablesTablePage;
        }
    }

    private IEnumerable<IVariablesTablePage> CreateNetworkVariablePages(IDataGridBehaviorProvider dataGridBehaviorFactory)
    {
        // The network behavior is requested once per enumeration from the network descriptions of
        // the project device's architecture. It is then shared by every network page.
        var networkBehaviour = dataGridBehaviorFactory.GetNetworkVariablesPageBehavior(_deviceDescription.Architecture.GetNetworkDescriptions());

        foreach (var networkDevice in _networkDevices.GetDeviceOptions<IRs485DeviceInfo>())
        {
            // When the provider gives no network behavior, the loop still walks the devices but
            // yields nothing, so the result holds only the RAM page.
            if (networkBehaviour != null)
            {
                // Each device page gets its own DocumentVariablesController, built over the shared
                // variable manager and project settings repository.
                yield return _variablesPageFactory.CreateNetworkVariablesPage(networkBehaviour,
                    networkDevice,
                    new DocumentVariablesController(_variableManager, _projectSettingsModelRepo),
                    VariablePageMode.CreateOnly);
            }
        }
    }
}
