/*
 * Macro property kinds numbered by position from None at 0; ValueProperty is 3 and VariableType is
 * 9.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public enum MacroPropertyDiscriminator
    {
        None,
        TimeScale,
        ValuePropertyScale,
        ValueProperty,
        ListPropertiesControlItems,
        Boolean,
        NestedMacroProperties,
        ValuePropertyClock,
        ValuePropertyWeek,
        VariableType
    }
}
