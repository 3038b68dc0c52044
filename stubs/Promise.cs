// Stand-in for the RSG promise library, which no registry here serves; the BCL's tasks do the work.
using System;
using System.Threading.Tasks;

namespace RSG
{
    public interface IPromise<T>
    {
        IPromise<T> Then(Action<T> onResolved);
        IPromise<T> Catch(Action<Exception> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        private readonly Task<T> task;

        public Promise(Task<T> task)
        {
            this.task = task;
        }

        // A rejection, or an exception from onResolved, rejects the returned promise.
        public IPromise<T> Then(Action<T> onResolved)
        {
            return new Promise<T>(task.ContinueWith(done =>
            {
                T value = done.GetAwaiter().GetResult();
                onResolved(value);
                return value;
            }));
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            task.ContinueWith(done => onRejected(done.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
            return this;
        }
    }
}
