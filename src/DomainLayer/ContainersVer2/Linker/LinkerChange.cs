/*
 * Value object for one linker change: a modifier entry, a parameter location and the action to
 * apply. Two changes are equal only when all three parts match. ToString shows only the modifier
 * and the location.
 */
using System.Collections.Generic;
using Owen.General;
using Owen.ProgrammableRelay.ContainersVer2;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class LinkerChange : ValueObject<LinkerChange>
    {
        public LinkerChangeAction Action { get; }
        public ModifierEntry Modifier { get; }
        public ParameterLocation ParameterLocation { get; }

        /// <summary>
        /// Internal, so changes can only be built inside this assembly.
        /// </summary>
        internal LinkerChange(ModifierEntry modifier, ParameterLocation parameterLocation, LinkerChangeAction action)
        {
            Modifier = modifier;
            ParameterLocation = parameterLocation;
            Action = action;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Modifier; yield return ParameterLocation; yield return Action;
        }

        /// <summary>
        /// Action is left out of this text, so changes that differ only by action print the same.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(LinkerChange)} [{nameof(Modifier)}={Modifier}, {nameof(ParameterLocation)}={ParameterLocation}]";
        }
    }
}
