/*
 * Pool of copies of a GameObject or of one of its components. Free copies wait inactive under a
 * holder object, named by the pool, that survives scene loads. borrow reuses a free copy or creates
 * one, and activates it; release deactivates the copy, puts it back under the holder and resets it.
 */
using System;
using System.Collections.Generic;
using Smooth.Dispose;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Utils {
	public class GameObjectPool<A> where A : Object {
		readonly Transform holder;
		readonly Fn<A> create;
		readonly Act<A> reset, onBorrow;
		readonly Stack<A> free = new Stack<A>();

		public GameObjectPool(string name, Fn<A> create, Act<A> reset, Act<A> onBorrow) {
			var go = new GameObject(name);
			Object.DontDestroyOnLoad(go);
			holder = go.transform;
			this.create = create;
			this.reset = reset;
			this.onBorrow = onBorrow;
		}

		static GameObject gameObjectOf(A a) {
			return a as GameObject ?? (a as Component).gameObject;
		}

		public A borrow() {
			A a;
			if (free.Count > 0) a = free.Pop();
			else {
				a = create();
				gameObjectOf(a).transform.SetParent(holder, false);
			}
			gameObjectOf(a).SetActive(true);
			onBorrow(a);
			return a;
		}

		public void release(A a) {
			var go = gameObjectOf(a);
			go.SetActive(false);
			go.transform.SetParent(holder, false);
			reset(a);
			free.Push(a);
		}

		public Disposable<A> BorrowDisposable() {
			return Disposable<A>.Borrow(borrow(), release);
		}
	}
}
