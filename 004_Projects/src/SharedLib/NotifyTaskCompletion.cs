using System.Threading.Tasks;

namespace SharedLib
{
    /// <summary>
    /// Binds to the result of a task: raises property changes when the task completes.
    /// </summary>
    public sealed class NotifyTaskCompletion<TResult> : PropertyChangedBase
    {
        public NotifyTaskCompletion(Task<TResult> task)
        {
            Task = task;
            if (!task.IsCompleted)
                _ = WatchTaskAsync(task);
        }

        public Task<TResult> Task { get; }

        public TResult Result => IsSuccessfullyCompleted ? Task.Result : default(TResult);

        public bool IsCompleted => Task.IsCompleted;

        public bool IsSuccessfullyCompleted => Task.Status == TaskStatus.RanToCompletion;

        private async Task WatchTaskAsync(Task task)
        {
            try
            {
                await task;
            }
            catch
            {
                // The task's fault stays in Task; the result is then the default.
            }

            RaisePropertyChanged(nameof(IsCompleted));
            RaisePropertyChanged(nameof(IsSuccessfullyCompleted));
            RaisePropertyChanged(nameof(Result));
        }
    }
}
