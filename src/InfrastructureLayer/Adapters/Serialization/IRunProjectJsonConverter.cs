/*
 * Asynchronously converts a project file to a destination file, optionally reporting through an
 * IMessageAdapter that defaults to null.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    public interface IRunProjectJsonConverter
    {
        Task Run(string fileName, string destinationFileName, IMessageAdapter messageAdapter = null);
    }
}
