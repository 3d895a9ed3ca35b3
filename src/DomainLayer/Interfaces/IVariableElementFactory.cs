/*
 * Factory for diagram Elements tied to variables, built either from a BaseVariableInfo with an
 * isIn flag and optional location, or by name as reading or writing, local or network elements.
 */
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IVariableElementFactory
    {
        Element CreateElementByVariableInfo(BaseVariableInfo info, bool isIn);
        Element CreateWritingElement(string variableName);
        Element CreateReadingElement(string variableName);
        Element CreateWritingNetworkElement(string variableName);
        Element CreateReadingNetworkElement(string variableName);
        Element CreateVariableElement(BaseVariableInfo variable, bool isIn, NPointF location);
    }
}
