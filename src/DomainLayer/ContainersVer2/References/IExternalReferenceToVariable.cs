/*
 * An external reference with an action that resolves its link point using a node-index finder and
 * a container repository.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

public interface IExternalReferenceToVariable
{
    ReferenceAction ReferenceAction { get; }

    LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService,
        IContainerRepository containerRepository);
}
