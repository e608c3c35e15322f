/*
 * Wraps OpenIAB in-app billing behind futures. billingSupported resolves from the first
 * billing-supported or not-supported event. querySKUs and purchaseProduct send each request
 * through a queue whose handler waits on that future, subscribes to the matching OpenIAB events
 * and unsubscribes once a result arrives. The static constructor adds handlers that copy every
 * purchase, inventory and restored transaction into a per-SKU SimplePurchase cache, which persists
 * a purchased flag in prefs and exposes it as a reactive value. init or initIOS configures the
 * store and may be called only once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Retry;
using com.beltelor.LORVARELLib.Reactive;
using OnePF;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace com.beltelor.ObroVia {
  public static class TLPIAB {
    /// <summary>
    /// Completed through billingSupportedPromise. Both queues wait on it before touching OpenIAB.
    /// </summary>
    public static Future<bool> billingSupported = Future.a<bool>(promise => billingSupportedPromise = promise);
    /// <summary>
    /// Declared without an initializer, so the promise assigned while billingSupported is built is
    /// not overwritten.
    /// </summary>
    static Promise<bool> billingSupportedPromise;
    public struct SKUWithPurchase {
      public readonly SkuDetails sku;
      public readonly Option<Purchase> purchase;

      public SKUWithPurchase(SkuDetails sku, Option<Purchase> purchase) {
        this.sku = sku;
        this.purchase = purchase;
      }

      /// <summary>
      /// True only when a purchase is present and its PurchaseState is 0. A missing purchase gives
      /// false.
      /// </summary>
      public bool isPurchased {
        get { return purchase.map(p => p.PurchaseState == 0).getOrElse(false); }
      }
    }

    static readonly ASyncOneAtATimeQueue<string[], ReadOnlyCollection<SKUWithPurchase>> querySKUsQueue =
      new ASyncOneAtATimeQueue<string[], ReadOnlyCollection<SKUWithPurchase>>(
        "[TLPIAB] querySKUs",
        (skus, promise) => {
          // When billing is unsupported, the request succeeds with an empty list instead of
          // failing.
          billingSupported.onSuccess(
            supported => {
              if (!supported) promise.completeSuccess(
                new ReadOnlyCollection<SKUWithPurchase>(new List<SKUWithPurchase>())
              );
              else {
                // Queuing request to query inventory.
                Action unsubscribe = null;
                Action queryInventory = () => OpenIAB.queryInventory(skus);
                var onSuccess = new Action<Inventory>(inventory => {
                  unsubscribe();
                  if (Log.isDebug) {
                    Log.rdebug("[TLPIAB] querySKUs: " + skus.asString());
                    Log.rdebug("[TLPIAB] inventory: " + inventory);
                  }
                  registerInventory(inventory);

                  // Keeps only the requested SKUs that the inventory has details for, in request
                  // order. For example, asking for a and b when only b has details yields one
                  // entry, for b.
                  var list =
                    skus
                    .Where(inventory.HasDetails)
                    .Select(
                      sku => new SKUWithPurchase(
                        inventory.GetSkuDetails(sku),
                        inventory.GetPurchase(sku).opt()
                      )
                    )
                    .ToList();
                  promise.completeSuccess(new ReadOnlyCollection<SKUWithPurchase>(list));
                });
                // queryInventory is handed to the retry helper rather than called here. If
                // retrying gives up, the handler unsubscribes, reports and logs the message, and
                // completes with an empty list rather than an error.
                var retry = new Retry<string>(5, 2f, queryInventory, msg => {
                  unsubscribe();
                  ObroVia.instance.analytics.Event(
                    "TLPIAB", "querySKUs error", msg.trimTo(500)
                  );
                  Log.info(msg);
                  promise.completeSuccess(F.emptyList<SKUWithPurchase>(0).AsReadOnly());
                });
                var onFailure = new Action<string>(error => {
                  Func<string> ex =
                    () => string.Format(
                      "Querying for skus {0} failed with {1}", skus.asString(), error
                    );
                  // If error contains 6:Error it means that IAB is busy.
                  if (error.Contains("(response: 6:Error)")) {
                    // Busy responses go to the retry helper and leave both handlers attached for
                    // the next attempt.
                    retry.failure(ex);
                  }
                  else {
                    // Any other error fails the future and detaches both handlers.
                    promise.completeError(new Exception(ex()));
                    unsubscribe();
                  }
                });
                // Assigned after the handlers that call it but before they are subscribed, so the
                // captured variable is already set when any event fires.
                unsubscribe = () => {
                  OpenIABEventManager.queryInventorySucceededEvent -= onSuccess;
                  OpenIABEventManager.queryInventoryFailedEvent -= onFailure;
                };

                // Both handlers are attached before retry.start, so an inventory event raised by
                // the first attempt is not missed.
                OpenIABEventManager.queryInventorySucceededEvent += onSuccess;
                OpenIABEventManager.queryInventoryFailedEvent += onFailure;
                retry.start();
              }
            }
          );
        }
      );

    static readonly ASyncOneAtATimeQueue<string, Option<Purchase>> purchaseProductQueue =
      new ASyncOneAtATimeQueue<string, Option<Purchase>>(
        "[TLPIAB] purchaseProduct",
        (sku, promise) => {
          // Unlike querySKUs, a purchase made without billing support fails the future.
          billingSupported.onSuccess(supported => {
            if (!supported)
              promise.completeError(new Exception("Billing not supported"));
            else {
              Action unsubscribe = null;
              var onSuccess =
                new Action<Purchase>(purchase => {
                  unsubscribe();
                  ObroVia.instance.analytics.Event(
                    "TLPIAB", "purchaseProductQueue success",
                    sku.trimTo(500)
                  );
                  promise.completeSuccess(F.some(purchase));
                });
              Action<int, string> onFailure = (errorNo, error) => {
                unsubscribe();
                var ex = new Exception(
                  "Purchasing " + sku + " failed " +
                  "with " + error + " (" + errorNo + ")"
                );
                // Every failure, cancellations included, is reported to analytics before the error
                // code chooses the outcome.
                ObroVia.instance.analytics.Event(
                  "TLPIAB", "purchaseProductQueue error", ex.Message.trimTo(500)
                );
                // Cancelled
                if ((errorNo == -1005 || errorNo == -1002) || errorNo == 6)
                  promise.completeSuccess(F.none<Purchase>());
                // Product is already owned
                else if (errorNo == 7) {
                  Log.info(ex);
                  // Builds a Purchase from the SKU alone, so callers handle an already-owned
                  // product like a successful purchase.
                  promise.completeSuccess(F.some(Purchase.CreateFromSku(sku)));
                }
                else {
                  // Failure
                  Log.error(ex);
                  // Only codes other than -1005, -1002, 6 and 7 fail the future.
                  promise.completeError(ex);
                }
              };
              unsubscribe = () => {
                OpenIABEventManager.purchaseSucceededEvent -= onSuccess;
                OpenIABEventManager.purchaseFailedEvent -= onFailure;
              };
              OpenIABEventManager.purchaseSucceededEvent += onSuccess;
              OpenIABEventManager.purchaseFailedEvent += onFailure;
              OpenIAB.purchaseProduct(sku, "");
            }
          });
        }
      );

    public static bool initialized { get; private set; }

    public static void init(
      string publicKey, Action<Options> modifyOptions = null
    ) {
      // initialized is set before OpenIAB.init runs, so a second call throws even if the first
      // call failed partway.
      if (initialized) throw new IllegalStateException("[TLPIAB] already inited");
      initialized = true;
      OpenIAB.enableDebugLogging(Log.isDebug, "[TLPIAB]");
      var options = new Options {
        prefferedStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE },
        availableStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE },
        verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING,
        storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT
      };
      // The key is stored under the Google store name. modifyOptions runs after these defaults, so
      // it can replace any of them.
      options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, publicKey);
      if (modifyOptions != null) {
        modifyOptions(options);
      }
      OpenIAB.init(options);
    }

    // iOS has this extra function since it does not need public key.
    public static void initIOS() {
      init("", options => {
        options.prefferedStoreNames = new[] { "appstore" };
        options.availableStoreNames = new[] { "appstore" };
      });
    }

    static void initListeners() {
      Action unsubscribe = null;
      // Each handler first detaches both handlers, so only the first support event completes the
      // promise.
      Action onBillingSupported = () => {
        unsubscribe();
        if (Log.isInfo) Log.info("[TLPIAB] Billing is supported.");
        billingSupportedPromise.completeSuccess(true);
      };
      Action<string> onBillingNotSupported = error => {
        unsubscribe();
        if (Log.isInfo) Log.info("[TLPIAB] Billing is not supported: " + error);
        billingSupportedPromise.completeSuccess(false);
      };
      unsubscribe = () => {
        OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
      };
      OpenIABEventManager.billingSupportedEvent += onBillingSupported;
      OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;

      var go = new GameObject();
      go.AddComponent<OpenIABEventManager>();
    }

    public static Future<bool> querySKUpurchased(string sku) {
      // Resolves to false when the result has no entry for this SKU, and otherwise to that entry's
      // isPurchased. For example, with billing unsupported the list is empty and the answer is
      // false.
      return querySKUs(sku).map(
        skus => skus.find(a => a.sku.Sku == sku)
             .fold(false, a => a.isPurchased)
      );
    }

    public static Future<ReadOnlyCollection<SKUWithPurchase>> querySKUs(params string[] skus) {
      return querySKUsQueue.query(skus);
    }

    public static Future<Option<Purchase>> purchaseProduct(string sku) {
      return purchaseProductQueue.query(sku);
    }

    /// <summary>
    /// Always completes successfully. A purchase whose PurchaseState is not 0 becomes none, and a
    /// failed future is logged and also becomes none.
    /// </summary>
    public static Future<Option<Purchase>> purchased(this Future<Option<Purchase>> fgp) {
      return Future.a<Option<Purchase>>(p =>
        fgp.onComplete(t => t.voidFold(
          opt => p.completeSuccess(opt.filter(gp => gp.PurchaseState == 0)),
          e => {
            p.completeSuccess(F.none<Purchase>());
            Log.error(e);
          }
        ))
      );
    }

    /// <summary>
    /// Per-SKU cache entry. The purchased flag is stored in prefs under "purchase|" + sku (for
    /// example "purchase|coins"), and purchasedRef starts from that stored value.
    /// </summary>
    public class SimplePurchase {
      public readonly string sku;
      readonly PrefValue.Val<bool> perfVal;
      public IRxVal<bool> purchadedVal { get { return purchasedRef; } }
      readonly RxRef<bool> purchasedRef;
      public IRxRef<Option<SkuDetails>> details = RxRef.a(F.none<SkuDetails>());

      public SimplePurchase(string sku) {
        this.sku = sku;
        perfVal = PrefValue.boolean("purchase|" + sku, false);
        purchasedRef = new RxRef<bool>(perfVal.read);
      }

      /// <summary>
      /// Writes prefs before updating the reactive value, so subscribers see a value that is
      /// already persisted.
      /// </summary>
      public void applyPurchased(bool purchased) {
        perfVal.write(purchased);
        purchasedRef.value = purchased;
      }
    }

    static readonly Dictionary<string, SimplePurchase> purchases = new Dictionary<string, SimplePurchase>();

    /// <summary>
    /// These handlers are never removed. They feed every purchase, inventory and restore into the
    /// cache, independently of the queued requests.
    /// </summary>
    static TLPIAB() {
      OpenIABEventManager.purchaseSucceededEvent += registerPurchase;
      OpenIABEventManager.queryInventorySucceededEvent += registerInventory;
      OpenIABEventManager.transactionRestoredEvent += registerPurchaseRestored;
      initListeners();
    }

    static void registerPurchase(Purchase purchase) {
      // Any state other than 0 is stored as not purchased, so a purchase event can turn a cached
      // true back to false.
      getPurchase(purchase.Sku).applyPurchased(purchase.PurchaseState == 0);
    }

    static void registerInventory(Inventory inventory) {
      // Details are set for every SKU the inventory lists, then its purchases are applied. SKUs
      // not yet cached are created here and start their own query.
      foreach (var sku in inventory.GetAllAvailableSkus())
        getPurchase(sku.Sku).details.value = F.some(sku);
      foreach (var purchase in inventory.GetAllPurchases())
        registerPurchase(purchase);
    }

    static void registerPurchaseRestored(string sku) {
      getPurchase(sku).applyPurchased(true);
    }

    /// <summary>
    /// Null or empty SKUs throw. The first lookup of a SKU creates and caches its entry and, unless
    /// queryIfNotFound is false, starts querySKUs for it. Later lookups return the cached entry
    /// without querying.
    /// </summary>
    public static SimplePurchase getPurchase(string sku, bool queryIfNotFound = true) {
      if (string.IsNullOrEmpty(sku)) {
        throw new Exception("[TLPIAB] sku cannot be empty");
      }
      if (!purchases.ContainsKey(sku)) {
        purchases.Add(sku, new SimplePurchase(sku));
        if (queryIfNotFound) {
          querySKUs(sku);
        }
      }
      return purchases[sku];
    }

    public static IRxVal<bool> purchaseState(string sku) {
      return getPurchase(sku).purchadedVal;
    }

    public static void queryAllPurchases() {
      // Queries every SKU looked up so far in a single request. With an empty cache it queries an
      // empty array.
      querySKUs(purchases.Keys.ToArray());
    }

    public static void restorePurchases() {
      // Restored SKUs arrive through transactionRestoredEvent, and registerPurchaseRestored marks
      // each one as purchased.
      OpenIAB.restoreTransactions();
    }
  }
}
