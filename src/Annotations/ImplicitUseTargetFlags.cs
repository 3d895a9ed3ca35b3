using System;

namespace ProgramRelayFBD.Annotations;

/// <summary>
/// Specify what is considered to be used implicitly when marking
/// some symbol declaration as implicitly used with <see cref="ImplicitUseTargetFlags"/>  
/// <seealso cref="ImplicitUseKindFlags"/>
/// </summary> 
[Flags]
public enum ImplicitUseTargetFlags {

#pragma warning restore 1591

    /// <summary>
    /// Default is declared before Itself, which C# enums allow, so Default has the value 1.
    /// </summary>
    Default = Itself,
    /// <summary>
    /// WithMembers combines Itself and Members, giving 3.
    /// </summary>
    Itself = 1, 
    /// <summary>Members of entity marked with attribute are considered used.</summary> 
    Members = 2,
    /// <summary> Entity marked with attribute and all its members considered used. </summary> 
    WithMembers = Itself | Members,
}
