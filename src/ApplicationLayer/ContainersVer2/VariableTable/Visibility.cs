/*
 * Yes or No visibility value; both members carry MyDescription text keys.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public enum Visibility
{
    [MyDescription("VariableTable_VisibleValue")]
    Yes,

    [MyDescription("VariableTable_InvisibleValue")]
    No
}
