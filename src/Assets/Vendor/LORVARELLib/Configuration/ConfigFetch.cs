/*
 * Fetching a configuration over HTTP with the engine's WWW.
 */
using System;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Configuration {
  public partial class Config {
    /// Fails with ConfigFetchError when the request fails, ConfigContentError when the response
    /// has another content type or is not a JSON object.
    public static Future<IConfig> apply(string url, string contentType) =>
      Future.a<IConfig>(p => ASync.wwwFuture(new WWW(url)).onComplete(t => t.voidFold(
        www => {
          try { p.completeSuccess(parse(www, url, contentType)); }
          catch (ConfigContentError e) { p.completeError(e); }
        },
        e => p.completeError(new ConfigFetchError(url, e.Message))
      )), "[Config.apply] " + url);

    static IConfig parse(WWW www, string url, string contentType) {
      var received = www.responseHeaders?
        .FirstOrDefault(kv => kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)).Value;
      if (received != null && !received.StartsWith(contentType, StringComparison.OrdinalIgnoreCase))
        throw new ConfigContentError($"Config from {url} has content type '{received}', expected '{contentType}'");
      return parseJson(www.text, url);
    }
  }
}
