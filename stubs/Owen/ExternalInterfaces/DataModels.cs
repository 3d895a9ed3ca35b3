// Stand-in for the maker's data model contracts (Owen.ExternalInterfaces.DataModels): deep cloning.
namespace Owen.ExternalInterfaces.DataModels
{
    /// <summary>An object that can make a copy of itself that shares nothing with it.</summary>
    public interface IDeepCloneable<out T>
    {
        T DeepClone();
    }
}
