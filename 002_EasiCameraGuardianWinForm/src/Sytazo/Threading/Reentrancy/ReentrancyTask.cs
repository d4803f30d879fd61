/*
 * Base for wrappers that decide when, and with which argument, a stored async delegate runs.
 * Subclasses implement InvokeAsync and start the delegate through RunCore.
 */
namespace Sytazo.Threading.Reentrancy
{
    using System;
    using System.Threading.Tasks;

    public abstract class ReentrancyTask<TParameter, TReturn>
    {
        public abstract Task<TReturn> InvokeAsync(TParameter arg);

        protected Func<TParameter, Task<TReturn>> WorkingTask { get; }

        protected ReentrancyTask(Func<TParameter, Task<TReturn>> task)
        {
            // A null delegate is rejected here, so RunCore never needs its own check.
            this.WorkingTask = task ?? throw new ArgumentNullException(nameof(task));
        }

        /// <summary>
        /// 开始执行包含的任务
        /// </summary>
        /// <param name="arg">参数</param>
        protected Task<TReturn> RunCore(TParameter arg)
        {
            return this.WorkingTask(arg);
        }
    }
}
