namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    /// <summary>
    /// A page of the project properties dialog, applied through OnOk.
    /// </summary>
    public interface IProjectPropertyPage
    {
        string Text { get; }
        void OnOk();
        /// <summary>
        /// Lets the dialog query a page for a validation error before applying it.
        /// </summary>
        string GetError();
    }
}
