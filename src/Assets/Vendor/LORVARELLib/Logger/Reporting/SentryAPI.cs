/*
 * Error reports in Sentry's store API (protocol 7): a JSON event POSTed to the project's store URL,
 * authenticated by the DSN's public and secret keys.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger.Reporting {
  public static class SentryAPI {
    static readonly HttpClient http = new HttpClient();

    public struct ApiKeys {
      public readonly string publicKey, secretKey;

      public ApiKeys(string publicKey, string secretKey) {
        this.publicKey = publicKey;
        this.secretKey = secretKey;
      }
    }

    public struct DSN {
      public readonly Uri reportingUrl;
      public readonly ApiKeys keys;

      public DSN(Uri reportingUrl, ApiKeys keys) {
        this.reportingUrl = reportingUrl;
        this.keys = keys;
      }

      /// "scheme://public:secret@host[:port]/project" -> store URL "scheme://host:port/api/project/store/".
      public static Either<string, DSN> fromDSN(string dsn) {
        Uri uri;
        if (!Uri.TryCreate(dsn, UriKind.Absolute, out uri))
          return F.left<string, DSN>($"'{dsn}' is not a URL");
        var keys = uri.UserInfo.Split(':');
        var project = uri.AbsolutePath.Trim('/');
        if (keys.Length != 2 || keys[0] == "" || keys[1] == "")
          return F.left<string, DSN>($"'{dsn}' has no 'public:secret' keys");
        if (project == "") return F.left<string, DSN>($"'{dsn}' has no project");
        return F.right<string, DSN>(new DSN(
          new Uri($"{uri.Scheme}://{uri.Host}:{uri.Port}/api/{project}/store/"),
          new ApiKeys(Uri.UnescapeDataString(keys[0]), Uri.UnescapeDataString(keys[1]))
        ));
      }

      public override string ToString() => $"DSN[{reportingUrl}, key: {keys.publicKey}]";
    }

    /// Extra key/value pairs for each report, read when the report is made.
    public class ExtraData {
      readonly Act<Act<string, string>> addAll;
      public ExtraData(Act<Act<string, string>> addAll) { this.addAll = addAll; }

      public Dictionary<string, string> get() {
        var data = new Dictionary<string, string>();
        addAll((k, v) => data[k] = v);
        return data;
      }
    }

    /// Only logs what would be reported (for debug builds).
    public static ErrorReporter.OnError createLogOnError(
      string loggerName, DSN dsn, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) => data => Log.rdebug($"Sentry report to {dsn.reportingUrl}: {message(loggerName, data, appInfo, extraData)}");

    public static ErrorReporter.OnError createSendOnError(
      string loggerName, Uri reportingUrl, ApiKeys keys, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) => data => {
      var body = message(loggerName, data, appInfo, extraData);
      Task.Run(async () => {
        try {
          using (var req = new HttpRequestMessage(HttpMethod.Post, reportingUrl)) {
            req.Headers.TryAddWithoutValidation("X-Sentry-Auth",
              $"Sentry sentry_version=7, sentry_client=obrovia/1.0, sentry_timestamp={DateTimeOffset.UtcNow.ToUnixTimeSeconds()}, " +
              $"sentry_key={keys.publicKey}, sentry_secret={keys.secretKey}");
            req.Content = new StringContent(body, Encoding.UTF8, "application/json");
            (await http.SendAsync(req)).Dispose();
          }
        }
        catch (Exception e) {
          if (Log.isDebug) Log.rdebug($"Sending error report to {reportingUrl} failed: {e.Message}");
        }
      });
    };

    public static string message(
      string loggerName, ErrorReporter.ErrorData data, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) {
      var extra = extraData.get();
      extra["Backtrace"] = data.backtrace;
      return JsonSerializer.Serialize(new Dictionary<string, object> {
        { "event_id", Guid.NewGuid().ToString("N") },
        { "message", data.message },
        { "timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss") },
        { "level", data.errorType == LogType.Warning ? "warning" : "error" },
        { "logger", loggerName },
        { "platform", "csharp" },
        { "release", appInfo.bundleVersion },
        { "tags", new Dictionary<string, string> {
          { "Bundle Identifier", appInfo.bundleIdentifier }, { "Product Name", appInfo.productName }, { "Type", data.errorType.ToString() }
        } },
        { "extra", extra }
      });
    }
  }
}
