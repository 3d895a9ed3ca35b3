/*
 * Element kinds are numbered in declaration order starting from None at 0, which is also
 * default(ElementDiscriminator). For example, ElementVariable is 1, ElementLogic is 18 and
 * StFunctionElement is 40. Because each number comes from position, inserting or reordering
 * members shifts every later value.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    public enum ElementDiscriminator
    {
        None,
        ElementVariable,
        InputDynamic,
        OutputDynamic,
        ElementInput,
        ElementAnalogInput,
        ElementAnalogOutput,
        ElementVarStore,
        ElementOutput,
        ElementBlink,
        ElementTof,
        ElementTp,
        ElementTon,
        ElementRtrig,
        ElementFtrig,
        ElementRs,
        ElementSr,
        ElementDtrig,
        ElementLogic,
        ElementAriphmetic,
        ElementBitFunction,
        ElementCompare,
        ElementFSel,
        ElementShift,
        ElementConvertation,
        ElementCounterCt,
        ElementCounterCtu,
        ElementClock,
        ElementClockWeek,
        ElementConstant,
        PidElement,
        PidWithValveElement,
        ElementLoadFb,
        ElementNetReading,
        ElementNetWriting,
        ModuleInputElement,
        ModuleOutputElement,
        ElementMacro,
        MacroInput,
        MacroOutput,
        StFunctionElement
    }
}
