/*
 * Polled through Update, ThreadSession raises OperationCompleted once, the first time its
 * IAsyncResult reports completion. It passes that same result along so a handler can finish the
 * operation.
 */
using System;
using Microsoft.Xna.Framework;

namespace FENVOLOR
{
    public class OperationCompletedEventArgs : EventArgs
    {
        public IAsyncResult AsyncResult { get; private set; }

        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            AsyncResult = asyncResult;
        }
    }

    public class ThreadSession
    {
        IAsyncResult asyncResult;
        bool hasCompleted = false;

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        public ThreadSession(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }

        public void Update(Game game)
        {
            if (!hasCompleted && asyncResult.IsCompleted)
            {
                // Set before the event so a handler that calls Update again cannot raise it twice.
                hasCompleted = true;

                if (OperationCompleted != null)
                    OperationCompleted(this, new OperationCompletedEventArgs(asyncResult));
            }
        }
    }
}
