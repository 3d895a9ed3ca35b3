/*
 * Passes each update-program call straight through to the IUpdateUserProgramService given at
 * construction and adds no behaviour of its own.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Позволяет взаимодействовать с классом обновления программы в контроллере
/// </summary>
internal sealed class DefaultUpdateProgramService : IUpdateUserProgramService
{
    private readonly IUpdateUserProgramService _updateUserProgram;

    public DefaultUpdateProgramService(IUpdateUserProgramService updateUserProgram)
    {
        // A null service is rejected here, so the forwarding methods below need no null check.
        _updateUserProgram = updateUserProgram ?? throw new System.ArgumentNullException(nameof(updateUserProgram));
    }

    public void SetNeedUpdateProgram()
    {
        _updateUserProgram.SetNeedUpdateProgram();
    }

    public Task CancelUpdateProgram()
    {
        return _updateUserProgram.CancelUpdateProgram();
    }
}
