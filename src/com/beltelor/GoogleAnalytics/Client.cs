/*
 * Google Analytics client: events and screen views sent as Measurement Protocol hits (HTTP POST of
 * a form body) in the background. Setting (environment variable):
 *   OBROVIA_ANALYTICS_URL  where hits go (e.g. http://127.0.0.1:8000/collect); unset: Google's collector.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Net;

namespace com.beltelor.GoogleAnalytics {
  /// A custom dimension.
  public interface IDimension {}

  public interface Client {
    void Event(string category, string action, string label = null);
    void AppView(string screenName);
  }

  public class ClientNoOpImpl : Client {
    public static readonly ClientNoOpImpl instance = new ClientNoOpImpl();
    public void Event(string category, string action, string label = null) {}
    public void AppView(string screenName) {}
  }

  public class ClientImpl : Client {
    public static readonly string url =
      Environment.GetEnvironmentVariable("OBROVIA_ANALYTICS_URL") ?? "https://www.google-analytics.com/collect";
    static readonly HttpClient http = new HttpClient();

    public static string randomClientId => Guid.NewGuid().ToString();

    readonly string trackingId, clientId, appName, appVersion;

    public ClientImpl(string trackingId, string clientId, string appName, string appVersion) {
      this.trackingId = trackingId;
      this.clientId = clientId;
      this.appName = appName;
      this.appVersion = appVersion;
    }

    public void Event(string category, string action, string label = null) =>
      send(hit("event", F.t("ec", category), F.t("ea", action), F.t("el", label)));

    public void AppView(string screenName) => send(hit("screenview", F.t("cd", screenName)));

    /// The hit's form body; fields with a null value are left out.
    public string hit(string type, params Tpl<string, string>[] fields) {
      var all = F.list(
        F.t("v", "1"), F.t("tid", trackingId), F.t("cid", clientId), F.t("an", appName), F.t("av", appVersion), F.t("t", type)
      );
      all.AddRange(fields);
      return QueryString.build(all.FindAll(t => t._2 != null));
    }

    static void send(string body) => Task.Run(async () => {
      try {
        using (var content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded"))
          (await http.PostAsync(url, content)).Dispose();
      }
      catch (Exception e) {
        if (Log.isDebug) Log.rdebug($"Analytics hit to {url} failed: {e.Message}");
      }
    });
  }
}
