/*
 * Splits command-line arguments into switch names and a file name, then queues UI actions that
 * depend on them. An argument whose first character is '/' or '-' becomes a switch with those
 * leading characters removed. The first argument without such a prefix becomes the file name.
 * Callers register actions through the Add methods, and ExecuteLoadedUiCommands then awaits them
 * one after another in the order they were added. The pipe switch must have the form "pipe:name",
 * and PipeLineCommand passes that name to a callback.
 */
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Helper
{
    public sealed class CommandLineParser
    {
        private const string InfoArgumentName = "info";
        private const string PipeArgumentName = "pipe";
        private const string TestUpdaterArgumentName = "testupdater";
        private const string HideArgumentName = "hide";

        /// <summary>
        /// Switch names without their prefix characters; non-switch arguments are not kept here.
        /// </summary>
        private readonly List<string> _commands;
        private readonly List<IAsyncCommand> _loadedUiCommands;
        private string _fileName;

        internal string FileName => _fileName;

        public CommandLineParser(
            ICollection<string> args)
        {
            _loadedUiCommands = new List<IAsyncCommand>();
            if (args is null || args.Count == 0)
            {
                _commands = new List<string>();
                return;
            }
            _commands = new List<string>(
                args.Select(item =>
                {
                    // Only the first character is checked, so "a-b" is not a switch.
                    if (item.IndexOfAny(new[] { '/', '-' }, 0, 1) >= 0)
                    {
                        // All leading prefix characters are removed, so "--hide" and "/hide" both
                        // become "hide".
                        return item.TrimStart('/', '-');
                    }
                    else if (string.IsNullOrEmpty(_fileName))
                    {
                        _fileName = item;
                    }
                    // Null marks a non-switch argument so the Where filter removes it. The List
                    // constructor enumerates the sequence at once, so _fileName is already set
                    // when the constructor returns.
                    return null;
                }).Where(item => !(item is null)));
        }

        private IAsyncCommand CreatePipeLineCommand(Action<string> action)
        {
            // Takes the first switch that starts with "pipe", ignoring case.
            var pipeCommandValue = _commands.Find(
                item => item.StartsWith(PipeArgumentName,
                StringComparison.OrdinalIgnoreCase));

            if (string.IsNullOrEmpty(pipeCommandValue))
            {
                // AddPipeLineCommand always appends something, even when no pipe switch was given.
                return AsyncActionCommand.Empty;
            }
                        
            // "pipe:MyPipe" splits into two parts and yields the name "MyPipe". "pipe" or
            // "pipe:a:b" gives the wrong part count and throws, and "pipe:" yields an empty name
            // and throws.
            var splittedResult = pipeCommandValue.Split(':');
            if(splittedResult.Length != 2)
            {
                throw new ArgumentException(
                    Resources.InvalidCommandFormat);
            }
            var pipeName = splittedResult[1];
            if(string.IsNullOrEmpty(pipeName))
            {
                throw new ArgumentException(
                    Resources.InvalidCommandFormat);
            }
            return new PipeLineCommand(pipeName, action);
        }

        /// <summary>
        /// Prefix match, so any switch beginning with "testupdater" counts.
        /// </summary>
        internal bool IsTestUpdate()
        {
            return _commands.Any(
                item => item.StartsWith(TestUpdaterArgumentName, 
                StringComparison.OrdinalIgnoreCase));
        }

        internal bool IsHide()
        {
            return _commands.Any(
                item => item.StartsWith(HideArgumentName, 
                StringComparison.OrdinalIgnoreCase));
        }

        internal void AddInfoLineCommand(Func<Task> action)
        {
            // Unlike the other switches, "info" must match the whole switch name, ignoring case.
            if (_commands.Exists(item => string.Equals(item, InfoArgumentName,
            StringComparison.InvariantCultureIgnoreCase)))
            {
                _loadedUiCommands.Add(
                    new AsyncActionCommand(_ => action.Invoke()));
            }
        }

        internal void AddOpenFileCommand(Func<Task> action)
        {
            if (!string.IsNullOrEmpty(_fileName))
            {
                _loadedUiCommands.Add(new AsyncActionCommand(
                        _ => action.Invoke()));
            }
        }

        /// <summary>
        /// A malformed pipe switch throws here when the command is registered, not when the
        /// commands run.
        /// </summary>
        internal void AddPipeLineCommand(Action<string> action)
        {
            _loadedUiCommands.Add(
                CreatePipeLineCommand(action));
        }

        /// <summary>
        /// Each command is awaited before the next one starts, so the order of the Add calls is the
        /// order of execution.
        /// </summary>
        internal async Task ExecuteLoadedUiCommands()
        {
            foreach (var item in _loadedUiCommands)
            {
                await item.ExecuteAsync(CancellationToken.None)
                    .WithAggregatedExceptions();
            }
        }
    }

    internal sealed class PipeLineCommand :
        IAsyncCommand
    {
        private readonly string _pipeName;
        private readonly Action<string> _action;
        public PipeLineCommand(string pipeName, Action<string> action)
        {
            _pipeName = pipeName;
            _action = action;
        }

        public Task ExecuteAsync(CancellationToken token)
        {
            _action(_pipeName);
            // The callback runs synchronously, so an already completed task is returned.
            return Task.FromResult(false);
        }
    }
}
