/*
 * Keeps element-to-variable-info pairs in memory and splits input and output variables by whether
 * their element satisfies the bit-mask specification for a program. The queries are deferred LINQ
 * over the live list, so pairs stored after a query is obtained still appear when it is
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Elements;
using ProgramRelayFBD.Elements.DynamicElements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    internal sealed class CompilingVariableInfoRepository : ICompilingVariableInfoRepository
    {
        /// <summary>
        /// Holds one entry per stored pair, so a variable info occurs once for each element it was
        /// stored with.
        /// </summary>
        private readonly List<(Element element, BaseVariableInfo variableInfo)> _variableInfos;

        public CompilingVariableInfoRepository()
        {
            _variableInfos = new List<(Element element, BaseVariableInfo variableInfo)>();
        }

        public IEnumerable<BaseInputVariableInfo> LoadInputVariablesForBitMask(ProgramCode program)
        {
            var specification = new InputElementAsBitMaskSpecification(program);

            // Distinct collapses a variable info shared by several bit-mask inputs into one item;
            // the cast throws on enumeration if an input element was stored with a non-input info.
            return _variableInfos
                .Where(item => item.element is BaseInputDynamicElement element && specification.IsSatisfied(element))
                .Select(item => item.variableInfo)
                .Distinct()
                .Cast<BaseInputVariableInfo>();
        }

        public IEnumerable<BaseInputVariableInfo> LoadInputVariablesButBitMask(ProgramCode program)
        {
            var specification = new InputElementAsBitMaskSpecification(program);

            // There is no Distinct here, so a variable info linked to two non-bit-mask inputs is
            // returned twice.
            return _variableInfos
                .Where(item => item.element is BaseInputDynamicElement element && specification.IsSatisfied(element) == false)
                .Select(item => item.variableInfo)
                .Cast<BaseInputVariableInfo>();
        }

        public IEnumerable<BaseOutputVariableInfo> LoadOutputVariablesForBitMask(ProgramCode program)
        {
            var specification = new OutputElementAsBitMaskSpecification(program);

            return _variableInfos
                .Where(item => item.element is BaseOutputDynamicElement element && specification.IsSatisfied(element))
                .Select(item => item.variableInfo)
                .Distinct()
                .Cast<BaseOutputVariableInfo>();
        }

        public IEnumerable<BaseOutputVariableInfo> LoadOutputVariablesButBitMask(ProgramCode program)
        {
            var specification = new OutputElementAsBitMaskSpecification(program);

            return _variableInfos
                .Where(item => item.element is BaseOutputDynamicElement element && specification.IsSatisfied(element) == false)
                .Select(item => item.variableInfo)
                .Cast<BaseOutputVariableInfo>();
        }

        public void Store(BaseVariableInfo variableInfo, Element element)
        {         
            // A pair is skipped only when both the element (by ==) and the variable info (by
            // Equals) match an existing entry.
            if (_variableInfos.Any(item => item.element == element && Equals(item.variableInfo, variableInfo)))
            {
                return;
            }
            _variableInfos.Add((element, variableInfo));

        }

        public IEnumerable<BaseVariableInfo> LoadAll()
        {
            return _variableInfos.Select(item => item.variableInfo).Distinct();
        }

        /// <summary>
        /// Goes through LoadAll, so repeated pairs do not matter; Guid values compare by value
        /// through object.Equals.
        /// </summary>
        public bool Contains(Guid variableInfoUId)
        {
            return LoadAll().Any(item => Equals(item.UniqueId, variableInfoUId));
        }

        public BaseVariableInfo LoadByUniqueId(Guid variableInfoUId)
        {
            // FirstOrDefault on a value tuple yields a default tuple when nothing matches, so the
            // result is null rather than an exception.
            return _variableInfos.FirstOrDefault(item => Equals(item.variableInfo.UniqueId, variableInfoUId)).variableInfo;
        }
    }
}
