// Stands in for the OnePF OpenIAB Unity plugin (in-app billing on Android); no store. It always answers unpaid:
// billing is supported after init, an inventory holds the details of each asked SKU found in `catalogue` and no
// purchases, every purchase ends cancelled (-1005), and a restore finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF {
  public enum OptionsVerifyMode { VERIFY_EVERYTHING }
  public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

  public class Options {
    public string[] prefferedStoreNames = new string[0], availableStoreNames = new string[0];
    public OptionsVerifyMode verifyMode;
    public SearchStrategy storeSearchStrategy;
    public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
  }

  public static class OpenIAB_Android {
    public const string STORE_GOOGLE = "com.google.play", STORE_APTOIDE = "cm.aptoide.pt";
  }

  public class SkuDetails {
    public string Sku, Price;
    public override string ToString() => $"SkuDetails[{Sku}: {Price}]";
  }

  public class Purchase {
    public string Sku;
    public int PurchaseState;
    public static Purchase CreateFromSku(string sku) => new Purchase { Sku = sku };
    public override string ToString() => $"Purchase[{Sku}: {PurchaseState}]";
  }

  public class Inventory {
    readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
    readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

    public Inventory(IEnumerable<SkuDetails> skus) {
      foreach (var d in skus) details[d.Sku] = d;
    }

    public bool HasDetails(string sku) => details.ContainsKey(sku);
    public SkuDetails GetSkuDetails(string sku) => details.TryGetValue(sku, out var d) ? d : null;
    public Purchase GetPurchase(string sku) => purchases.TryGetValue(sku, out var p) ? p : null;
    public List<SkuDetails> GetAllAvailableSkus() => details.Values.ToList();
    public List<Purchase> GetAllPurchases() => purchases.Values.ToList();
    public override string ToString() => $"Inventory[skus: {string.Join(", ", details.Values)}, purchases: {purchases.Count}]";
  }

  public class OpenIABEventManager : MonoBehaviour {
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<string> transactionRestoredEvent;

    internal static void billingSupported() => billingSupportedEvent?.Invoke();
    internal static void inventory(Inventory i) => queryInventorySucceededEvent?.Invoke(i);
    internal static void purchaseFailed(int code, string message) => purchaseFailedEvent?.Invoke(code, message);
  }

  public static class OpenIAB {
    /// The store's product list: SKU -> price text, filled by the host or tests. A SKU not here has no details.
    public static readonly Dictionary<string, string> catalogue = new Dictionary<string, string>();
    const int RESULT_USER_CANCELED = -1005;

    public static void enableDebugLogging(bool enabled, string tag) { }

    public static void init(Options options) => EngineHost.post(OpenIABEventManager.billingSupported);

    public static void queryInventory(string[] skus) {
      var details = skus.Where(catalogue.ContainsKey).Select(s => new SkuDetails { Sku = s, Price = catalogue[s] }).ToList();
      EngineHost.post(() => OpenIABEventManager.inventory(new Inventory(details)));
    }

    public static void purchaseProduct(string sku, string developerPayload = "") =>
      EngineHost.post(() => OpenIABEventManager.purchaseFailed(RESULT_USER_CANCELED, "User canceled the purchase of " + sku));

    // Nothing was ever bought, so nothing is restored.
    public static void restoreTransactions() { }
  }
}
