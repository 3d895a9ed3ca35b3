/*
 * Flattens an element snapshot into a serializable model and rebuilds it. Display-name overrides
 * are split into three parallel arrays indexed together. Primitives go through
 * PrimitiveTranslator, ports go through PortStoreModel, and the location is stored as PointF.
 */
using System;
using System.Drawing;
using System.Linq;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

public class ElementStoreModel
{
  /// <summary>
  /// Written into Version on every save; CreateElementSnapshot does not read Version.
  /// </summary>
  private const int CurrentVersion = 0;

  public int Version { get; init; }

  public Guid UniqueId { get; init; }

  public string Title { get; init; }

  public string Descriptor { get; init; }

  public PointF Location { get; init; }

  public bool IsInvertOutput { get; init; }

  public float FontSize { get; init; }

  public string Comment { get; init; }

  /// <summary>
  /// PropertyNames, OldDisplayNames and NewDisplayNames are parallel, so index i of each describes
  /// the same override.
  /// </summary>
  public string[] PropertyNames { get; init; }

  public string[] OldDisplayNames { get; init; }

  public string[] NewDisplayNames { get; init; }

  public FB FbType { get; init; }

  public BasePrimitiveStoreModel[] Primitives { get; init; }

  public PortStoreModel[] Ports { get; init; }

  public bool IsAddToMacroProperty { get; init; }

  public int ZOrder { get; init; }

  internal static ElementStoreModel From(ElementSnapshot snapshot)
  {
    return new ElementStoreModel
    {
      Version = CurrentVersion,
      UniqueId = snapshot.UniqueId,
      Location = snapshot.Location.ToPointF(),
      Descriptor = snapshot.Descriptor,
      IsInvertOutput = snapshot.IsInvertOutput,
      Title = snapshot.Title,
      FontSize = snapshot.FontSize,
      Comment = snapshot.Comment,
      PropertyNames = snapshot.DisplayNameOverrides?.Select(item => item.Name).ToArray(),
      OldDisplayNames = snapshot.DisplayNameOverrides?.Select(item => item.OldDisplayName).ToArray(),
      NewDisplayNames = snapshot.DisplayNameOverrides?.Select(item => item.NewDisplayName).ToArray(),
      FbType = snapshot.FbType,
      Primitives = snapshot.Primitives.Select(PrimitiveTranslator.To).ToArray(),
      Ports = snapshot.Ports.Select(PortStoreModel.From).ToArray(),
      IsAddToMacroProperty = snapshot.IsAddToMacroProperty,
      ZOrder = snapshot.ZOrder
    };
  }

  internal ElementSnapshot CreateElementSnapshot()
  {
    // Overrides are rebuilt by index from PropertyNames, so the other two arrays must be at least
    // as long or indexing throws; a null PropertyNames yields no overrides. For example, names
    // [A,B] with old [x,y] and new [p,q] give items (A,x,p) and (B,y,q). Primitives and ports are
    // passed as deferred Select sequences, so they are converted only when ElementSnapshot
    // enumerates them.
    return new ElementSnapshot(UniqueId, Title, new NPointF(Location), Descriptor,
      IsInvertOutput, FontSize, Comment,
      PropertyNames?.Select((item, i) => new ListPropertiesControl.Item(item, OldDisplayNames[i], NewDisplayNames[i])) ?? Enumerable.Empty<ListPropertiesControl.Item>(), 
      FbType, Primitives.Select(PrimitiveTranslator.From), Ports.Select(item => item.CreatePort()), 
      IsAddToMacroProperty, ZOrder);
  }
}
