/*
 * Holds a read-only record of a drawing document: its identity, bounds and work rectangle, the
 * application versions that created it and last changed it, its device description, a key file
 * name and its variable list. Every property is get-only and set once in the constructor.
 */
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;

public sealed class DrawingDocumentSnapshot
{
    public Guid UniqueId { get; }
    public NRectangleF Bounds { get; }
    public string ApplicationVersionCreated { get; }
    public BaseVariableInfo[] VariableInfos { get; }
    public string LastChangingApplicationVersion { get; }
    public DeviceDescription DeviceDescription { get; }
    public NRectangleF WorkRectangle { get; }
    public string KeyFileName { get; }

    public DrawingDocumentSnapshot(Guid uniqueId, 
                                   NRectangleF bounds,
                                   string applicationVersionCreated,
                                   IEnumerable<BaseVariableInfo> variableInfos,
                                   string lastChangingApplicationVersion,
                                   DeviceDescription deviceDescription,
                                   NRectangleF rectMove,
                                   string keyFileName)
    {
        UniqueId = uniqueId;
        Bounds = bounds;
        ApplicationVersionCreated = applicationVersionCreated;
        LastChangingApplicationVersion = lastChangingApplicationVersion;
        DeviceDescription = deviceDescription;
        WorkRectangle = rectMove;
        KeyFileName = keyFileName;
        UniqueId = uniqueId;
        // ToArray copies the variable sequence into a new array, so later changes to the caller's
        // collection do not reach the snapshot; a null sequence throws here.
        VariableInfos = variableInfos.ToArray();
    }
}
