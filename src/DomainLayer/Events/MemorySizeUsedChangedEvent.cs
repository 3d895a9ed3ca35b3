/*
 * Domain event reporting resource use: block and variable counts plus RAM, ROM and retain sizes as
 * plain integers. StackSizeUsed alone is nullable, so a stack figure may be absent. Only code in
 * this assembly can create it, and every value is fixed at construction.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class MemorySizeUsedChangedEvent : DomainEvent
{
    public int FunctionalBlockCount { get; }
    public int VariableCount { get; }
    public int RamSizeUsed { get; }
    public int RomSizeUsed { get; }
    public int RetainSizeUsed { get; }
    public int? StackSizeUsed { get; }

    internal MemorySizeUsedChangedEvent(int functionalBlockCount,
                                        int variableCount,
                                        int ramSizeUsed,
                                        int romSizeUsed,
                                        int retainSizeUsed,
                                        int? stackSizeUsed)
    {
        FunctionalBlockCount = functionalBlockCount;
        VariableCount = variableCount;
        RamSizeUsed = ramSizeUsed;
        RomSizeUsed = romSizeUsed;
        RetainSizeUsed = retainSizeUsed;
        StackSizeUsed = stackSizeUsed;
    }
}
