/*
 * Three enums. GroupOrder has None at -1, outside the 0 to 2 range of the real groups. The other
 * two carry MyDescription resource keys.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    public enum GroupOrder
    {
        None = -1,
        FeedBack = 0,
        Retain = 1,
        Output = 2,
    }

    public enum ModeDiscreteOutput
    {
        [MyDescription("String255")]
        Discret,
        [MyDescription("String279")]
        PWM
    }

    public enum EnumOrderFloat
    {
        [MyDescription("String297")]
        Default,
        [MyDescription("String298")]
        Reverse,
    }
}
