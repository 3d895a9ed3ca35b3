/*
 * Marks the user program for updating, or cancels the update asynchronously.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD
{
    public interface IUpdateUserProgramService
    {
        void SetNeedUpdateProgram();
        Task CancelUpdateProgram();
    }
}
