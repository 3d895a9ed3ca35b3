namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// The filter a file dialog starts with (its <c>FilterIndex</c>).
/// </summary>
public static class Filter
{
    /// <summary>No filter is preferred: the dialog starts with its first one.</summary>
    public const int Unknown = 0;
}
