// Stand-in for the UniRx library: Subject, Subscribe and ObserveOnMainThread, the members the scripts call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            IObserver<T>[] now;
            lock (observers) now = observers.ToArray();
            foreach (IObserver<T> o in now) o.OnNext(value);
        }

        /// <summary>
        /// OnError does nothing in this stub. In UniRx, a Subject passes the error on to every
        /// subscriber and then stops accepting values.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        /// <summary>
        /// OnCompleted does nothing in this stub. In UniRx, a Subject completes each subscriber,
        /// and values sent after that are dropped.
        /// </summary>
        public void OnCompleted()
        {
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            lock (observers) observers.Add(observer);
            return new Unsubscriber(() => { lock (observers) observers.Remove(observer); });
        }
    }

    public static class Observable
    {
        /// <summary>A subscriber that throws is detached, as in the library.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            var observer = new Observer<T>(onNext);
            return observer.subscription = source.Subscribe(observer);
        }

        /// <summary>Values reach the subscribers on the engine's next frame, on the engine's thread.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
        {
            MainThreadDispatcher.Ensure();
            return new MainThreadObservable<T>(source);
        }

        private class MainThreadObservable<T> : IObservable<T>
        {
            private readonly IObservable<T> source;

            public MainThreadObservable(IObservable<T> source)
            {
                this.source = source;
            }

            public IDisposable Subscribe(IObserver<T> observer) =>
                source.Subscribe(new Observer<T>(v => MainThreadDispatcher.Post(() => observer.OnNext(v))));
        }
    }

    internal class Observer<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        internal IDisposable subscription;

        public Observer(Action<T> onNext)
        {
            this.onNext = onNext;
        }

        public void OnNext(T value)
        {
            try
            {
                onNext(value);
            }
            catch (Exception)
            {
                subscription?.Dispose();
                throw;
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }

    internal class Unsubscriber : IDisposable
    {
        private readonly Action dispose;

        public Unsubscriber(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose() => dispose();
    }

    public class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        internal static void Ensure()
        {
            if (instance != null) return;
            queue.Clear();
            instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
        }

        internal static void Post(Action action) => queue.Enqueue(action);

        private void Update()
        {
            int n = queue.Count;
            while (n-- > 0 && queue.TryDequeue(out Action action)) action();
        }
    }
}
