// Stand-in for the Smooth.Foundations plugin's pools (Smooth.Pools) and pooled disposables (Smooth.Dispose):
// released values are reset and handed out again.
using System;
using System.Collections.Generic;

namespace Smooth.Pools
{
	public class Pool<T>
	{
		readonly Stack<T> values = new Stack<T>();
		readonly Func<T> create;
		readonly Action<T> reset;

		public Pool(Func<T> create, Action<T> reset) { this.create = create; this.reset = reset; }

		public T Borrow() {
			lock (values) { if (values.Count > 0) return values.Pop(); }
			return create();
		}
		public void Release(T value) { reset(value); lock (values) values.Push(value); }
	}

	public static class ListPool<T>
	{
		static readonly Pool<List<T>> instance = new Pool<List<T>>(() => new List<T>(), l => l.Clear());
		public static Pool<List<T>> Instance { get { return instance; } }
	}
}

namespace Smooth.Dispose
{
	public class Disposable<T> : IDisposable
	{
		static readonly Pools.Pool<Disposable<T>> pool = new Pools.Pool<Disposable<T>>(() => new Disposable<T>(), d => { d.value = default(T); d.dispose = null; });
		public T value;
		Action<T> dispose;

		Disposable() { }

		// Wraps value; Dispose hands it to dispose and the wrapper back to its pool.
		public static Disposable<T> Borrow(T value, Action<T> dispose) {
			var d = pool.Borrow();
			d.value = value;
			d.dispose = dispose;
			return d;
		}

		public void Dispose() {
			if (dispose == null) return;
			dispose(value);
			pool.Release(this);
		}
	}
}
