// Stand-in for the maker's general helpers (Owen.General): expression, enum, byte, exception, culture, cancellation, folder and task extensions.
using System.Globalization;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Owen.General
{
    public static class ExtensionMethods
    {
        /// <summary>The display name of an enum value: its description, else its display name, else its name.</summary>
        public static string ToDisplayName(this Enum value) => Owen.ExternalInterfaces.EnumTypeConverter.GetDisplayName(value);

        /// <summary>Runs the action on the item.</summary>
        public static void Do<T>(this T item, Action<T> action) => action(item);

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

        /// <summary>The first inner exception at its root: what actually went wrong inside the aggregate.</summary>
        public static Exception GetBaseInnerException(this AggregateException exception)
        {
            return exception.InnerException?.GetBaseException() ?? exception;
        }

        /// <summary>
        /// Makes the culture the default of every thread that starts later, as setting it on the current thread alone does not.
        /// </summary>
        public static void SetDefaultCultureForAllThreads(this Thread thread, CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        /// <summary>True when the other version (text such as "2.5.1.0") is newer in its major or minor number; an empty text is none.</summary>
        public static bool IsLessByMajorMinor(this Version version, string other)
        {
            return Version.TryParse(other, out var newer) &&
                   (version.Major < newer.Major || version.Major == newer.Major && version.Minor < newer.Minor);
        }

        /// <summary>True when the other version has the same major and minor numbers and a newer build or revision.</summary>
        public static bool IsLessByBuildRevision(this Version version, string other)
        {
            return Version.TryParse(other, out var newer) && version.Major == newer.Major && version.Minor == newer.Minor &&
                   (version.Build < newer.Build || version.Build == newer.Build && version.Revision < newer.Revision);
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

        /// <summary>
        /// Copies the folder's files to <paramref name="destination"/>, made if missing, replacing files of the same
        /// name; with <paramref name="copySubDirectories"/> its sub-folders are copied the same way.
        /// </summary>
        public static void DirectoryCopy(this DirectoryInfo source, string destination, bool copySubDirectories)
        {
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException(source.FullName);
            }
            Directory.CreateDirectory(destination);
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destination, file.Name), true);
            }
            if (!copySubDirectories)
            {
                return;
            }
            foreach (var directory in source.GetDirectories())
            {
                directory.DirectoryCopy(Path.Combine(destination, directory.Name), true);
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

        /// <summary>
        /// Hands a failure of the task to the handler, on the caller's synchronization context (the UI thread) where there is one.
        /// A cancellation is no failure, also where it was awaited as an aggregate (WithAggregatedExceptions).
        /// </summary>
        public static Task HandleException(this Task task, Action<Exception> handler)
        {
            var scheduler = SynchronizationContext.Current != null
                ? TaskScheduler.FromCurrentSynchronizationContext()
                : TaskScheduler.Current;
            return task.ContinueWith(t => { if (t.Exception.GetBaseException() is not OperationCanceledException) handler(t.Exception); },
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, scheduler);
        }

        /// <summary>Completes the source with the default result after the delay, or cancels it when the token is cancelled first; returns its task.</summary>
        public static Task<T> Delay<T>(this TaskCompletionSource<T> source, int millisecondsDelay, CancellationToken cancellationToken)
        {
            Task.Delay(millisecondsDelay, cancellationToken).ContinueWith(t =>
            {
                if (t.IsCanceled)
                {
                    source.TrySetCanceled();
                }
                else
                {
                    source.TrySetResult(default);
                }
            }, TaskScheduler.Default);
            return source.Task;
        }

        public static Task WhenAll(this TaskFactory factory, params Task[] tasks) => Task.WhenAll(tasks);

        public static Task WhenAll(this TaskFactory factory, IEnumerable<Task> tasks) => Task.WhenAll(tasks);

        public static Task<Task> WhenAny(this TaskFactory factory, params Task[] tasks) => Task.WhenAny(tasks);

        public static Task<Task> WhenAny(this TaskFactory factory, IEnumerable<Task> tasks) => Task.WhenAny(tasks);
    }
}
