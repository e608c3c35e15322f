/*
 * A value that becomes available later: it completes once, with a value or an exception, from any
 * thread. Callbacks registered before completion run on the completing thread, those registered
 * after it run at once. Mapping functions that throw give a failed future.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELLib.Concurrent {
  public interface Promise<A> {
    void completeSuccess(A value);
    void completeError(Exception ex);
    bool tryCompleteSuccess(A value);
    bool tryCompleteError(Exception ex);
    bool tryComplete(Try<A> result);
  }

  public class Future<A> {
    public readonly string name;
    readonly object sync = new object();
    Option<Try<A>> result;
    List<Act<Try<A>>> listeners = new List<Act<Try<A>>>();

    protected Future(string name) { this.name = name; }

    public Option<Try<A>> value { get { lock (sync) return result; } }
    public Option<A> pureValue => value.flatMap(t => t.toOption);
    public Option<Exception> pureError => value.flatMap(t => t.exception);

    protected bool tryCompleteImpl(Try<A> t) {
      List<Act<Try<A>>> toRun;
      lock (sync) {
        if (result.isDefined) return false;
        result = F.some(t);
        toRun = listeners;
        listeners = null;
      }
      foreach (var f in toRun) run(f, t);
      return true;
    }

    void run(Act<Try<A>> f, Try<A> t) {
      try { f(t); }
      catch (Exception e) { Log.error($"Error in callback of {this}", e); }
    }

    public void onComplete(Act<Try<A>> f) {
      Try<A> t;
      lock (sync) {
        if (result.isEmpty) { listeners.Add(f); return; }
        t = result.get;
      }
      run(f, t);
    }

    public void onSuccess(Act<A> f) => onComplete(t => t.voidFold(f, _ => {}));
    public void onFailure(Act<Exception> f) => onComplete(t => t.voidFold(_ => {}, f));

    public Future<B> flatMap<B>(Fn<A, Future<B>> f, string name = null) =>
      Future.a<B>(p => onComplete(t => t.voidFold(
        a => {
          Future<B> fb;
          try { fb = f(a); }
          catch (Exception e) { p.completeError(e); return; }
          fb.onComplete(tb => p.tryComplete(tb));
        },
        e => p.completeError(e)
      )), name);

    /// Turns an error into a value, or leaves it an error when f gives none.
    public Future<A> recover(Fn<Exception, Option<A>> f) =>
      recover(e => f(e).map(a => Future.successful(a)));

    /// Replaces an error with another future, or leaves it an error when f gives none.
    public Future<A> recover(Fn<Exception, Option<Future<A>>> f) =>
      Future.a<A>(p => onComplete(t => t.voidFold(
        a => p.completeSuccess(a),
        e => {
          Option<Future<A>> next;
          try { next = f(e); }
          catch (Exception e2) { p.completeError(e2); return; }
          next.voidFold(() => p.completeError(e), fa => fa.onComplete(ta => p.tryComplete(ta)));
        }
      )), name);

    public Future<Tpl<A, B>> zip<B>(Future<B> other) =>
      flatMap(a => other.map(b => F.t(a, b)));

    /// Runs f with this future and returns it.
    public Future<A> tap(Act<Future<A>> f) { f(this); return this; }

    public override string ToString() => $"Future[{name ?? typeof(A).Name}]({value})";
  }

  /// A future completed through its Promise side.
  public class FutureImpl<A> : Future<A>, Promise<A> {
    public FutureImpl(string name = null) : base(name) {}

    public bool tryComplete(Try<A> result) => tryCompleteImpl(result);
    public void complete(Try<A> result) {
      if (!tryComplete(result)) throw new IllegalStateException($"{this} is already completed, can't complete with {result}");
    }
    public bool tryCompleteSuccess(A value) => tryComplete(new Try<A>(value));
    public bool tryCompleteError(Exception ex) => tryComplete(new Try<A>(ex));

    public void completeSuccess(A value) => complete(new Try<A>(value));
    public void completeError(Exception ex) => complete(new Try<A>(ex));
  }

  public static partial class Future {
    public static Future<A> successful<A>(A value, string name = null) {
      var f = new FutureImpl<A>(name);
      f.completeSuccess(value);
      return f;
    }

    public static Future<A> failed<A>(Exception ex) {
      var f = new FutureImpl<A>();
      f.completeError(ex);
      return f;
    }

    /// A future that `body` completes through the promise it is given.
    public static Future<A> a<A>(Act<Promise<A>> body, string name = null) {
      var f = new FutureImpl<A>(name);
      body(f);
      return f;
    }

    /// The first future to succeed, or the last error when all of them fail.
    public static Future<A> firstOfSuccessful<A>(Future<A>[] futures) => a<A>(p => {
      if (futures.Length == 0) p.completeError(new ArgumentException("No futures given"));
      var failed = 0;
      var sync = new object();
      foreach (var f in futures) f.onComplete(t => t.voidFold(
        v => p.tryCompleteSuccess(v),
        e => { lock (sync) if (++failed == futures.Length) p.tryCompleteError(e); }
      ));
    });
  }

  public static class FutureExts {
    public static Future<B> map<A, B>(this Future<A> future, Fn<A, B> f, string name = null) =>
      Future.a<B>(p => future.onComplete(t => t.voidFold(
        a => {
          B b;
          try { b = f(a); }
          catch (Exception e) { p.completeError(e); return; }
          p.completeSuccess(b);
        },
        p.completeError
      )), name);
  }
}
