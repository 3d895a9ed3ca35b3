using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация, которая проверяет, что переменная уже собрана в текущей компиляции
    /// </summary>
    internal sealed class VariableIsCompiledSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly ICompilingVariableInfoRepository _compilingVariableInfoRepository;

        public VariableIsCompiledSpecification(ICompilingVariableInfoRepository compilingVariableInfoRepository)
        {
            _compilingVariableInfoRepository = compilingVariableInfoRepository;
        }

        /// <summary>
        /// A variable counts as compiled once the repository holds it, whatever container it went to.
        /// </summary>
        public bool IsSatisfied(BaseVariableInfo entity) => _compilingVariableInfoRepository.Contains(entity.UniqueId);
    }
}
