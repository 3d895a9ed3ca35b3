using System;

namespace ProgramRelayFBD.Annotations;

/// <summary>
/// Specify what is considered to be used implicitly when marking
/// some symbol declaration as implicitly used with <see cref="ImplicitUseKindFlags"/>  
/// <seealso cref="ImplicitUseTargetFlags"/>
/// </summary> 
[Flags]
public enum ImplicitUseKindFlags {

#pragma warning restore 1591

    /// <summary> Access, assignment and instantiation with fixed constructor signature. </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary> Indicates implicit access to a member. </summary>
    Access = 1,
    /// <summary> Indicates implicit assignment to a member. </summary>
    Assign = 2,
    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary> 
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>
    /// Indicates implicit instantiation of a type.
    /// </summary> 
    InstantiatedNoFixedConstructorSignature = 8
}
