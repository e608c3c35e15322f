/*
 * Starts the Batch SDK with the platform's API key, between the configured callbacks.
 */
using Batch;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.ObroVia {
  public static class BatchSupport {
    public static BatchPlugin plugin { get; private set; }

    public static void init(Config.BatchCfg cfg) {
      plugin = new BatchPlugin();
      cfg.setupCallbacks.beforeStart(plugin);
      var apiKey = Application.platform == RuntimePlatform.IPhonePlayer ? cfg.iosApiKey : cfg.androidApiKey;
      Log.info($"Batch started with API key {apiKey}");
      cfg.setupCallbacks.afterStart(plugin);
    }
  }
}
