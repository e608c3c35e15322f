/*
 * Retries an action: each reported failure runs it again after a delay, until the tries run out;
 * then onFailure gets the last error.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;

namespace com.beltelor.LORVARELLib.Retry {
  public class Retry<A> {
    readonly int maxTries;
    readonly float delayS;
    readonly Action action;
    readonly Action<A> onFailure;
    int tries;

    public Retry(int maxTries, float delayS, Action action, Action<A> onFailure) {
      this.maxTries = maxTries;
      this.delayS = delayS;
      this.action = action;
      this.onFailure = onFailure;
    }

    public void start() {
      tries = 1;
      action();
    }

    /// Reports that the current try failed.
    public void failure(Func<A> error) {
      if (tries < maxTries) {
        tries++;
        ASync.WithDelay(delayS, () => action());
      }
      else onFailure(error());
    }
  }
}
