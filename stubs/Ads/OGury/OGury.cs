// Stands in for the OGury (Presage) Unity SDK, WPresage: an interstitial is fetched and shown in one call and
// reported to the IADHandler; no ad server.
using Stubs;

public static class WPresage {
  const string NAME = "OGury";

  public interface IADHandler {
    void OnAdNotFound();
    void OnAdFound();
    void OnAdClosed();
  }

  public static void Initialize() => AdStandIn.record(NAME, "initialize");
  public static void showEula() => AdStandIn.record(NAME, "show EULA");

  public static void AdToServe(string type, IADHandler handler) =>
    AdStandIn.load(NAME, type, () => AdStandIn.show(NAME, type, handler.OnAdFound, handler.OnAdClosed), handler.OnAdNotFound);
}
