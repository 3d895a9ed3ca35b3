// Stand-in for the maker's command and validation contracts (Owen.ExternalInterfaces).
namespace Owen.ExternalInterfaces
{
    /// <summary>An action that runs on demand.</summary>
    public interface ICommand
    {
        void Execute();
    }

    /// <summary>An action that runs on demand with an argument.</summary>
    public interface ICommand<in T>
    {
        void Execute(T parameter);
    }

    /// <summary>Outcome of a check: whether it passed, and the message that says why not.</summary>
    public class ValidationResult
    {
        public ValidationResult(bool isSuccessful, string message)
        {
            IsSuccessful = isSuccessful;
            Message = message;
        }

        /// <summary>The result of a check that passed.</summary>
        public static ValidationResult Success { get; } = new ValidationResult(true, null);

        public bool IsSuccessful { get; }

        public string Message { get; }
    }

    /// <summary>Outcome of a check of an input, with the value the input was converted to.</summary>
    public class ValidationResultWithCorrectValue : ValidationResult
    {
        public ValidationResultWithCorrectValue(bool isSuccessful, object correctValue, string message)
            : base(isSuccessful, message)
        {
            CorrectValue = correctValue;
        }

        public object CorrectValue { get; }
    }
}
