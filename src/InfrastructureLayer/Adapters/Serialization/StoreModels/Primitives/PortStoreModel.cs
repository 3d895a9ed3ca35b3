/*
 * Saves a PortConnection as its ids, name, floating flag and three enum values held as ints. It
 * rebuilds a port from them. Unlike the primitives, it has no base class and no discriminator.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;
#pragma warning disable CA1805

public class PortStoreModel
{
   public Guid UniqueId { get; init; }

   public Guid AnchorUniqueId { get; init; }

   public Guid ElementOwnerUId { get; init; }

   /// <summary>
   /// Stored as an int, and turned back into ProgramRelayFBD.PortType by CreatePort.
   /// </summary>
   public int PortType { get; init; }

   /// <summary>
   /// Taken from TypeLine, and restored as Owen.ProgrammableRelay.VariableType.
   /// </summary>
   public int DataType { get; init; }

   public bool IsFloating { get; init; }

   public string Name { get; init; } = null!;

   public int PointIndexMode { get; init; }

   internal static PortStoreModel From(PortConnection port) =>
      new PortStoreModel
      {
         UniqueId = port.UniqueId,
         AnchorUniqueId = port.AnchorUniqueId,
         ElementOwnerUId = port.UniqueIdElement,
         PortType = (int)port.TypePort,
         DataType = (int)port.TypeLine,
         IsFloating = port.IsPortFloating,
         Name = port.Name,
         PointIndexMode = (int)port.PointIndexMode
      };

   public PortConnection CreatePort()
   {
      // Enum.ToObject does not check that the int is a defined member. A stored number outside the
      // enum still converts without an exception.
      var result = new PortConnection(AnchorUniqueId, Name, (Nevron.Diagram.PointIndexMode)Enum.ToObject(typeof(Nevron.Diagram.PointIndexMode), PointIndexMode),
         0, (ProgramRelayFBD.PortType) Enum.ToObject(typeof(ProgramRelayFBD.PortType), PortType),
         ((Owen.ProgrammableRelay.VariableType) Enum.ToObject(typeof(Owen.ProgrammableRelay.VariableType), DataType)))
      {
         UniqueId = UniqueId,
         IsPortFloating = IsFloating,
      };

      // An empty owner id is not written, so UniqueIdElement keeps whatever the constructor gave
      // it.
      if(!Equals(ElementOwnerUId, Guid.Empty))
      {
         result.UniqueIdElement = ElementOwnerUId;
      }
      return result;
   }
}
