// Stand-in for the maker's updater (Updater.exe): it installs nothing, it shows the command line it was given and ends.
using System.Windows.Forms;

namespace Updater
{
    internal static class Program
    {
        /// <summary>What the program starting the updater hands it, in this order.</summary>
        private static readonly string[] Names = { "Process", "Address", "Culture" };

        [STAThread]
        private static void Main(string[] args)
        {
            MessageBox.Show(string.Join(Environment.NewLine, args.Select((item, index) => (index < Names.Length ? Names[index] : "Argument") + ": " + item)),
                "Updater");
        }
    }
}
