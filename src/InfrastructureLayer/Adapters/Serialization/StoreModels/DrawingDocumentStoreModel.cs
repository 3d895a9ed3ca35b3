/*
 * Gathers a drawing document snapshot and its elements, connectors and comment blocks into one
 * serializable model. Elements and connectors go through DrawingDocumentTranslator, variables
 * through VariableTranslator and comment shapes through CommentBlockStoreModel.From, and each
 * result is materialised into an array. The device is kept only as the device description's Dev
 * string. Bounds and the work rectangle are stored as RectangleF.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;
using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using Nevron.Diagram;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

public class DrawingDocumentStoreModel
{
  public Guid UniqueId { get; init; }

  public RectangleF Bounds { get; init; }

  public string ApplicationVersionCreated { get; init; } = null!;

  public string LastChangingApplicationVersion { get; init; } = null!;

  public BaseElementStoreModel[] Elements { get; init; } = null!;

  public BaseVariableStoreModel[] Variables { get; init; } = null!;
    
  public BaseConnectorStoreModel[] ConnectorModels { get; init; } = null!;

  public CommentBlockStoreModel[] CommentBlockModels { get; init; } = null!;

  public string DevValue { get; init; } = null!;

  public RectangleF WorkRectangle { get; init; }

  public string KeyFileName { get; init; } = null!;

  /// <summary>
  /// Connectors missing either end shape are dropped, so a half-attached connector is never stored;
  /// the other collections are stored in full, in the order given. A comment shape without a
  /// comment tag makes CommentBlockStoreModel.From throw from here.
  /// </summary>
  internal static DrawingDocumentStoreModel From(DrawingDocumentSnapshot snapshot, IEnumerable<Element> elements, 
    IEnumerable<Connector> connectors, IEnumerable<NTextShape> commentBlocks)
  {
    return new DrawingDocumentStoreModel
    {
      UniqueId = snapshot.UniqueId,
      Bounds = snapshot.Bounds.ToRectangleF(),
      ApplicationVersionCreated = snapshot.ApplicationVersionCreated,
      Elements = elements.Select(DrawingDocumentTranslator.To).ToArray(),
      Variables = snapshot.VariableInfos.Select(VariableTranslator.To).ToArray(),
      ConnectorModels = connectors.Where(item => item.ToShape != null && item.FromShape != null).Select(DrawingDocumentTranslator.To).ToArray(),
      CommentBlockModels = commentBlocks.Select(CommentBlockStoreModel.From).ToArray(),
      DevValue = snapshot.DeviceDescription.Dev,
      LastChangingApplicationVersion = snapshot.LastChangingApplicationVersion,
      WorkRectangle = snapshot.WorkRectangle.ToRectangleF(),
      KeyFileName = snapshot.KeyFileName
    };
  }
}
