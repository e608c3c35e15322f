/*
 * Decides for each ad network whether to build a provider and which ad kinds it carries, then
 * builds it. Factory.create first checks the running platform, then reads each ad kind's setting
 * from the config. When DConsole is enabled it also turns on the kinds the factory can set up. Any
 * kind the factory has no setup function for is dropped, and the result is none when nothing is
 * left. Otherwise the initializer runs once and its data feeds each enabled setup function, with
 * the offerwall wrapped so its calls also send analytics events. The resulting AdNetworkProvider
 * just holds these optional function sets and the initializer's signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
    /// <summary>
    /// An empty Option means that ad kind is off for this network or the network cannot provide it.
    /// </summary>
    interface IAdNetworkProvider {
        AdNetwork network { get; }
        Option<BannerFns> bannerFns { get; }
        Option<InterstitialFns> interstitialFns { get; }
        Option<IncentivizedFns> incentivizedFns { get; }
        Option<LorvarelOfferwall> offerwall { get; }
        AdNetworkSignals signals { get; }
    }

    sealed class AdNetworkProvider : IAdNetworkProvider {
        public interface
            IFactory { Option<IAdNetworkProvider> create(LORVARELConfig cfg); }

        /// <summary>
        /// Data is whatever the initializer produces for this network; the same value is handed to
        /// every setup function.
        /// </summary>
        public class Factory<Data> : IFactory {
            public readonly AdNetwork adNetwork;
            public readonly IEnumerable<RuntimePlatform> supportedPlatforms;
            /// <summary>
            /// When the initializer returns none, create returns none without calling any setup
            /// function.
            /// </summary>
            public readonly Fn<LORVARELConfig, Option<InitializerData>> initializer;
            public readonly Option<CreateBannerFns> setupBanners;
            public readonly Option<Fn<Data, InterstitialFns>> setupInterstitials;
            public readonly Option<Fn<Data, IncentivizedFns>> setupIncentivized;
            public readonly Option<Fn<Data, LorvarelOfferwall>> setupOfferwall;

            public delegate BannerFns CreateBannerFns(
                Data data,
                BannerCfg.Type type
            );

            public struct InitializerData {
                public readonly Data data;
                public readonly AdNetworkSignals signals;

                public InitializerData(Data data, AdNetworkSignals signals) {
                    this.data = data;
                    this.signals = signals;
                }
            }

            /// <summary>
            /// A null setup argument becomes none, which marks that ad kind as unsupported by this
            /// network.
            /// </summary>
            public Factory(
                AdNetwork adNetwork,
                IEnumerable<RuntimePlatform> supportedPlatforms,
                Fn<LORVARELConfig, Option<InitializerData>> initializer,
                CreateBannerFns setupBanners = null,
                Fn<Data, InterstitialFns> setupInterstitials = null,
                Fn<Data, IncentivizedFns> setupIncentivized = null,
                Fn<Data, LorvarelOfferwall> setupOfferwall = null
            ) {
                this.adNetwork = adNetwork;
                this.supportedPlatforms = supportedPlatforms;
                this.initializer = initializer;
                this.setupBanners = F.opt(setupBanners);
                this.setupInterstitials = F.opt(setupInterstitials);
                this.setupIncentivized = F.opt(setupIncentivized);
                this.setupOfferwall = F.opt(setupOfferwall);
            }

            /// <summary>
            /// Overload for initializers that always produce data; their result is wrapped in some.
            /// </summary>
            public Factory (
                AdNetwork adNetwork,
                IEnumerable<RuntimePlatform> supportedPlatforms,
                Fn<LORVARELConfig, InitializerData> initializer,
                CreateBannerFns setupBanners = null,
                Fn<Data, InterstitialFns> setupInterstitials = null,
                Fn<Data, IncentivizedFns> setupIncentivized = null,
                Fn<Data, LorvarelOfferwall> setupOfferwall = null
            ) : this(
                adNetwork: adNetwork, supportedPlatforms: supportedPlatforms,
                initializer: config => F.some(initializer(config)),
                setupBanners: setupBanners,
                setupInterstitials: setupInterstitials,
                setupIncentivized: setupIncentivized,
                setupOfferwall: setupOfferwall
            ) { }

            public Option<IAdNetworkProvider> create(LORVARELConfig cfg) {
                // On an unsupported platform it returns before reading the config.
                if (!supportedPlatforms.Contains(Application.platform)) {
                    Log.info($"Ad network provider {adNetwork} is not supported on platform {Application.platform}.");
                    return F.none<IAdNetworkProvider>();
                }
                // A network listed in forceInitAdNetworks is built even when every ad kind ends up
                // off.
                var enabled = cfg.forceInitAdNetworks.networks.Contains(adNetwork);
                // The config's banner type wins. If the config has none, the console is enabled
                // and banners can be set up, the type defaults to Bottom; with the console off it
                // stays none.
                var bannerType = cfg.adNetBannerType(adNetwork).orElse(
                    setupBanners.filter(_ => DConsole.enabled).map(_ => BannerCfg.Type.Bottom)
                );
                // A banner type set for a network without banner setup is logged as an error and
                // reset to none.
                checkIfSubsystemIsSupported("banners", ref bannerType, _ => _.isDefined, F.none<BannerCfg.Type>(), setupBanners);
                // With the console enabled, a kind the network can set up is turned on whatever
                // the config says.
                var interstitialsEnabled =
                    (setupInterstitials.isDefined && DConsole.enabled) || cfg.adNetInterstitialsEnabled(adNetwork);
                checkIfSubsystemIsSupported("interstitials", ref interstitialsEnabled, setupInterstitials);
                var incentivizedEnabled =
                    (setupIncentivized.isDefined && DConsole.enabled) || cfg.adNetIncentivizedEnabled(adNetwork);
                checkIfSubsystemIsSupported("incentivized", ref incentivizedEnabled, setupIncentivized);
                var offerwallEnabled =
                    (setupOfferwall.isDefined && DConsole.enabled) || cfg.adNetOfferwallEnabled(adNetwork);
                checkIfSubsystemIsSupported("offerwall", ref offerwallEnabled, setupOfferwall);

                // Any kind still enabled after the support checks also forces the provider to be
                // built.
                enabled |= bannerType.isDefined;
                enabled |= interstitialsEnabled;
                enabled |= incentivizedEnabled;
                enabled |= offerwallEnabled;
                if (!enabled) {
                    if (Log.isDebug) Log.rdebug(
                        $"{adNetwork} not setting up: " +
                        $"{nameof(bannerType)}={bannerType} " +
                        $"{nameof(interstitialsEnabled)}={interstitialsEnabled} " +
                        $"{nameof(incentivizedEnabled)}={incentivizedEnabled} " +
                        $"{nameof(offerwallEnabled)}={offerwallEnabled}"
                    );
                    return F.none<IAdNetworkProvider>();
                }
                
                // An exception from the initializer or any setup function is logged and turned
                // into none instead of leaving this method.
                try {
                    return initializer(cfg).map(
                        (initData) => {
                            // A banner needs both a chosen type and a setup function, and the type
                            // is passed into the setup.
                            var banners = bannerType.flatMap(
                                type => setupBanners.map(setup => setup(initData.data, type))
                            );
                            var interstitials = createAdFunctions(interstitialsEnabled, setupInterstitials, initData.data);
                            var incentivized = createAdFunctions(incentivizedEnabled, setupIncentivized, initData.data);
                            // Only the offerwall gets wrapped, so that its calls are reported to
                            // analytics.
                            var offerwall = createAdFunctions(offerwallEnabled, setupOfferwall, initData.data)
                                .map(wrapOfferwallFns);
                            IAdNetworkProvider result = new AdNetworkProvider(
                                adNetwork, banners, interstitials, incentivized, offerwall, signals: initData.signals
                            );
                            if (Log.isDebug) Log.rdebug($"Setup complete: {result}");
                            return result;
                        }
                    );
                }
                catch (Exception e) {
                    Log.error($"Error while creating {adNetwork}, skipping", e);
                    return F.none<IAdNetworkProvider>();
                }
            }

            /// <summary>
            /// Rebuilds the offerwall on the same side of the Either, keeping network and
            /// readiness. Show, enable and disable first call the original function and then send
            /// an analytics event. Analytics is read from ObroVia.instance when create runs, so
            /// that instance must exist by then.
            /// </summary>
            LorvarelOfferwall wrapOfferwallFns(LorvarelOfferwall ow) {
                var analytics = ObroVia.instance.analytics;
                return ow.withFns(
                    ow.fns.map(
                        gameHandled => new GameHandledOfferwallFns(
                            network: gameHandled.network, isReady: gameHandled.isReady,
                            show: () => {
                                gameHandled.show();
                                analytics.Event(
                                    category: "offerwall", action: $"show-{adNetwork}",
                                    label: gameHandled.isReady.value ? "ready" : "not-ready"
                                );
                            }
                        ),
                        sdkHandled => new SdkHandledOfferwallFns(
                            network: sdkHandled.network,
                            enable: () => {
                                sdkHandled.enable();
                                analytics.Event("offerwall", "sdk-enable", AdNetworkNames.name(adNetwork));
                            },
                            disable: () => {
                                sdkHandled.disable();
                                analytics.Event("offerwall", "sdk-disable", AdNetworkNames.name(adNetwork));
                            }
                        )
                    ));
            }

            /// <summary>
            /// Takes the value by ref. If checkIfEnabled says it is on but setupFns is empty, it
            /// logs an error and overwrites the value with disabledValue; otherwise the value is
            /// left unchanged.
            /// </summary>
            void checkIfSubsystemIsSupported<Value, SetupFns>(
                string subsystemName, ref Value value, Fn<Value, bool> checkIfEnabled,
                Value disabledValue, Option<SetupFns> setupFns
            ) {
                if (checkIfEnabled(value) && setupFns.isEmpty) {
                    Log.error(
                        $"[{adNetwork}] {subsystemName} system is enabled (value={value}), " +
                        $"however the ad network does not support them!"
                    );
                    value = disabledValue;
                }
            }

            /// <summary>
            /// Bool form: the flag itself is the enabled test and false is the disabled value.
            /// </summary>
            void checkIfSubsystemIsSupported<A>(
                string subsystemName, ref bool isEnabled, Option<A> setupFns
            ) { checkIfSubsystemIsSupported(subsystemName, ref isEnabled, _ => _, false, setupFns); }

            /// <summary>
            /// The setup function runs only when the kind is enabled. A disabled kind, or one with
            /// no setup, gives none.
            /// </summary>
            static Option<AdFunctions> createAdFunctions<AdFunctions>(bool isEnabled, Option<Fn<Data, AdFunctions>> setupFns, Data data) {
                return isEnabled ? setupFns.map(f => f(data)) : F.none<AdFunctions>();
            }
        }

        public AdNetwork network { get; }
        public Option<BannerFns> bannerFns { get; }
        public Option<InterstitialFns> interstitialFns { get; }
        public Option<IncentivizedFns> incentivizedFns { get; }
        public Option<LorvarelOfferwall> offerwall { get; }
        public AdNetworkSignals signals { get; }

        /// <summary>
        /// Stores the decided function sets as given, without checking them; Factory.create decides
        /// what goes in.
        /// </summary>
        public AdNetworkProvider(
            AdNetwork network,
            Option<BannerFns> bannerFns,
            Option<InterstitialFns> interstitialFns,
            Option<IncentivizedFns> incentivizedFns,
            Option<LorvarelOfferwall> offerwall,
            AdNetworkSignals signals
        ) {
            this.network = network;
            this.bannerFns = bannerFns;
            this.interstitialFns = interstitialFns;
            this.incentivizedFns = incentivizedFns;
            this.offerwall = offerwall;
            this.signals = signals;
        }

        /// <summary>
        /// Multi-line dump that Factory.create writes to the debug log once setup is complete.
        /// </summary>
        public override string ToString() => $"{GetType().Name}[\n" +
            $"  {nameof(network)}: {network}, \n" +
            $"  {nameof(bannerFns)}: {bannerFns}, \n" +
            $"  {nameof(interstitialFns)}: {interstitialFns}, \n" +
            $"  {nameof(incentivizedFns)}: {incentivizedFns}, \n" +
            $"  {nameof(offerwall)}: {offerwall}, \n" +
            $"  {nameof(signals)}: {signals}\n" +
            "]";
    }
}
