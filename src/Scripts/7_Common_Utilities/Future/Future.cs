/*
 * Runs a function once on a thread-pool thread and hands its result to whoever reads Value. The
 * constructor queues Worker. Worker stores either the return value or the thrown exception, then
 * sets IsDone and signals the wait handle if a reader has already created one. Value blocks until
 * the work has finished, then either returns the result or rethrows the stored exception.
 */
using System;
using System.Threading;

namespace TaltaTix.Utilities {

    /// <summary>
    /// Helper class for calling a function in another thread, and get its
    /// result when it is needed.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Future<T> : IDisposable {

        private readonly Func<T> func;
        private Exception except;
        private T value;
        private ManualResetEvent mre;

        public Future(Func<T> func) {
            this.func = func;
            ThreadPool.QueueUserWorkItem(Worker);
        }

        public bool IsDone { get; private set; }

        public T Value {
            get {
                if (IsDone == false) {
                    var ev = new ManualResetEvent(false);
                    // Only the first waiting reader's event is installed; any other reader closes
                    // its own event and waits on the winner's.
                    var current = Interlocked.CompareExchange(ref mre, ev, null);
                    if (current != null) {
                        ev.Close();
                        ev = current;
                    }
                    // The barrier and second check cover the worker finishing before mre was
                    // installed, which would leave nobody to call Set.
                    Thread.MemoryBarrier();
                    if (IsDone == false) {
                        ev.WaitOne();
                    }
                }

                if (except != null)
                    throw except;

                return value;
            }
        }

        public void Dispose() {
            if (mre != null) {
                mre.Close();
                mre = null;
            }
        }

        private void Worker(object obj) {
            try {
                value = func();
            }
            catch (Exception e) {
                except = e;
            }
            finally {
                IsDone = true;
                Thread.MemoryBarrier();
                if (mre != null) {
                    mre.Set();
                }
            }
        }
    }
}
