/*
 * Decides whether a plain, non-network variable gets the input flag. It checks the variable's
 * external references one by one and returns true as soon as one counts as writing into it. What
 * counts depends on the reference kind: visualization, container and Modbus master references each
 * have their own rule, and any other external reference never counts. A fresh shadow-clone
 * specification is built on each call and is used only for container references that read.
 */
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация выставляющая признаки ввода и вывода
    /// у входного информационного регистра
    /// </summary>
    internal sealed class AdditionalInputOfStandardVariableSpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (!(variableInfo is VariableInfo))
                return false;

            // Created once per call and captured by the lambda below, so every container reference
            // in this call shares it.
            UseShadowCloneSpecification useShadowCloneSpecification = new UseShadowCloneSpecification();
            // Only references implementing IExternalReferenceToVariable are checked. A variable
            // with none yields false, because Any on an empty sequence is false. Internal
            // references are ignored whatever they do.
            var result = variableInfo.GetReferences().OfType<IExternalReferenceToVariable>().Any(item =>
                                                                                                     {
                                                                                                         bool isSatisfied;
                                                                                                         // Cases are matched on the reference's runtime type,
                                                                                                         // and the first matching case wins.
                                                                                                         switch (item)
                                                                                                         {
                                                                                                             case VariableReferenceFromVisualization visualizationReference:
                                                                                                                 // For visualization references, any action
                                                                                                                 // other than Read counts.
                                                                                                                 isSatisfied = visualizationReference.ReferenceAction != ReferenceAction.Read;
                                                                                                                 break;

                                                                                                             case VariableReferenceFromContainer:
                                                                                                                 // A container reference counts when it writes, or
                                                                                                                 // when it reads and the shadow-clone specification
                                                                                                                 // accepts it. Any other action leaves it out.
                                                                                                                 isSatisfied = item.ReferenceAction == ReferenceAction.Write ||
                                                                                                                               (item.ReferenceAction == ReferenceAction.Read &&
                                                                                                                                useShadowCloneSpecification.IsSatisfied(item));
                                                                                                                 break;

                                                                                                             case VariableReferenceFromMasterModbus masterModbus:
                                                                                                                 // A Modbus master reference counts only when it
                                                                                                                 // writes. Reading from the variable does not make it
                                                                                                                 // an input.
                                                                                                                 isSatisfied = masterModbus.ReferenceAction == ReferenceAction.Write;
                                                                                                                 break;

                                                                                                             default:
                                                                                                                 // Any other kind of external reference never sets
                                                                                                                 // the input flag on its own.
                                                                                                                 isSatisfied = false;
                                                                                                                 break;
                                                                                                         }
                                                                                                         return isSatisfied;
                                                                                                     });
            return result;
        }
    }
}
