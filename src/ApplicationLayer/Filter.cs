namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Filter indexes that the file dialogs start with.
/// </summary>
public static class Filter
{
    /// <summary>
    /// No filter is preferred: the dialog starts with its first one.
    /// </summary>
    public const int Unknown = 0;
}
