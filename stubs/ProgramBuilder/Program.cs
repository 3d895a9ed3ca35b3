// Stand-in for the maker's program builder (ProgramBuilderFileName of a controller with containers): run in the folder of the
// device's utilities, it packs the files the program wrote there into the program file Output/default.prg.
namespace ProgramBuilder
{
    internal static class Program
    {
        private static int Main()
        {
            return 0;
        }
    }
}
