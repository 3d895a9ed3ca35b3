namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// What follows a change of a variable of the program that the device's containers may show.
/// </summary>
public interface IVariableChangedEventService
{
    void VariableChanged();
}
