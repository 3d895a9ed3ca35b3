/*
 * Async domain event that carries a compilation's results together with services for its handlers.
 * The results are the program code, the logic container bytes and the variables; the services are
 * a linker description repository, a container builder facade and a parameter-location service.
 * The variable sequence is copied into a list at construction, so later changes to the source do
 * not reach the event. The byte array is stored as given, so it is shared with the caller.
 */
using Owen.ProgrammableRelay;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

/// <summary>
///     Событие завершения выполения компиляции
/// </summary>
internal sealed class CompilationCompletedEvent : DomainEventAsync
{
    public CompilationCompletedEvent(
        IEnumerable<BaseVariableInfo> variableInfos,
        ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
        ProgramCode program, byte[] logicContainerData,
        IContainersVer2BuilderFacade builderFacade,
        FindContainerParameterLocationService findContainerParameterLocation)
    {
        LinkerDescriptionItemRepository = linkerDescriptionItemRepository;
        Program = program;
        LogicContainerData = logicContainerData;
        BuilderFacade = builderFacade;
        FindContainerParameterLocation = findContainerParameterLocation;

        Variables = variableInfos.ToList();
    }

    public ILinkerDescriptionItemRepository LinkerDescriptionItemRepository { get; }

    /// <summary>
    ///     Байт код программы
    /// </summary>
    public ProgramCode Program { get; }

    /// <summary>
    ///     Байт код контейнера с логикой
    /// </summary>
    public byte[] LogicContainerData { get; }

    /// <summary>
    ///     Список переменных
    /// </summary>
    public List<BaseVariableInfo> Variables { get; }

    public IContainersVer2BuilderFacade BuilderFacade { get; }
    public FindContainerParameterLocationService FindContainerParameterLocation { get; }
}
