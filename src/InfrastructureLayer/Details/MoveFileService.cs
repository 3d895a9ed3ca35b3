/*
 * Moves a file by calling File.Move directly, so a missing source or an existing destination
 * raises whatever File.Move throws.
 */
#region Using Directives

using System.IO;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    internal sealed class MoveFileService : IMoveFileService
    {
        #region Methods

        public void Move(string sourceFileName, string destinationFileName)
        {
            File.Move(sourceFileName, destinationFileName);
        }

        #endregion
    }
}
