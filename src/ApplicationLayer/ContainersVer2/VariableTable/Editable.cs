/*
 * Yes or No editability value; each member carries a MyDescription text key.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public enum Editable
{
    [MyDescription("VariableTable_EditableYesValue")]
    Yes,

    [MyDescription("VariableTable_EditableNoValue")]
    No
}
