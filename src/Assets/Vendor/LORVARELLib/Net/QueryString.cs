/*
 * URL query strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Net {
  public static class QueryString {
    /// "k1=v1&k2=v2" with keys and values escaped.
    public static string build(IEnumerable<Tpl<string, string>> parameters) =>
      string.Join("&", parameters.Select(t => Uri.EscapeDataString(t._1) + "=" + Uri.EscapeDataString(t._2 ?? "")));
  }
}
