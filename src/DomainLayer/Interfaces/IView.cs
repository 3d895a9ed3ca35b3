namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    /// <summary>
    /// A view of the program: a control that a presenter shows in one of its windows. The pages of the
    /// project properties window are such views; what a presenter asks of them their own interfaces say.
    /// </summary>
    public interface IView
    {
    }
}
