// Stand-in for the maker's program builder (ProgramBuilderFileName of a controller with containers): run in the folder of the
// device's utilities, it packs the files the program wrote there into the program file Output/default.prg.
using System.Text;

namespace ProgramBuilder
{
    /// <summary>
    /// The program file is the program's code (Logic.code), the data of its containers (*.dat), the containers (*.cnt) and the
    /// links between them, each as its name (a 16-bit length and UTF-8, folders parted by '/'), then its length (32 bits) and its
    /// bytes, low bytes first, in the order of their names. The controller unpacks it when it restarts.
    /// </summary>
    internal static class Program
    {
        private static readonly string[] Packed = { ".code", ".dat", ".cnt" };

        private static int Main()
        {
            var folder = Directory.GetCurrentDirectory();
            var output = Path.Combine(Path.GetDirectoryName(folder)!, "Output", "default.prg");
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(file => file.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'))
                .Where(name => Packed.Contains(Path.GetExtension(name)))
                .OrderBy(name => name, StringComparer.Ordinal)
                .ToList();
            if (!files.Contains("Logic.code"))
            {
                Console.Error.WriteLine("No program code (Logic.code) in " + folder);
                return 1;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(output)!);
            using var writer = new BinaryWriter(File.Create(output));
            foreach (var name in files)
            {
                var bytes = Encoding.UTF8.GetBytes(name);
                var data = File.ReadAllBytes(Path.Combine(folder, name));
                writer.Write((ushort)bytes.Length);
                writer.Write(bytes);
                writer.Write(data.Length);
                writer.Write(data);
                Console.WriteLine($"{name}: {data.Length} bytes");
            }
            return 0;
        }
    }
}
