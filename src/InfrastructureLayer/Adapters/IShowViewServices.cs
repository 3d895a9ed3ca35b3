/*
 * Hands out view services: the variables manager display service, the variable reference service,
 * and a variable page factory built for a DrawingDocument and its page configurations.
 */
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IShowViewServices
    {
        IShowVariablesManager GetShowVariablesManagerService();
        IVariableReferenceService GetVariableReferenceService();
        IVariablePageFactory GetVariablePageFactory(DrawingDocument drawingDocument, System.Collections.Generic.IEnumerable<VariablesPageConfig> pageConfigs);
    }
}
