namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// Type of a project variable as the other contexts see it.
    /// </summary>
    public enum VariableType
    {
        None,
        Bit,
        Word,
        Dword,
        Float
    }
}
