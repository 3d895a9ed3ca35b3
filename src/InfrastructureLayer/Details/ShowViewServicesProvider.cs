/*
 * Hands out the services the variable views use. Each call returns a new ShowVariablesManager. The
 * variable reference service is the static ShowVariableReferencesService.Instance. Page factories
 * are built for a given drawing document and its saved page configurations. Both repositories are
 * required at construction and passed into every page factory.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class ShowViewServicesProvider : IShowViewServices
{
    #region Data.

    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    #endregion

    #region C-tor.

    public ShowViewServicesProvider(IMappingParameterRepository mappingParameterRepository, IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        // Null repositories are rejected here, so the factories built later never receive null
        // from this provider.
        _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
        _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
    }

    #endregion

    #region IShowViewServices Members

    public IShowVariablesManager GetShowVariablesManagerService()
    {
        return new ShowVariablesManager();
    }

    public IVariableReferenceService GetVariableReferenceService()
    {
        // Returns the static instance, so all callers and factories get the same reference service
        // object.
        return ShowVariableReferencesService.Instance;
    }

    public IVariablePageFactory GetVariablePageFactory(ProgramRelayFBD.DrawingDocument drawingDocument, IEnumerable<VariablesPageConfig> pageConfigs)
    {
        // The factory gets the same reference service returned above. It copies the page
        // configurations into a list when it is built, so later changes to the passed sequence do
        // not reach it.
        return new VariablesPageFactory(drawingDocument,
            GetVariableReferenceService(),
            pageConfigs,
            _mappingParameterRepository,
            _projectSettingsModelRepo);
    }

    #endregion
}
