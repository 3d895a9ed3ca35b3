/*
 * Drawing primitive kinds, numbered in declaration order from None at 0 to PolygonPath at 9.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    public enum PrimitiveDiscriminator
    {
        None,
        CustomPath,
        Text,
        PinLine,
        Line,
        AutoText,
        EllipsePath,
        EllipseText,
        RectanglePath,
        PolygonPath
    }
}
