/*
 * Handles an open-project command asynchronously, producing the resulting DrawingDocument.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public interface IOpenProjectCommandProcessor<in TComand>
{
    Task<DrawingDocument> Handle(TComand command);
}
