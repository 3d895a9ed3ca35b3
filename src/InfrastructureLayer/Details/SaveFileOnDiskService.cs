/*
 * Lets the user choose a target file, then writes the text there, with the encoding's preamble
 * placed before the encoded bytes.
 */
#region Using Directives

using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    /// <inheritdoc />
    internal sealed class SaveFileOnDiskService : ISaveToFileService
    {
        /// <inheritdoc />
        public void SaveTextToFileAs(string text, string fileName, string fileExtension, Encoding? encoding = null)
        {
            using var saveFileDialog = new SaveFileDialog()
            {
                FileName = fileName,
                DefaultExt = "." + fileExtension,
                AddExtension = false,
                Filter = $" (.{fileExtension})|*.{fileExtension}"
            };
            // UTF8Encoding(true) has a three-byte preamble, so by default the file starts with the
            // UTF-8 byte order mark EF BB BF.
            encoding ??= new UTF8Encoding(true);
            // Nothing is written when the dialog is cancelled or when the chosen file's folder
            // does not exist.
            if (saveFileDialog.ShowDialog() == DialogResult.OK &&
                Directory.Exists(Path.GetDirectoryName(saveFileDialog.FileName)))
            {
                // WriteAllBytes replaces any existing file with that name.
                File.WriteAllBytes(saveFileDialog.FileName,
                    encoding.GetPreamble().Concat(encoding.GetBytes(text)).ToArray());
            }
        }
    }
}
