/*
 * Event streams: an Observable sends each event to its current subscribers, in subscription
 * order; a Subject is one that anyone can push to. Derived streams (map, filter, join, onceEvery)
 * subscribe to their sources when they are made.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription {
    /// Stops further events to this subscriber.
    void unsubscribe();
  }

  public interface IObservable<A> {
    ISubscription subscribe(Act<A> onEvent);
    IObservable<B> map<B>(Fn<A, B> f);
    IObservable<A> filter(Fn<A, bool> predicate);
    /// Events of both streams.
    IObservable<A> join(IObservable<A> other);
    /// Lets an event through only when `seconds` of game time have passed since the last one
    /// let through.
    IObservable<A> onceEvery(float seconds);
    /// Completes with the first event.
    Future<A> toFuture();
  }

  public class Observable<A> : IObservable<A> {
    class Subscription : ISubscription {
      public readonly Act<A> onEvent;
      public bool active = true;
      readonly Observable<A> owner;

      public Subscription(Observable<A> owner, Act<A> onEvent) { this.owner = owner; this.onEvent = onEvent; }

      public void unsubscribe() {
        active = false;
        owner.subscriptions.Remove(this);
      }
    }

    readonly List<Subscription> subscriptions = new List<Subscription>();

    public virtual ISubscription subscribe(Act<A> onEvent) {
      var s = new Subscription(this, onEvent);
      subscriptions.Add(s);
      return s;
    }

    protected void submit(A a) {
      foreach (var s in subscriptions.ToArray())
        if (s.active) s.onEvent(a);
    }

    public IObservable<B> map<B>(Fn<A, B> f) {
      var s = new Subject<B>();
      subscribe(a => s.push(f(a)));
      return s;
    }

    public IObservable<A> filter(Fn<A, bool> predicate) {
      var s = new Subject<A>();
      subscribe(a => { if (predicate(a)) s.push(a); });
      return s;
    }

    public IObservable<A> join(IObservable<A> other) {
      var s = new Subject<A>();
      subscribe(s.push);
      other.subscribe(s.push);
      return s;
    }

    public IObservable<A> onceEvery(float seconds) {
      var s = new Subject<A>();
      var last = float.NegativeInfinity;
      subscribe(a => {
        if (Time.time - last < seconds) return;
        last = Time.time;
        s.push(a);
      });
      return s;
    }

    public Future<A> toFuture() {
      var f = new FutureImpl<A>();
      ISubscription sub = null;
      sub = subscribe(a => {
        if (f.tryCompleteSuccess(a)) sub?.unsubscribe();
      });
      if (f.value.isDefined) sub.unsubscribe();
      return f;
    }
  }

  public class Subject<A> : Observable<A> {
    public void push(A a) => submit(a);
  }
}
