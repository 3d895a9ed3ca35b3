/*
 * Converts a Nevron custom path to a storable shape and back. From copies the points as PointF
 * values, the raw point-type bytes and the style sheet name. CreatePrimitive turns each point back
 * into an NPointF to rebuild the NCustomPath.
 */
using System.Drawing;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class CustomPathPrimitiveStoreModel : BasePrimitiveStoreModel
{
    public PointF[] Points { get; init; } = null!;

    public byte[] PointTypes { get; init; } = null!;

    public string? StyleSheetName { get; init; }

    public override int Discriminator => 1;

    internal static CustomPathPrimitiveStoreModel From(NCustomPath p) =>
        new()
        {
            Points = p.Points.Select(item => item.ToPointF()).ToArray(),
            PointTypes = p.PointTypes,
            StyleSheetName = p.StyleSheetName
        };

    /// <summary>
    /// The path is always rebuilt as a closed figure, because From stores no path type.
    /// </summary>
    public NCustomPath CreatePrimitive() => new(Points.Select(item => new NPointF(item)).ToArray(), PointTypes,
        PathType.ClosedFigure)
    {
        // A null stored name becomes an empty string, so the primitive never gets a null style
        // sheet name.
        StyleSheetName = StyleSheetName ?? string.Empty
    };
}
