/*
 * Value object wrapping one integer address with no range check; nodes are equal exactly when
 * their addresses are equal.
 */
using System.Collections.Generic;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class MasterContainerNode : ValueObject<MasterContainerNode>
    {
        public int Address { get; }

        public MasterContainerNode(int address) => Address = address;

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Address;
        }
    }
}
