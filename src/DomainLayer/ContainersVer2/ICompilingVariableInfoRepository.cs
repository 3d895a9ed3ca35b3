/*
 * Holds variable descriptors registered during compiling, each stored together with its Element,
 * and serves them by id, all at once, or split by direction.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface ICompilingVariableInfoRepository
{
    /// <summary>
    /// Each direction has two loaders for a given program, one named for bit-mask variables and one
    /// for the others.
    /// </summary>
    IEnumerable<BaseInputVariableInfo> LoadInputVariablesForBitMask(ProgramCode program);
    IEnumerable<BaseInputVariableInfo> LoadInputVariablesButBitMask(ProgramCode program);
    IEnumerable<BaseOutputVariableInfo> LoadOutputVariablesForBitMask(ProgramCode program);
    IEnumerable<BaseOutputVariableInfo> LoadOutputVariablesButBitMask(ProgramCode program);
    void Store(BaseVariableInfo variableInfo, Element container);
    IEnumerable<BaseVariableInfo> LoadAll();
    bool Contains(Guid variableInfoUId);
    BaseVariableInfo LoadByUniqueId(Guid variableInfoUId);
}
