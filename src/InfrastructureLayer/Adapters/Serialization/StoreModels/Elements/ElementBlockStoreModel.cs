/*
 * Pairs an element store model with an integer Identificator. It converts an ElementBlockSnapshot
 * to that pair and back, handing the element part to ElementStoreModel.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

public class ElementBlockStoreModel
{
  public ElementStoreModel ElementModel { get; init; }

  public int Identificator { get; init; }

  public static ElementBlockStoreModel From(ElementBlockSnapshot snapshot)
  {
    return new ElementBlockStoreModel
    {
      ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
      Identificator = snapshot.Identificator
    };
  }

  /// <summary>
  /// The element snapshot is rebuilt first and then wrapped with the stored Identificator.
  /// </summary>
  internal ElementBlockSnapshot CreateElementSnapshot()
  {
    return new ElementBlockSnapshot(ElementModel.CreateElementSnapshot(), Identificator);
  }
}
