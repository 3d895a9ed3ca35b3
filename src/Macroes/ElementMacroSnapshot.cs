/*
 * Holds a macro element's block snapshot, its macro identifier, its property array snapshot and an
 * optional last-updating identifier in get-only properties. The constructor stores each argument
 * as given, without checks.
 */
namespace ProgramRelayFBD.Macroes
{
    public sealed class ElementMacroSnapshot
    {

#region Public Properties And Fields
        public ProgramRelayFBD.DomainLayer.SchemeModels.Elements.ElementBlockSnapshot ElementBlockSnapshot { get; }
        public System.Guid MacroUniqueId { get; }
        public ArrayPropertySnapshot Properties { get; }
        /// <summary>
        /// Nullable, so a snapshot may carry no value here.
        /// </summary>
        public System.Guid? LastUpdatingId { get; }
#endregion Public Properties And Fields


#region Constructors
        public ElementMacroSnapshot(
            ProgramRelayFBD.DomainLayer.SchemeModels.Elements.ElementBlockSnapshot elementBlockSnapshot,
            System.Guid macroUniqueId,
            ArrayPropertySnapshot properties,
            System.Guid? lastUpdatingId)
        {
            this.ElementBlockSnapshot = elementBlockSnapshot;
            this.MacroUniqueId = macroUniqueId;
            this.Properties = properties;
            this.LastUpdatingId = lastUpdatingId;
        }
#endregion Constructors
    }
}
