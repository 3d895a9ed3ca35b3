// Stand-in for the maker's general helpers (Owen.General): expression, byte, cancellation and task extensions.
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Owen.General
{
    public static class ExtensionMethods
    {
        /// <summary>Name of the property or field that the expression reads, e.g. <c>() => x.Name</c> gives "Name".</summary>
        public static string GetPropertyName<T>(this Expression<Func<T>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return body is MemberExpression member
                ? member.Member.Name
                : throw new ArgumentException("The expression does not read a member.", nameof(expression));
        }

        /// <summary>The bytes cut or padded with zeros at the end to exactly <paramref name="count"/> bytes.</summary>
        public static IEnumerable<byte> ComplementBytes(this IEnumerable<byte> bytes, int count)
        {
            return bytes.Take(count).Concat(Enumerable.Repeat((byte)0, count)).Take(count);
        }

        /// <summary>
        /// The innermost exception of the first inner exception, e.g. the error a failed task threw; the aggregate's own base
        /// exception when it holds none.
        /// </summary>
        public static Exception GetBaseInnerException(this AggregateException exception)
        {
            return exception.InnerExceptions.Count > 0 ? exception.InnerExceptions[0].GetBaseException() : exception.GetBaseException();
        }

        /// <summary>Requests cancellation; a source that was already disposed is left alone.</summary>
        public static void TryCancel(this CancellationTokenSource source)
        {
            try
            {
                source.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }

    public static class TaskExtensions
    {
        /// <summary>Completes the source with the result and returns its task.</summary>
        public static Task<T> GetCompletedTask<T>(this TaskCompletionSource<T> source, T result)
        {
            source.SetResult(result);
            return source.Task;
        }

        public static Task WhenAll(this TaskFactory factory, params Task[] tasks) => Task.WhenAll(tasks);

        public static Task WhenAll(this TaskFactory factory, IEnumerable<Task> tasks) => Task.WhenAll(tasks);

        public static Task<Task> WhenAny(this TaskFactory factory, params Task[] tasks) => Task.WhenAny(tasks);

        public static Task<Task> WhenAny(this TaskFactory factory, IEnumerable<Task> tasks) => Task.WhenAny(tasks);
    }
}
