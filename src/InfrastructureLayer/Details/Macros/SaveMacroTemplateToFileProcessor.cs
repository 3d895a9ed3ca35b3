/*
 * Exports a macro to a file. Handle creates the file, renders a preview image of the macro, and
 * passes stream, macro and image to the next processor, which writes the content. On any failure
 * the partly written file is closed and deleted, and the exception is rethrown.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.ApplicationLayer.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Macros
{
    public sealed class SaveMacroTemplateToFileProcessor : IExportMacroProcessor<ExportMacroCommand>
    {
        private readonly IExportMacroProcessor<ExportMacroToStreamCommand> _next;
        private readonly NMasterImageGenerator _imageGenerator;
        private readonly NSize _defaultImageSize = new NSize(128, 128);

        public SaveMacroTemplateToFileProcessor(IExportMacroProcessor<ExportMacroToStreamCommand> next)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
            _imageGenerator = new NMasterImageGenerator();
        }

        public async Task Handle(ExportMacroCommand command)
        {
            var stream = File.Create(command.FileName);
            try
            {
                await _next.Handle(new ExportMacroToStreamCommand(
                    stream,
                    command.Macro,
                    GenerateMacroImage(command.Macro, _defaultImageSize)));
            }
            catch (Exception)
            {
                // Closed before deleting, since the handle from File.Create does not share the
                // file and would block the delete; the second Dispose in finally then does nothing
                // further.
                stream.Dispose();

                if (File.Exists(command.FileName))
                {
                    File.Delete(command.FileName);
                }

                throw;
            }
            finally
            {
                stream.Dispose();
            }
        }

        /// <summary>
        /// The macro becomes an initialized diagram element, is wrapped in a master measured in
        /// millimetres and is rendered at the given size, 128 by 128 here.
        /// </summary>
        private Bitmap GenerateMacroImage(Macro macro, NSize imageSize)
        {
            var macroElement = ElementMacro.Create(macro);
            macroElement.Initialize(null);
            var master = new NMaster(macroElement,NGraphicsUnit.Millimeter, macro.DocumentName, macro.Descriptor);
            return (Bitmap)_imageGenerator.GenerateImage(master, imageSize);
        }
    }
}
