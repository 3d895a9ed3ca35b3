/*
 * Stores a 2D affine matrix as its six float terms and rebuilds an NMatrix2DF from them.
 */
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class MatrixStoreModel
{
    public float DX { get; init; }

    public float DY { get; init; }

    public float M11 { get; init; }

    public float M12 { get; init; }

    public float M21 { get; init; }

    public float M22 { get; init; }

    public static MatrixStoreModel From(NMatrix2DF matrix) =>
        new()
        {
            DX = matrix.DX,
            DY = matrix.DY,
            M11 = matrix.M11,
            M12 = matrix.M12,
            M21 = matrix.M21,
            M22 = matrix.M22
        };

    /// <summary>
    /// The constructor takes the linear terms first and the translation last, unlike the order of
    /// the properties.
    /// </summary>
    public NMatrix2DF CreateMatrix2Df() => new NMatrix2DF(M11, M12, M21, M22, DX, DY);
}
