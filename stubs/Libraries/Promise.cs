// Stands in for the RSG promise library (namespace RSG), with only the shapes src/ calls.
// Resolution is synchronous: handlers run inside Resolve/Reject, or at once when attached to a
// promise that is already settled.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace RSG
{
    public interface IPromise
    {
        /// <summary>onRejected sees a rejection, which is then passed on to the returned promise.</summary>
        IPromise Then(Action onResolved, Action<Exception> onRejected = null);
        /// <summary>
        /// Unlike RSG, whose overloads of this kind also take an optional onRejected, these take
        /// none; a rejection goes straight on to the returned promise.
        /// </summary>
        IPromise Then(Func<IPromise> onResolved);
        IPromise<T> Then<T>(Func<IPromise<T>> onResolved);
        /// <summary>Ends a chain; without onRejected a rejection is rethrown.</summary>
        void Done(Action onResolved, Action<Exception> onRejected = null);
    }

    public interface IPromise<T>
    {
        /// <summary>Passes the same value (or the same rejection, after onRejected) on.</summary>
        IPromise<T> Then(Action<T> onResolved, Action<Exception> onRejected = null);
        IPromise Then(Func<T, IPromise> onResolved);
        IPromise<TNext> Then<TNext>(Func<T, IPromise<TNext>> onResolved);
        /// <summary>Ends a chain; without onRejected a rejection is rethrown.</summary>
        void Done(Action<T> onResolved, Action<Exception> onRejected = null);
    }

    /// <summary>The settling and handler list shared by Promise and Promise&lt;T&gt;.</summary>
    public abstract class PromiseBase
    {
        private bool _settled;
        private Exception _error;
        private List<Action> _handlers = new List<Action>();

        public void Reject(Exception exception)
        {
            Settle(exception);
        }

        protected void Settle(Exception error)
        {
            if (_settled)
            {
                // A second Resolve or Reject throws InvalidOperationException here, where RSG
                // throws its own PromiseStateException.
                throw new InvalidOperationException("The promise is already settled.");
            }
            _settled = true;
            _error = error;
            var handlers = _handlers;
            _handlers = null;
            foreach (var handler in handlers)
            {
                handler();
            }
        }

        /// <summary>Runs onResolved or onRejected once settled, at once if already settled.</summary>
        protected void OnSettled(Action onResolved, Action<Exception> onRejected)
        {
            Action handler = () =>
            {
                if (_error == null) onResolved(); else onRejected(_error);
            };
            if (_settled) handler(); else _handlers.Add(handler);
        }

        /// <summary>Runs a step; if it throws, next is rejected with that exception.</summary>
        protected static bool TryStep(Action step, PromiseBase next)
        {
            try
            {
                step();
                return true;
            }
            catch (Exception exception)
            {
                next.Reject(exception);
                return false;
            }
        }

        protected static void Rethrow(Exception exception)
        {
            ExceptionDispatchInfo.Throw(exception);
        }
    }

    public class Promise : PromiseBase, IPromise
    {
        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception exception)
        {
            var promise = new Promise();
            promise.Reject(exception);
            return promise;
        }

        public void Resolve()
        {
            Settle(null);
        }

        public IPromise Then(Action onResolved, Action<Exception> onRejected = null)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                if (TryStep(onResolved, next)) next.Resolve();
            }, exception =>
            {
                onRejected?.Invoke(exception);
                next.Reject(exception);
            });
            return next;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                IPromise inner = null;
                if (TryStep(() => inner = onResolved(), next)) inner.Done(next.Resolve, next.Reject);
            }, next.Reject);
            return next;
        }

        public IPromise<T> Then<T>(Func<IPromise<T>> onResolved)
        {
            var next = new Promise<T>();
            OnSettled(() =>
            {
                IPromise<T> inner = null;
                if (TryStep(() => inner = onResolved(), next)) inner.Done(next.Resolve, next.Reject);
            }, next.Reject);
            return next;
        }

        public void Done(Action onResolved, Action<Exception> onRejected = null)
        {
            // Without onRejected, a rejection is thrown again from the call that settles this
            // promise, or from Done itself when the promise is already settled. RSG's Done instead
            // hands an unhandled rejection to the Promise.UnhandledException event and does not
            // throw it.
            OnSettled(onResolved, onRejected ?? Rethrow);
        }
    }

    public class Promise<T> : PromiseBase, IPromise<T>
    {
        private T _value;

        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public void Resolve(T value)
        {
            _value = value;
            Settle(null);
        }

        public IPromise<T> Then(Action<T> onResolved, Action<Exception> onRejected = null)
        {
            var next = new Promise<T>();
            OnSettled(() =>
            {
                if (TryStep(() => onResolved(_value), next)) next.Resolve(_value);
            }, exception =>
            {
                onRejected?.Invoke(exception);
                next.Reject(exception);
            });
            return next;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            var next = new Promise();
            OnSettled(() =>
            {
                IPromise inner = null;
                if (TryStep(() => inner = onResolved(_value), next)) inner.Done(next.Resolve, next.Reject);
            }, next.Reject);
            return next;
        }

        public IPromise<TNext> Then<TNext>(Func<T, IPromise<TNext>> onResolved)
        {
            var next = new Promise<TNext>();
            OnSettled(() =>
            {
                IPromise<TNext> inner = null;
                if (TryStep(() => inner = onResolved(_value), next)) inner.Done(next.Resolve, next.Reject);
            }, next.Reject);
            return next;
        }

        public void Done(Action<T> onResolved, Action<Exception> onRejected = null)
        {
            // As in the non-generic Done, a rejection with no onRejected is thrown here, not
            // passed to RSG's UnhandledException event.
            OnSettled(() => onResolved(_value), onRejected ?? Rethrow);
        }
    }
}
