// Stand-in for the maker's code annotations (Owen.ExternalInterfaces.Annotations, Owen.ExternalInterfaces.DataModels): null-state marks and deep cloning.
namespace Owen.ExternalInterfaces.Annotations
{
    /// <summary>The marked value may be null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    /// <summary>The marked value is never null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}

namespace Owen.ExternalInterfaces.DataModels
{
    /// <summary>An object that can make a copy of itself that shares nothing with it.</summary>
    public interface IDeepCloneable<out T>
    {
        T DeepClone();
    }
}
