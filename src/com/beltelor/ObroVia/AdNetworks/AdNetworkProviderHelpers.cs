/*
 * Shared building blocks for the ad network providers, such as UnityAdsAdNet, VungleAdNet and
 * WapStartAdNet, which derive from AdNetworkProviderHelpers to inherit its logging, factory-data
 * and tablet helpers. AdNetworkSignals carries two reactive flags a provider can raise to block
 * the game's UI input or sound, and fold merges several providers' flags into one pair.
 * intervalChecker turns a polled readiness check into a reactive value, kept current by a
 * coroutine that backs off while the check fails. standardBannerFns and standardInterstitialFns
 * wrap a StandardBanner or StandardInterstitial into the show, hide and refresh functions the
 * mediation calls, and the DConsole methods register manual commands for testing one network.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Android.Ads;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Coroutine = com.beltelor.LORVARELLib.Concurrent.Coroutine;

namespace com.beltelor.ObroVia.AdNetworks {
    public struct AdNetworkSignals {
        /// <summary>
        /// Both flags stay false, for providers that never need to block input or sound.
        /// </summary>
        public static readonly AdNetworkSignals empty
            = new AdNetworkSignals(disableUiInput: RxRef.a(false), disableGameSound: RxRef.a(false));

        public readonly IRxVal<bool> disableUiInput;
        public readonly IRxVal<bool> disableGameSound;

        public AdNetworkSignals(IRxVal<bool> disableUiInput, IRxVal<bool> disableGameSound) {
            this.disableUiInput = disableUiInput;
            this.disableGameSound = disableGameSound;
        }

        public override string ToString() => $"{GetType().Name}[" +
            $"{nameof(disableUiInput)}: {disableUiInput}, " +
            $"{nameof(disableGameSound)}: {disableGameSound}" +
            "]";
    }

    public static class AdNetworkSignalsExts {
        public static AdNetworkSignals fold(this IEnumerable<AdNetworkSignals> signals) {
            var disableGameSound = signals.Select(_ => _.disableGameSound).anyOf(initial: true);
            var disableUiInput = signals.Select(_ => _.disableUiInput).anyOf(initial: true);
            return new AdNetworkSignals(disableUiInput: disableUiInput, disableGameSound: disableGameSound);
        }
    }

    class AdNetworkProviderHelpers {
        /// <summary>
        /// registerBannerDConsole registers one visibility command for each of these values.
        /// </summary>
        public static readonly bool[] bools = { true, false };

        public static readonly BannerCfg.Type[] bannerTypes = { BannerCfg.Type.Top, BannerCfg.Type.Bottom };

        /// <summary>
        /// On Android the activity answers; elsewhere the screen diagonal is estimated in inches
        /// from the pixel size and Screen.dpi.
        /// </summary>
        public static bool isTablet {get {
            if (Application.platform == RuntimePlatform.Android) return AndroidActivity.isTablet;
            // https://answers.unity3d.com/questions/1089003/how-can-i-determine-if-the-current-tablet-is-a-smal.html
            // For Android, Unity uses a default value of 160dp for the DPI
            // when Android.util.DisplayMetrics.xdpi or Android.util.DisplayMetrics.ydpi is 0.
            // https://docs.unity3d.com/ScriptReference/Screen-dpi.html
            var w = Screen.width / Screen.dpi;
            var h = Screen.height / Screen.dpi;
            // Example: 1080x1920 at 480 dpi gives w=2.25 and h=4, so size is about 4.59 (not a
            // tablet); 1536x2048 at 264 dpi gives about 9.7. If Screen.dpi is 0, the float
            // divisions give infinity and the result is true.
            var size = Mathf.Sqrt(w * w + h * h);
            if (Log.isDebug) Log.rdebug(
                $"isTablet: w={Screen.width} h={Screen.height} xdpi={Screen.dpi} ydpi={Screen.dpi} " +
                $"size={size} divw={w} divh={h}"
            );
            return size >= 6;
        } }

        /// <summary>
        /// Writes only when Log.isDebug is set; logger wraps it as a callback, as UnityAdsAdNet
        /// does for show results.
        /// </summary>
        public static void log<A>(AdNetwork network, string prefix, A a) {
            if (Log.isDebug) Log.rdebug($"{network}|{prefix}: {a}");
        }

        public static Action<A> logger<A>(AdNetwork network, string prefix) { return a => log(network, prefix, a); }

        public static void log0(AdNetwork network, string prefix) {
            if (Log.isDebug) Log.rdebug($"{network}|{prefix}");
        }

        public static Action logger0(AdNetwork network, string prefix) { return () => log0(network, prefix); }

        public static AdNetworkProvider.Factory<Data>.InitializerData
            createData<Data>(Data data) {
            // Without signals, the provider gets AdNetworkSignals.empty.
            return new AdNetworkProvider.Factory<Data>.InitializerData(data, AdNetworkSignals.empty);
        }

        public static AdNetworkProvider.Factory<Data>.InitializerData
            createData<Data>(Data data, AdNetworkSignals signals) {
            return new AdNetworkProvider.Factory<Data>.InitializerData(data, signals);
        }

        /// <summary>
        /// The returned value starts false and then mirrors check as polled by the coroutine; only
        /// the first item is needed to read readiness.
        /// </summary>
        public static Tpl<IRxVal<bool>, Coroutine> intervalChecker(
            Fn<bool> check,
            float delayS = 1.0f, float multiplier = 2.0f, float maxDelayS = 60.0f
        ) {
            var rx = RxRef.a(false);
            var coroutine = ASync.StartCoroutine(
                intervalCheckerCoroutine(rx, check, delayS: delayS, multiplier: multiplier, maxDelayS: maxDelayS)
            );
            return F.t((IRxVal<bool>) rx, coroutine);
        }

        static IEnumerator intervalCheckerCoroutine(
            IRxRef<bool> rx, Fn<bool> check, float delayS, float multiplier, float maxDelayS
        ) {
            var waitWhenHasAd = new WaitForSeconds(1.0f);
            var currentDelay = delayS;
            var currentIdx = 0;
            while (true) {
                currentIdx++;
                if (check()) {
                    rx.value = true;
                    currentIdx = 0;
                    yield return waitWhenHasAd;
                }
                else {
                    rx.value = false;
                    yield return new WaitForSeconds(currentDelay);
                }
                // The delay grows linearly with the failure count: with the defaults, failures
                // wait 1, 2, 4, 6, 8 seconds and so on, reaching the 60 s cap at the 30th. A
                // success resets the count to 0, so the delay becomes 0 and the first failure
                // after a success retries without waiting, then 2, 4, ...
                currentDelay = System.Math.Min(delayS * multiplier * currentIdx, maxDelayS);
            }
        }

        public static void registerBannerDConsole(
            DConsoleRegistrar r, string name, Fn<StandardBanner> create
        ) {
            // Captured by every command below; those other than Create reach it as an Option
            // (F.opt), which is empty until Create has run.
            StandardBanner banner = null;
            var hasBanner = new HasObjFn<StandardBanner>(() => F.opt(banner));
            r.register(
                $"Create {name}",
                () => banner = create()
            );
            r.register($"Load {name}", hasBanner, _ => _.load());
            // Registers two commands, "visible=True" and "visible=False".
            foreach (var b in bools) {
                r.register($"{name} visible={b}", hasBanner, ban => ban.setVisibility(b));
            }
            r.register($"Destroy {name}", hasBanner, _ => {
                _.destroy();
                // Clearing the captured banner disables Load, visibility and Destroy until Create
                // runs again.
                banner = null;
            });
        }

        public static void registerInterstitialDConsole(
            DConsoleRegistrar r, string name, Fn<StandardInterstitial> create
        ) {
            StandardInterstitial interstitial = null;
            var hasInterstitial = new HasObjFn<StandardInterstitial>(() => F.opt(interstitial));
            // Running Create again replaces the captured interstitial; there is no destroy
            // command.
            r.register(
                $"Create {name}",
                () => interstitial = create()
            );
            r.register($"Load {name}", hasInterstitial, _ => _.load());
            r.register($"{name} ready?", hasInterstitial, _ => _.ready);
            r.register($"Show {name}", hasInterstitial, _ => _.show());
        }

        public static BannerFns standardBannerFns(
            AdNetwork NETWORK, StandardBanner banner, Fn<bool> getBannerLoaded
        ) {
            return new BannerFns(
                NETWORK,
                show: () => {
                    // The banner becomes visible only when getBannerLoaded says it has loaded, and
                    // the same answer is returned.
                    var result = getBannerLoaded();
                    if (result) banner.setVisibility(true);
                    return result;
                },
                hide: () => banner.setVisibility(false)
            );
        }

        public static InterstitialFns standardInterstitialFns(
            AdNetwork NETWORK, StandardInterstitial interstitial
        ) {
            return new InterstitialFns(
                NETWORK,
                refresh: () => {
                    if (!interstitial.ready) interstitial.load();
                },
                show: () => {
                    if (interstitial.ready) {
                        interstitial.show();
                        // Loading the next one right after showing keeps an ad waiting for the
                        // following call; the future completes at once with true rather than when
                        // the ad closes.
                        interstitial.load();
                        return Future.successful(true);
                    }
                    return Future.successful(false);
                }
            );
        }
    }
}
