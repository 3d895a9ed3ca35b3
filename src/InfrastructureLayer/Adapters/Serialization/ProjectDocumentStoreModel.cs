/*
 * Builds the stored form of a whole project document. From gathers the drawing snapshot together
 * with its elements, connectors and comment blocks into a DrawingDocumentStoreModel. It translates
 * every setting in the project settings repository and collects the external variable references,
 * so a project is saved as one model. Its discriminator of 1 lets DocumentConverter tell it from a
 * macro.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class ProjectDocumentStoreModel : BaseDocumentStoreModel
{
    public DrawingDocumentStoreModel DocumentModel { get; init; } = null!;
    
    public BaseProjectSettingStoreModel[] ProjectSettingModels { get; init; } = null!;

    public BaseExternalVariableReferenceStoreModel[] ExternalVariableReferences { get; init; } = null!;

    public override int Discriminator => 1;

    /// <summary>
    /// The result depends on the repository's current contents at call time, not only on the
    /// snapshot passed in.
    /// </summary>
    internal static ProjectDocumentStoreModel From
    (
        DrawingDocumentSnapshot snapshot,
        IEnumerable<Element> elements,
        IEnumerable<Connector> connectors,
        IEnumerable<NTextShape> commentBlocks,
        IProjectSettingsModelRepository projectSettingsModelRepo
        ) =>
        new()
        {
            DocumentModel = DrawingDocumentStoreModel.From(snapshot, elements, connectors, commentBlocks),
            ProjectSettingModels = projectSettingsModelRepo.GetAll().Select(ProjectSettingTranslator.To).ToArray(),
            ExternalVariableReferences = snapshot.VariableInfos.SelectMany(item => item.GetReferences())
                                                 .Where(item => item is IExternalReferenceSerializable)
                                                 .Select(VariableReferenceTranslator.To).ToArray()
        };
}
