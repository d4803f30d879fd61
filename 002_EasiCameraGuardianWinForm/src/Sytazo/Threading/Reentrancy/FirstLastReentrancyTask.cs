/*
 * Wraps an async delegate so that overlapping calls collapse. While a run is in progress, new
 * arguments are stacked, and when it ends only the newest one runs. Every caller from that gap
 * shares the result of that one run. Two completion sources hold the outcome of the current run
 * and of the run after it, and each finished run completes the first and promotes the second. One
 * lock guards the running flag, the stack and both sources.
 */
namespace Sytazo.Threading.Reentrancy
{
    using System.Threading.Tasks;
    using System;
    using System.Collections.Concurrent;

    /// <summary>
    /// 只取相邻的第一个与最后一个执行
    /// </summary>
    /// <typeparam name="TParameter"></typeparam>
    internal sealed class FirstLastReentrancyTask<TParameter, TReturn> : ReentrancyTask<TParameter, TReturn>
    {
        #region 字段

        /// <summary>
        /// 执行状态
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// 执行中的参数
        /// </summary>
        private TParameter _runningTaskParamater;

        #endregion

        #region 属性
        #region 线程锁
        /// <summary>
        /// Monitor locks are reentrant, so ExecuteCoreAsync, CompleteAndContinue and ContinueTask
        /// can take this lock again on a thread that already holds it without blocking.
        /// </summary>
        private readonly object _locker = new object();
        #endregion

        #region 参数栈
        /// <summary>
        /// 参数
        /// </summary>
        private readonly ConcurrentStack<TParameter> _paramaterStack = new ConcurrentStack<TParameter>();
        #endregion

        #region 执行中绑定的方法
        /// <summary>
        /// 正在执行的任务
        /// </summary>
        private TaskCompletionSource<TReturn> _runningSource = new TaskCompletionSource<TReturn>();
        #endregion

        #region 下一次将执行的法绑定的方法
        /// <summary>
        /// 下一次将执行的任务
        /// </summary>
        private TaskCompletionSource<TReturn> _nextSource = new TaskCompletionSource<TReturn>();
        #endregion
        #endregion

        #region 构造函数
        #region Reentrancy(Func<T, Task<TReturn>> task)
        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="task"></param>
        public FirstLastReentrancyTask(Func<TParameter, Task<TReturn>> task)
            : base(task)
        {
        }
        #endregion
        #endregion

        #region 方法

        #region 公开
        #region InvokeAsync(T parameter)
        /// <summary>
        /// 可重入执行方法
        /// </summary>
        /// <param name="arg">参数</param>
        /// <returns></returns>
        public override Task<TReturn> InvokeAsync(TParameter arg)
        {
            lock (_locker)
            {
                this._paramaterStack.Push(arg);

                if (this._isRunning == false)
                {
                    // Called while this lock is held. ExecuteCoreAsync runs synchronously up to
                    // its await, so the running flag is set and the delegate's synchronous part
                    // has run before the lock is released.
                    this.ExecuteCoreAsync();
                    return this._runningSource.Task;
                }
                else
                {
                    // Example: calls with B, C and D arrive while A runs. All three get this task,
                    // and after A finishes only D runs, so B, C and D all receive D's result.
                    return this._nextSource.Task;
                }
            }
        }
        #endregion
        #endregion

        #region 私有
        #region ExecuteCoreAsync()
        /// <summary>
        /// Async void; the wrapped task's result or fault is passed to the current source,
        /// and ContinueWith runs ContinueTask whether the task faulted or not.
        /// </summary>
        private async void ExecuteCoreAsync()
        {
            lock (this._locker)
            {
                if (this._paramaterStack.IsEmpty)
                {
                    this._isRunning = false;
                    this._runningSource.SetResult(default(TReturn));
                    this._runningSource = this._nextSource;
                    this._nextSource = new TaskCompletionSource<TReturn>();
                    return;
                }
                else
                {
                    // The stack's top is the newest argument. Clearing drops the older ones, so
                    // they are never run.
                    this._paramaterStack.TryPop(out _runningTaskParamater);
                    this._paramaterStack.Clear();
                }

            }


            lock (this._locker)
            {
                this._isRunning = true;
            }

            // Whenever the run finishes, whatever its final state, its outcome goes to the current
            // source, and ContinueTask then decides whether another run follows.
            await this.RunCore(this._runningTaskParamater).ContinueWith(async task =>
            {
                await this.CompleteAndContinue(task);
            });
        }
        #endregion

        #region ContinueTask()
        /// <summary>
        /// Completes the current source with the default value unless the run's outcome already did,
        /// then promotes the next source so waiting callers are released.
        /// </summary>
        private Task ContinueTask()
        {
            lock (this._locker)
            {
                // This does nothing when CompleteAndContinue has already completed this source
                // from the run's outcome.
                this._runningSource.TrySetResult(default(TReturn));
                // Callers that arrived during the finished run now wait on the source that the
                // next run will complete.
                this._runningSource = this._nextSource;
                this._nextSource = new TaskCompletionSource<TReturn>();

                if (this._paramaterStack.IsEmpty == false)
                {
                    this._paramaterStack.TryPop(out _runningTaskParamater);
                    this._paramaterStack.Clear();
                    // This chains the same completion step, so runs repeat until the stack is
                    // found empty here. The delegate's synchronous part runs while the lock is
                    // held.
                    return this.RunCore(this._runningTaskParamater).ContinueWith(async task => await this.CompleteAndContinue(task));
                }

                // Cleared inside the lock, after the chain has found no pending argument.
                this._isRunning = false;
            }

            return new TaskCompletionSource<TReturn>(default(TReturn)).Task;
        }
        #endregion

        private Task CompleteAndContinue(Task task)
        {
            lock (this._locker)
            {
                var typed = task as Task<TReturn>;
                // A fault passes on all inner exceptions and a cancellation is passed on as a
                // cancellation, so callers see the delegate's own outcome.
                if (task.IsFaulted)
                    this._runningSource.TrySetException(task.Exception.InnerExceptions);
                else if (task.IsCanceled)
                    this._runningSource.TrySetCanceled();
                else
                    this._runningSource.TrySetResult(typed != null ? typed.Result : default(TReturn));
                return this.ContinueTask();
            }
        }

        #endregion

        #endregion
    }
}
