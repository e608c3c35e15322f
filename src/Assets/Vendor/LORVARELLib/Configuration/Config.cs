/*
 * Configuration read from JSON by dotted paths ("game.start-screen.rate-us-enabled"). get* throw a
 * ConfigContentError naming the full path when the key is missing or has another type; opt* give
 * none when the key is missing (or null) or has another type, so a key may be read in two forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration {
  /// <summary>
  /// Reads typed values out of a parsed JSON object by dotted key paths. parseJson checks the text
  /// and the root type. Each Config then pairs a JSON element with its path from the root, so
  /// subconfigs can report full paths in errors. Every reader first calls lookup to walk the path,
  /// then runs a small per-type parser that gives none on a mismatch. get turns a missing key or a
  /// parser's none into a ConfigContentError, while opt keeps both as none.
  /// </summary>
  public interface IConfig {
    string getString(string key);
    int getInt(string key);
    long getLong(string key);
    float getFloat(string key);
    bool getBool(string key);
    /// "WxH", e.g. "320x50".
    Size getSize(string key);
    IConfig getSubConfig(string key);
    IList<IConfig> getSubConfigList(string key);
    IList<string> getStringList(string key);
    IList<int> getIntList(string key);

    Option<string> optString(string key);
    Option<int> optInt(string key);
    Option<float> optFloat(string key);
    Option<bool> optBool(string key);
    Option<IConfig> optSubConfig(string key);
    Option<IList<string>> optStringList(string key);
  }

  public partial class Config : IConfig {
    /// The configuration could not be fetched.
    public class ConfigFetchError : Exception {
      public ConfigFetchError(string url, string message) : base($"Can't fetch config from {url}: {message}") {}
    }

    /// The configuration is not valid JSON, or a key is missing or has another type.
    public class ConfigContentError : Exception {
      public ConfigContentError(string message, Exception inner = null) : base(message, inner) {}
    }

    readonly JsonElement root;
    /// Path of this config from the root, "" for the root.
    readonly string scope;

    Config(JsonElement root, string scope) { this.root = root; this.scope = scope; }

    /// Parses a JSON object; source names it in errors.
    public static IConfig parseJson(string json, string source) {
      JsonElement root;
      try {
        // Clone copies the root out of the document, so it stays usable after the using block
        // disposes the document.
        using (var doc = JsonDocument.Parse(json)) root = doc.RootElement.Clone();
      }
      catch (JsonException e) {
        throw new ConfigContentError($"Can't parse config from {source}: {e.Message}", e);
      }
      // Rejecting a top-level array, string or number makes every Config start at an object, which
      // lookup's first step relies on.
      if (root.ValueKind != JsonValueKind.Object)
        throw new ConfigContentError($"Config from {source} is not a JSON object but {root.ValueKind}");
      return new Config(root, "");
    }

    /// <summary>
    /// In a subconfig with scope "game", key "start-screen.rate" becomes "game.start-screen.rate";
    /// at the root the key is used as is.
    /// </summary>
    string path(string key) => scope == "" ? key : scope + "." + key;

    Option<JsonElement> lookup(string key) {
      var current = root;
      var parts = key.Split('.');
      for (var i = 0; i < parts.Length; i++) {
        // This throws for opt* as well as get*, naming the part walked so far: for "a.b.c" with a
        // = 5, the error says 'a' should be an object.
        if (current.ValueKind != JsonValueKind.Object) throw wrongType(string.Join(".", parts.Take(i)), "object", current);
        // A missing property and an explicit JSON null both give none, so a null value reads as a
        // missing key.
        if (!current.TryGetProperty(parts[i], out current) || current.ValueKind == JsonValueKind.Null)
          return F.none<JsonElement>();
      }
      return F.some(current);
    }

    ConfigContentError wrongType(string key, string expected, JsonElement e) =>
      new ConfigContentError($"Config key '{path(key)}' should be {expected}, but is {e.ValueKind}: {e.GetRawText()}");

    /// <summary>
    /// A type mismatch gives none here rather than an error, so optInt on a string value is none.
    /// </summary>
    Option<A> opt<A>(string key, string expected, Fn<JsonElement, Option<A>> parse) =>
      lookup(key).flatMap(e => parse(e));

    /// <summary>
    /// The two failures stay distinct: nothing found gives "is missing", while a found element
    /// whose parser gives none names its kind and raw JSON. For example, getInt on 1.5 fails
    /// TryGetInt32 and reports "should be an int, but is Number: 1.5".
    /// </summary>
    A get<A>(string key, string expected, Fn<JsonElement, Option<A>> parse) =>
      lookup(key).map(e => parse(e).getOrElse(() => throw wrongType(key, expected, e)))
        .getOrElse(() => throw new ConfigContentError($"Config key '{path(key)}' is missing"));

    static Option<string> str(JsonElement e) =>
      e.ValueKind == JsonValueKind.String ? F.some(e.GetString()) : F.none<string>();
    /// <summary>
    /// Numbers with a fraction or outside the int range fail TryGetInt32, so they count as the
    /// wrong type rather than being rounded.
    /// </summary>
    static Option<int> integer(JsonElement e) =>
      e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out var i) ? F.some(i) : F.none<int>();
    static Option<long> lng(JsonElement e) =>
      e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out var l) ? F.some(l) : F.none<long>();
    /// <summary>
    /// Any JSON number is accepted: it is read as a double and narrowed to float.
    /// </summary>
    static Option<float> flt(JsonElement e) =>
      e.ValueKind == JsonValueKind.Number ? F.some((float) e.GetDouble()) : F.none<float>();
    static Option<bool> boolean(JsonElement e) =>
      e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False ? F.some(e.GetBoolean()) : F.none<bool>();
    /// <summary>
    /// "320x50" splits into "320" and "50" and gives Size(320, 50); an uppercase X, a third part or
    /// a non-number gives none.
    /// </summary>
    static Option<Size> size(JsonElement e) =>
      str(e).flatMap(s => {
        var wh = s.Split('x');
        return wh.Length == 2 && int.TryParse(wh[0], out var w) && int.TryParse(wh[1], out var h)
          ? F.some(new Size(w, h)) : F.none<Size>();
      });
    /// <summary>
    /// The subconfig takes the full path of key as its scope, so its own errors name paths from the
    /// root.
    /// </summary>
    Fn<JsonElement, Option<IConfig>> sub(string key) => e =>
      e.ValueKind == JsonValueKind.Object ? F.some<IConfig>(new Config(e, path(key))) : F.none<IConfig>();

    static Fn<JsonElement, Option<IList<A>>> list<A>(Fn<JsonElement, Option<A>> parse) => e => {
      if (e.ValueKind != JsonValueKind.Array) return F.none<IList<A>>();
      var items = e.EnumerateArray().Select(a => parse(a)).ToList();
      // If one element fails its parser, the whole list is none, and get reports the list as
      // having the wrong type; an empty array gives an empty list.
      return items.All(o => o.isDefined) ? F.some<IList<A>>(items.Select(o => o.get).ToList()) : F.none<IList<A>>();
    };

    public string getString(string key) => get(key, "a string", str);
    public int getInt(string key) => get(key, "an int", integer);
    public long getLong(string key) => get(key, "a long", lng);
    public float getFloat(string key) => get(key, "a number", flt);
    public bool getBool(string key) => get(key, "a boolean", boolean);
    public Size getSize(string key) => get(key, "a size 'WxH'", size);
    public IConfig getSubConfig(string key) => get(key, "an object", sub(key));
    /// <summary>
    /// Every item gets the list key's path as its scope, with no index, so errors inside an item do
    /// not say which item it was.
    /// </summary>
    public IList<IConfig> getSubConfigList(string key) => get(key, "a list of objects", list(sub(key)));
    public IList<string> getStringList(string key) => get(key, "a list of strings", list(str));
    public IList<int> getIntList(string key) => get(key, "a list of ints", list(integer));

    public Option<string> optString(string key) => opt(key, "a string", str);
    public Option<int> optInt(string key) => opt(key, "an int", integer);
    public Option<float> optFloat(string key) => opt(key, "a number", flt);
    public Option<bool> optBool(string key) => opt(key, "a boolean", boolean);
    public Option<IConfig> optSubConfig(string key) => opt(key, "an object", sub(key));
    public Option<IList<string>> optStringList(string key) => opt(key, "a list of strings", list(str));

    public override string ToString() => $"Config({(scope == "" ? "root" : scope)}: {root.GetRawText()})";
  }
}
