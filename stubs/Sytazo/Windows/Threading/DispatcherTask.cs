// Stand-in for the maker's Sytazo.Windows.Threading.DispatcherTask: runs an action once after a delay,
// on the caller's synchronization context (the UI thread) when it has one.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.Windows.Threading
{
    public static class DispatcherTask
    {
        public static void Start(double milliseconds, Action action)
        {
            var context = SynchronizationContext.Current;
            Task.Delay(TimeSpan.FromMilliseconds(milliseconds)).ContinueWith(_ =>
            {
                if (context != null)
                {
                    context.Post(s => action(), null);
                }
                else
                {
                    action();
                }
            });
        }
    }
}
