/*
 * Handle given to one subscriber. Disposing it removes that observer from the shared list passed
 * in, so the owner's own list changes directly.
 */
using System;
using System.Collections.Generic;

namespace MIVOVEX.ML.BackgroundSysTray.Observer
{
    internal class Unsubscriber<TSubscriberInfo> : IDisposable
    {
        private bool isDisposed = false;

        internal Unsubscriber(List<IObserver<TSubscriberInfo>> observers, IObserver<TSubscriberInfo> observer)
        {
            this._observers = observers;
            this._observer = observer;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose returns here and touches nothing.
            if (isDisposed)
            {
                return;
            }
            // List.Remove deletes only the first match, so an observer added twice remains
            // subscribed once.
            if (disposing && _observers.Contains(_observer))
            {
                _observers.Remove(_observer);
            }
            isDisposed = true;
        }

        private List<IObserver<TSubscriberInfo>> _observers;
        private IObserver<TSubscriberInfo> _observer;
    }
}
