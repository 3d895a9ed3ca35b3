using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Позиционирует на элементе, выделяет его, вызывает окно Свойств элемента
/// </summary>
internal sealed class DefaultElementSelectionService : IElementSelectionService
{
    /// <summary>
    /// Single shared instance; the constructor is private.
    /// </summary>
    private static readonly IElementSelectionService _instance = new DefaultElementSelectionService();

    private DefaultElementSelectionService()
    {
    }

    public static IElementSelectionService Instance => _instance;

    /// <summary>
    /// Deliberately does nothing in this default implementation.
    /// </summary>
    public void RegisterElementToOnlineDebugging(Element builderElement)
    {
    }
}
