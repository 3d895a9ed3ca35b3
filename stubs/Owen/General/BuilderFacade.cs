// Stand-in for the maker's framework: what analyzers ask of a program's builder (Owen.General.Interfaces).
namespace Owen.General.Interfaces
{
    /// <summary>A visual object of the device's screens.</summary>
    public interface IVisualObject
    {
        /// <summary>Writes the object and all it holds into the device's memory image from <paramref name="offset"/> on.</summary>
        void BuildToMemory(IDataWriter writer, int offset);
    }

    /// <summary>The builder of a program, as analyzers use it: memory to reserve and the root of the screens.</summary>
    public interface IBuilderFacade
    {
        void ReserveRamMemoryBlock(int size);

        void ReserveSystemRamMemoryBlock(int size);

        void ReserveVisualizationRamMemoryBlock(int size);

        void SetVisualRoot(IVisualObject visualObject);
    }

    /// <summary>The builder of a program with screens: it also links screen values to the project's variables.</summary>
    public interface IVisualizationBuilderFacade : IBuilderFacade
    {
        void BuildLinkFromVariable(Owen.ProgrammableRelay.IVariableDescriptor variableDescriptor, string containerName, int nodeIndex);
    }
}
