// Stand-in for the maker's task helper, which its callers reach through System.Threading.Tasks alone.
namespace System.Threading.Tasks
{
    public static class TaskExtension
    {
        /// <summary>
        /// Awaits the task and, when it fails, throws its whole <see cref="AggregateException"/> rather than
        /// the first inner exception that a plain await would throw; a cancelled task throws its cancellation wrapped alike.
        /// </summary>
        public static async Task WithAggregatedExceptions(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                throw task.Exception ?? new AggregateException(e);
            }
        }

        /// <inheritdoc cref="WithAggregatedExceptions(Task)"/>
        public static async Task<T> WithAggregatedExceptions<T>(this Task<T> task)
        {
            try
            {
                return await task;
            }
            catch (Exception e)
            {
                throw task.Exception ?? new AggregateException(e);
            }
        }
    }
}
