// Stand-in for the maker's command bus (CommandProcessor): commands, their results and the processors that answer them.
namespace CommandProcessor
{
    /// <summary>
    /// A request sent through the bus to a processor.
    /// </summary>
    public abstract class Command
    {
    }

    /// <summary>
    /// What a processor answers to a command.
    /// </summary>
    public abstract class CommandResult
    {
    }

    /// <summary>
    /// The command was carried out and there is nothing to hand back.
    /// </summary>
    public class SuccessfulResult : CommandResult
    {
        /// <summary>
        /// The one shared instance.
        /// </summary>
        public static SuccessfulResult Instance { get; } = new SuccessfulResult();

        protected SuccessfulResult()
        {
        }
    }

    /// <summary>
    /// The command was carried out and the sender should show the message.
    /// </summary>
    public class SuccessfulWithMessageResult : SuccessfulResult
    {
        public string Message { get; }

        public SuccessfulWithMessageResult(string message)
        {
            Message = message;
        }
    }

    /// <summary>
    /// The command failed with the exception.
    /// </summary>
    public class ErrorResult : CommandResult
    {
        public Exception Exception { get; }

        public ErrorResult(Exception exception)
        {
            Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        }
    }

    /// <summary>
    /// Helpers for reading a result on the sender's side.
    /// </summary>
    public static class CommandResultExtensions
    {
        /// <summary>
        /// Throws <see cref="ContractException"/> wrapping the error when the result is an <see cref="ErrorResult"/>; else hands the result on.
        /// </summary>
        public static CommandResult ThrowIfCommandExecutedWithException(this CommandResult result)
        {
            if (result is ErrorResult error)
                throw new ContractException(error.Exception);
            return result;
        }

        /// <summary>
        /// The result as the type the sender expects; any other result breaks the contract.
        /// </summary>
        public static T As<T>(this CommandResult result) where T : CommandResult
        {
            return result as T ?? throw new ContractException(
                new InvalidCastException($"Expected {typeof(T).Name}, got {result?.GetType().Name ?? "null"}."));
        }
    }

    /// <summary>
    /// Answers commands.
    /// </summary>
    public interface ICommandProcessor
    {
        CommandResult Handle(Command command);
    }

    /// <summary>
    /// A link of a chain of processors: a command that this one does not handle goes on to the next.
    /// </summary>
    public abstract class BaseCommandProcessor : ICommandProcessor
    {
        private readonly BaseCommandProcessor _next;

        protected BaseCommandProcessor(BaseCommandProcessor next)
        {
            _next = next;
        }

        /// <summary>
        /// Handles the command here or, when it throws <see cref="UnhandledCommandException"/>, in the next link.
        /// A failure while handling comes back as an <see cref="ErrorResult"/>; a command that no link handles throws.
        /// </summary>
        public CommandResult Handle(Command command)
        {
            try
            {
                return HandleCommand(command);
            }
            catch (UnhandledCommandException) when (_next != null)
            {
                return _next.Handle(command);
            }
            catch (UnhandledCommandException)
            {
                throw;
            }
            catch (Exception exception)
            {
                return new ErrorResult(exception);
            }
        }

        /// <summary>
        /// Handles the command, or throws <see cref="UnhandledCommandException"/> for one of a type this link does not know.
        /// </summary>
        protected abstract CommandResult HandleCommand(Command command);
    }

    /// <summary>
    /// No processor handles the command.
    /// </summary>
    public class UnhandledCommandException : Exception
    {
        public Command Command { get; }

        public UnhandledCommandException(Command command)
            : base($"The command {command?.GetType().Name} is not handled.")
        {
            Command = command;
        }
    }

    /// <summary>
    /// The other side of the bus answered with an error or with a result of the wrong kind.
    /// </summary>
    public class ContractException : Exception
    {
        public ContractException(Exception innerException)
            : base(innerException?.Message, innerException)
        {
        }
    }
}
