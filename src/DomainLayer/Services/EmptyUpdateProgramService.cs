/*
 * Provides one shared instance whose methods do nothing. Cancelling returns an already completed
 * task with result false, so awaiting it never waits.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// меет пустую реализацию методов
/// </summary>
internal sealed class EmptyUpdateProgramService : IUpdateUserProgramService
{
    private static readonly IUpdateUserProgramService _instance = new EmptyUpdateProgramService();

    private EmptyUpdateProgramService()
    {
    }

    public static IUpdateUserProgramService Instance => _instance;

    public void SetNeedUpdateProgram()
    {
    }

    public Task CancelUpdateProgram()
    {
        return Task.FromResult(false);
    }
}
