/*
 * Get-only pairing of the generic input-element snapshot with the macro input's full, untruncated
 * name. MacroInput.CreateSnapshot produces it, and MacroInput.FromSnapshot reads both parts to
 * rebuild the element and its property object.
 */
namespace ProgramRelayFBD.Macroes
{
    public sealed class MacroInputSnapshot
    {

        #region Public Properties And Fields
        public ProgramRelayFBD.DomainLayer.SchemeModels.Elements.ElementInputSnapshot ElementInputSnapshot { get; }
        public string InputName { get; }
        #endregion Public Properties And Fields


        #region Constructors
        public MacroInputSnapshot(
            ProgramRelayFBD.DomainLayer.SchemeModels.Elements.ElementInputSnapshot elementInputSnapshot,
            string inputName)
        {
            this.ElementInputSnapshot = elementInputSnapshot;
            this.InputName = inputName;
        }
        #endregion Constructors
    }
}
