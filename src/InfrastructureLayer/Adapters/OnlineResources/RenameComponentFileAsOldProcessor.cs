using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    /// <summary>
    /// Runs the reformat of old library components and marks each file that was converted as old,
    /// so the next scan of the library passes it by.
    /// </summary>
    public sealed class RenameComponentFileAsOldProcessor : ICommandAsyncProcessor<ReformatBinaryFormatComponentsCommand>
    {
        private readonly IIndexFileNameIfNeededService _indexFileNameIfNeeded;
        private readonly ICommandAsyncEnumeratorProcessor<ReformatBinaryFormatComponentsCommand, ReformatBinaryFormatComponentsResult> _next;
        private readonly OldComponentFileNameConverter _oldComponentFileNameConverter = new OldComponentFileNameConverter();

        public RenameComponentFileAsOldProcessor(IIndexFileNameIfNeededService indexFileNameIfNeeded,
            ICommandAsyncEnumeratorProcessor<ReformatBinaryFormatComponentsCommand, ReformatBinaryFormatComponentsResult> next)
        {
            _indexFileNameIfNeeded = indexFileNameIfNeeded;
            _next = next;
        }

        public async Task Handle(ReformatBinaryFormatComponentsCommand command, CancellationToken token = default)
        {
            await foreach (var result in _next.Handle(command, token))
            {
                var oldFileName = result.OldComponentFileName;
                // "a.tpl" becomes "a (old).tpl" beside it, indexed when that name is taken.
                var markedFileName = _indexFileNameIfNeeded.Index(Path.Combine(Path.GetDirectoryName(oldFileName) ?? string.Empty,
                    _oldComponentFileNameConverter.Add(oldFileName)));
                File.Move(oldFileName, markedFileName);
            }
        }
    }
}
