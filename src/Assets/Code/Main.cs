/*
 * Boots the game from one scene component: Awake prepares threading helpers, billing and the
 * ObroVia services, and Start builds world models from the game data, wires each screen's reactive
 * events to navigation, purchases, ads and analytics, then hands control to a screen controller.
 * Unlock state flows through reactive refs: a store purchase or a redeemed feature sets a stored
 * flag, that flag is ORed into unlockedAll, and unlockedAll hides ads and unlocks worlds. Level
 * play runs through a menu, loading and playing state machine, so only one scene load can be in
 * flight at a time. Each screen change re-decides banner, offerwall, no-ads button, camera mask
 * and menu terrain, and remote configuration can later override the screen lists, the unlock
 * duration and banner refreshing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Utils;
using com.beltelor.ObroVia;
using com.beltelor.ObroVia.AdNetworks;
using com.beltelor.ObroVia.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Threads;
using JetBrains.Annotations;
using OnePF;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using Screen = Assets.Code.Screens.Screen;

namespace Assets.Code {
		public class Main : MonoBehaviour {
				/// <summary>
				/// One-shot hook run at the end of Start and then cleared, so it fires for only one
				/// Start.
				/// </summary>
				public static Action onLoad;

				public const bool useInterpolation = true;

				public ScreensBinding screens;

				private ScreenController sc;

				public BaseCar car;

				public SpriteRenderer background;

				public AudioBinding audioBinding;

				public AudioSource backgroundAudio;

				/// <summary>
				/// World currently shown or played; the background, menu terrain, analytics labels
				/// and level loading all read it. Start resets it to the first world whenever the
				/// start screen becomes active.
				/// </summary>
				public RxRef<WorldModel> selectedWorld;

				/// <summary>
				/// One model per world binding, in the same order as the game data; index 0 is the
				/// starter world.
				/// </summary>
				private WorldModel[] wModels;

				public UIClickForwarder noAds;

				public UIClickForwarder settings;

				public OfferwallButton offerwall;

				/// <summary>
				/// Scene name recorded by testMode, so reloadTest can load the same scene again.
				/// </summary>
				private string testLevelName;

				public Ferr2DT_PathTerrain menuTerrain;

				public GameObject splashGO;
				public GameObject mudSplashGo;
				public GameObject smokeGo;

				public Dialog dialogGO;

				public RateUs rateUs;

				private enum LoadState {
						MENU,
						LOADING,
						PLAYING
				}

				/// <summary>
				/// Guards loadLevel: it only proceeds from MENU, moves to LOADING until the level
				/// scene reports it has loaded, then to PLAYING. Any screen other than the play
				/// screen puts it back to MENU.
				/// </summary>
				private LoadState loadState = LoadState.MENU;

				/// <summary>
				/// OR of purchasedAll and batchUnlockedAll. This class only ever sets it with |=,
				/// so once it is true it stays true.
				/// </summary>
				private readonly RxRef<bool> unlockedAll = new RxRef<bool>(false);

				public RectTransform canvasForeground;

				public static string allPacksSku = "all_levels";

				/// <summary>
				/// Stays null unless assigned elsewhere; the redeem-code button logs an error
				/// instead of redeeming while it is null.
				/// </summary>
				public static Batch.BatchPlugin batch = null;

				public DataForGameType gameData;

				private IRxRef<bool> purchasedAll;
				private IRxRef<bool> batchUnlockedAll;

				[UsedImplicitly]
				void Awake() {
						ASync.init();
						OnMainThread.init();
						// Runs after the async and main-thread helpers are initialised.
						initObroVia();
				}

				void initObroVia() {
						if (Application.platform == RuntimePlatform.IPhonePlayer) TLPIAB.initIOS();
						// Premium builds skip store billing setup entirely. Other builds need an
						// Android key, and an Aptoide key additionally registers the Aptoide
						// store.
						if (!Defines.PREMIUM) {
								if (!String.IsNullOrEmpty(GeneratedBuildInfo.androidPublicKey)) {
										Action<Options> setupAmazon = null;
										if (!string.IsNullOrEmpty(GeneratedBuildInfo.aptoidePublicKey)) {
												// Only built when an Aptoide key exists; otherwise
												// null is passed and TLPIAB.init gets no extra
												// options.
												setupAmazon =
														options => {
																options.availableStoreNames =
																		options.availableStoreNames
																		       .addOne(OpenIAB_Android.STORE_APTOIDE);
																options.storeKeys.Add(OpenIAB_Android.STORE_APTOIDE,
																		GeneratedBuildInfo.aptoidePublicKey);
														};
										}
										TLPIAB.init(GeneratedBuildInfo.androidPublicKey, setupAmazon);
								} else {
										Log.error(string.Format("Null or empty android public key! {0}",
												GeneratedBuildInfo.androidPublicKey));
								}
						}
						// The static initialized flag keeps setup from running twice if Awake runs
						// again, for example after the scene reloads.
						if (!ObroVia.initialized) ObroVia.setup(createBatchCfg());
				}

				Option<BatchCfg> createBatchCfg() {
						// Always returns none, so ObroVia is set up without a Batch configuration.
						return F.none<BatchCfg>();
				}

				void batchRedeemFeatures(List<Batch.Feature> features) {
						foreach (var item in features) {
								// Only the "PRO_VERSION" reference is understood; it sets the
								// stored batch flag, which then feeds unlockedAll. Any other
								// reference is only logged.
								if (item.Reference == "PRO_VERSION") batchUnlockedAll.value = true;
								else {
										Log.error(
												string.Format("[Batch] unknown feature reference: '{0}'",
														item.Reference));
								}
						}
				}

				/// <summary>
				/// Maps a redeem failure to a user-facing message. Network errors and each known
				/// code-error type get their own text; every other combination falls through to the
				/// generic message.
				/// </summary>
				string batchFailReasonString(Batch.FailReason reason, Batch.CodeErrorInfo infos) {
						if (reason == Batch.FailReason.NetworkError) return "Error connecting to the internet.";
						if (reason == Batch.FailReason.CodeError) {
								switch (infos.Type) {
										case Batch.CodeErrorInfoType.AlreadyAcquired:
												return "This code was already acquired.";
										case Batch.CodeErrorInfoType.AlreadyConsumed:
												return "You have already consumed this offer.";
										case Batch.CodeErrorInfoType.CapReached:
												return "Offer cap was already reached. Be quicker next time!";
										case Batch.CodeErrorInfoType.Expired:
												return "This code has expired.";
										case Batch.CodeErrorInfoType.InvalidCode:
												return "The code you entered is invalid.";
										case Batch.CodeErrorInfoType.NotFulfilled:
												return "Not all conditions were met for this offer.";
										case Batch.CodeErrorInfoType.NotYetStarted:
												return "This promotion has not been started yet.";
										case Batch.CodeErrorInfoType.NotYetStartedForUser:
												return "You are not eligible for this offer.";
										case Batch.CodeErrorInfoType.Unsupported:
												return "Offer unsupported.";
										case Batch.CodeErrorInfoType.ServerError:
												return "Server error.";
										case Batch.CodeErrorInfoType.Inactive:
												return "This offer was paused.";
								}
						}
						return "Unknown error while redeeming code.";
				}

				void initPurchasedAll() {
						// Premium builds are always fully unlocked; otherwise the flag is loaded
						// from prefs under "purchased-all" and defaults to false.
						if (Defines.PREMIUM) purchasedAll = RxRef.a(true);
						else purchasedAll = PrefValue.boolean("purchased-all", false).toRxRef();
						batchUnlockedAll = PrefValue.boolean("batch-unlocked-all", false).toRxRef();

						// Both sources only ever turn unlockedAll on. Setting one flag back to
						// false does not relock anything here.
						purchasedAll.subscribe(b => unlockedAll.value |= b);
						batchUnlockedAll.subscribe(b => unlockedAll.value |= b);

						unlockedAll.subscribe(b => {
								// Once everything is unlocked, the ads instance is shut down as
								// soon as it becomes available.
								if (b) ObroVia.instance.ads.onSuccess(ads => ads.suicide());
								refreshPurchase();
						});
				}

				void refreshPurchase() {
						// Needs wModels to be built already, which is why Start calls
						// initPurchasedAll only after creating the models.
						if (unlockedAll.value) {
								foreach (var worldModel in wModels)
										worldModel.unlockTemporary();

								screens.worldSelect.refresh();
						}
				}

				[UsedImplicitly]
				void Start() {
						var data = getGameData();

						if (data.customBackButton) screens.backButtonImage.sprite = data.customBackButton;

						WorldBinding[] worlds = data.worlds;
						// With a single world, Start skips world selection and goes straight to
						// car selection.
						var singleLevelPack = worlds.Length == 1;

						wModels = worlds.Select(w => new WorldModel(w)).ToArray();
						var starterWorld = wModels[0];
						// The first world is always playable; further temporary unlocks come from
						// build flags below.
						starterWorld.unlockTemporary();

						if (Defines.FREE_WORLDS) foreach (var w in wModels) w.unlockTemporary();

						if (Defines.GAME_ORIGINAL) {
								// Only the world whose Android SKU is "world_holiday" is unlocked
								// here.
								foreach (var w in wModels)
										if (w.binding.androidSKU == "world_holiday") w.unlockTemporary();
						}

						initPurchasedAll();

						Application.targetFrameRate = 60;

						WaterSplash.init(splashGO, mudSplashGo, smokeGo);
						AudioPlayer.init(new AudioPlayer(audioBinding));
						Dialog.init(dialogGO, canvasForeground);
						rateUs.init();

						// A Level component already in the scene means a level scene was opened
						// directly for testing. In that case the start routine is skipped and
						// restart or next reload that scene.
						var isLevelTestMode = FindObjectOfType<Level>() != null;

						// Stays None until ObroVia's ads are ready; screenChanged skips all ad
						// logic while it is None.
						Option<LORVARELAds> adsOpt = Option<LORVARELAds>.None;
						selectedWorld = new RxRef<WorldModel>(starterWorld);

						var isPonyGame = data is DataForGameTypePony;
						PonyCustomizeScreen ponyScreen = null;

						var toAdd = new List<Screen>();

						if (isPonyGame) {
								DataForGameTypePony ponyData = (DataForGameTypePony)data;

								// The pony screen is created at runtime as a sibling of the start
								// screen and placed first among its siblings. Unity UI draws
								// siblings in order, so it renders behind the other screens.
								ponyScreen = Instantiate(ponyData.ponyScreenPrefab);
								ponyScreen.transform.SetParent(screens.start.transform.parent, false);
								ponyScreen.transform.SetSiblingIndex(0);
								toAdd.Add(ponyScreen);

								ponyScreen.init(unlockedAll);
								ponyScreen.play.onClick.subscribe(_ => sc.changeScreen(screens.worldSelect));

								// To show all items
								screens.noAds.unlockAllText.text = "Unlock all items";
						}

						// The extra screens must be added before the loop below, so they also
						// receive selectedWorld.
						screens.init(toAdd);
						screens.start.init(rateUs);
						screens.settings.init(worlds.Any(w => w.advancedMode));

						sc = new ScreenController(screens);
						sc.backClicked.subscribe(_ => buttonEvent("Back"));

						foreach (var s in screens.allScreens) s.init(selectedWorld);

						screens.worldSelect.init(wModels);
						screens.parentalGate.firstInit(sc);
						// The watch-ad option is driven by whether ObroVia reports an incentivized
						// ad, treated as false until the ads future completes.
						screens.worldUnlock.init(
								RxVal.extractFuture(
										ObroVia.instance.ads.map(ads => ads.incentivizedAdAvailable, "incentivizedAvailable?"),
										false
								)
						);

						if (!Defines.GAME_ORIGINAL) screens.start.startImage.sprite = worlds[0].playIcon;

						// Start leads to the pony screen in pony games, otherwise to world
						// selection, or straight to car selection when there is only one world.
						screens.start.start.onClick.subscribe(_ => {
								buttonEvent("Start");
								if (isPonyGame) sc.changeScreen(ponyScreen);
								else {
										if (!singleLevelPack) sc.changeScreen(screens.worldSelect);
										else sc.changeScreen(screens.carSelect);
								}
						});

						selectedWorld.subscribe(w => background.sprite = w.binding.background);

						// Captured by the handlers below; it stays null until a car is clicked and
						// is passed to loadLevel as the car's sprites.
						CarSprites selectedCar = null;
						screens.carSelect.carClick.subscribe(car => {
								var analytics = ObroVia.instance.analytics;
								analytics.Event("Car", "Selected", car.name);
								selectedCar = car;
								sc.changeScreen(screens.levelSelect);
						});

						Action<string> worldEvent =
								action => ObroVia.instance.analytics.Event("World", action, selectedWorld.value.binding.prefix);

						screens.worldSelect.worldClick.subscribe(w => {
								// Ignores clicks that arrive while another screen is active.
								if (sc.active.value != screens.worldSelect) return;

								selectedWorld.value = w;

								// A locked world shows the unlock screen only if it has a usable
								// button; otherwise the player gets a no-connection message.
								if (w.isUnlocked || w.isUnlockedTimed) {
										worldEvent("Selected");
										if (isPonyGame) sc.changeScreen(screens.levelSelect);
										else sc.changeScreen(screens.carSelect);
								} else {
										worldEvent("Selected Locked");

										if (screens.worldUnlock.hasActiveButtons()) sc.changeScreen(screens.worldUnlock);
										else Dialog.createShortInfo("No connection to the Internet");
								}
						});
						screens.worldUnlock.buyPack.onClick.subscribe(_ => {
								if (sc.active.value == screens.parentalGate) return;

								worldEvent("Buy World clicked");
								// Purchases go through the parental gate, which runs the callback
								// only after it is passed. An empty SKU means the world cannot be
								// bought, so nothing happens.
								sc.changeScreen(screens.parentalGate.init(() => {
										var sku = selectedWorld.value.binding.androidSKU;
										if (sku == string.Empty) return;

										purchaseItem(sku,
												productId => {
														worldEvent("Buy World success");

														// The product id returned by the store picks the
														// world, which may differ from the one that was
														// selected. Stacking car selection on top of world
														// selection makes Back return to the world list.
														var purchasedWorld = wModels.Where(w => w.binding.androidSKU == productId).ToArray();

														if (purchasedWorld.Length > 0) {
																selectedWorld.value = purchasedWorld[0];
																sc.backTo(screens.worldSelect);
																sc.changeScreen(screens.carSelect);
														}
												},
												() => {
														Dialog.createShortInfo("Purchase failed\nPlease try again later.");
														worldEvent("Buy World failed");
												}
												);
								}));
						});
						// Buy-all buttons start hidden; debug builds show them everywhere except
						// world selection.
						buyAllSetActive(active: false, worldSelectActive: false);
						if (Debug.isDebugBuild) buyAllSetActive(active: true, worldSelectActive: false);
						if (!Defines.PREMIUM) {
								TLPIAB.billingSupported.onSuccess(supported => {
										// Without billing the buttons stay as set above, and the
										// buy-pack button is not activated.
										if (!supported) return; // If there is no way to purchase all worlds
										// Buy-all is offered only with more than two worlds or in
										// pony games.
										if (worlds.Length > 2 || isPonyGame) {
												unlockedAll.subscribe(purchased => {
														// Outside pony games, owning every world except the
														// first counts as purchased, so buy-all is hidden.
														if (isEveryWorldBought() && !isPonyGame) purchased = true;
														buyAllSetActive(active: !purchased, worldSelectActive: !purchased && !isPonyGame);
												});
												// A purchase of the all-levels SKU reported by the
												// store is stored in purchasedAll, which also
												// restores it on later launches.
												TLPIAB.purchaseState(allPacksSku).subscribe(purchased => {
														if (purchased) purchasedAll.value = true;
												});

												TLPIAB.getPurchase(allPacksSku, true)
												      .details.subscribe(skuOpt => skuOpt.each(sku => {
														      screens.worldUnlock.allPrice.text = sku.Price;
														      screens.noAds.allPrice.text = sku.Price;
												      }));
										}
										screens.worldUnlock.buyPack.gameObject.SetActive(true);
								});
						}

						// Shared handler for every buy-all button. The screen name is read at
						// click time, before the parental gate becomes active, so analytics names
						// the screen the player came from.
						Act<Unit> buyAllClicked = _ => {
								if (sc.active.value == screens.parentalGate) return;

								var screenName = " " + sc.active.value.analyticsScreenName;
								worldEvent("Buy All clicked" + screenName);

								sc.changeScreen(screens.parentalGate.init(() => {
										purchaseItem(allPacksSku,
												sku => {
														worldEvent("Buy All success" + screenName);

														purchasedAll.value = true;
														// Returns to world selection, where the now-unlocked
														// worlds are shown.
														sc.backTo(screens.worldSelect);
												},
												() => {
														Dialog.createShortInfo("Purchase failed.\nPlease try again later.");
														worldEvent("Buy All failed" + screenName);
												}
												);
								}));
						};
						screens.worldUnlock.buyAll.onClick.subscribe(buyAllClicked);
						screens.worldSelect.buyAll.onClick.subscribe(buyAllClicked);
						screens.noAds.buyAll.onClick.subscribe(buyAllClicked);
						if (isPonyGame) {
								ponyScreen.buyAll.onClick.subscribe(buyAllClicked);
								// Clicking a locked pony item logs the click and then runs the
								// same buy-all flow.
								ponyScreen.onLockedItemClick.subscribe(a => {
										buttonEvent("Locked item");
										buyAllClicked(a);
								});
						}

						screens.worldUnlock.watchAds.onClick.subscribe(_ => { worldEvent("Watch Ad clicked"); });

						{
								const string unlockDurationPath = "game.world-unlock-duration-seconds";
								// Default of 300 seconds, replaced by the remote config value if
								// one is present. The watched-ad handler reads the variable when
								// it runs, so a config that arrives later still applies.
								var unlockTime = 300f; // 5min

								ObroVia.instance.configuration.onSuccess(cfg => {
										Option<float> newUnlockTime = cfg.underlying.optFloat(unlockDurationPath);
										newUnlockTime.each(f => { unlockTime = f; });
								});
								// A completed incentivized ad unlocks the selected world for
								// unlockTime seconds and then opens car selection above world
								// selection.
								screens.worldUnlock.watchedIncentivized.subscribe(_ => {
										worldEvent("Watch Ad completed");
										selectedWorld.value.unlockTimed(unlockTime);
										sc.backTo(screens.worldSelect);
										sc.changeScreen(screens.carSelect);
								});

								// Level number of the current run; 0 means no level was chosen
								// from the menu, as in level test mode, and suppresses level
								// analytics.
								int selectedLevel = 0;

								Action<string> levelEvent = s => {
										if (selectedLevel != 0)
												ObroVia.instance.analytics.Event("Level-v2", s,
														selectedWorld.value.getLevelLabel(selectedLevel));
								};

								sc.active.changes().subscribe(t => {
										var oldScreen = t._1;
										var newScreen = t._2;

										// Going from the play screen to the level-finished screen
										// is logged as a "Back" level event.
										if (oldScreen is PlayScreen && newScreen is LevelFinishedScreenForwardwer) {
												levelEvent("Back");
										}
								});

								System.Act loadSelectedLevel = () => {
										// loadLevel refuses unless the state is MENU, so repeated
										// clicks during a load neither start a second load nor log
										// "Started" twice.
										if (loadLevel(selectedLevel, selectedWorld.value, getCarPhysics(), selectedCar))
												levelEvent("Started");
								};

								screens.levelSelect.levelClick.subscribe(level => {
										// Clicks on levels the world does not allow yet are
										// ignored and selectedLevel is left unchanged.
										if (!selectedWorld.value.canPlayLevel(level)) return;

										selectedLevel = level;
										loadSelectedLevel();
								});

								screens.play.finished.subscribe(levelData => {
										string dataResult = levelData.won ? "Won" : "Lost";

										levelEvent(dataResult);
										var result = F.none<AdvancedLevelResult>();

										if (levelData.won) {
												// Without a selected level, the number is taken from
												// the active scene name: space-separated parts that
												// parse as integers are kept and the last one wins.
												// "World 2 Level 5" gives 5; a name with no numbers
												// gives 0, so no completion is recorded.
												if (selectedLevel == 0) {
														var numbersInName =
																SceneManager.GetActiveScene()
																            .name
																            .Split(' ')
																            .Select(s => {
																				    int i;
																				    if (int.TryParse(s, out i)) return i;
																				    else return -1;
																			    })
																            .Where(n => n != -1);
														selectedLevel = numbersInName.LastOrDefault();
												}
												if (selectedLevel != 0) result = selectedWorld.value.levelCompleted(selectedLevel, levelData);
										}

										// A timed unlock can run out during play. The player is
										// then sent to the unlock screen, with world selection
										// underneath, instead of the results.
										if (!selectedWorld.value.isUnlocked && !selectedWorld.value.isUnlockedTimed) {
												levelEvent("Time Over");

												sc.backTo(screens.worldSelect);
												sc.changeScreen(screens.worldUnlock);

												Dialog.createShortInfo("Time over");
										} else {
												screens.levelFinished.refresh(levelData, result);
												sc.changeScreen(screens.levelFinished);
										}
								});
								screens.levelFinished.restartClick.subscribe(_ => {
										if (isLevelTestMode) reloadTest();
										else {
												buttonEvent("Restart level");

												loadSelectedLevel();
										}
								});
								screens.levelFinished.nextClick.subscribe(_ => {
										if (isLevelTestMode) reloadTest();
										else {
												buttonEvent("Next level");
												// Level 12 or higher is treated as the last one, so
												// Next goes back instead of loading another level.
												if (selectedLevel >= 12) // Return if current level is last
														sc.back();
												else {
														selectedLevel += 1; // Increment level before loading next
														loadSelectedLevel();
												}
										}
								});
						}
						ObroVia.instance.ads.onSuccess(ads => {
								adsOpt = new Option<LORVARELAds>(ads);
								// Only offerwalls whose handle is the left case are given to the
								// corner offerwall button.
								ads.offerwall.onSuccess(owOpt => owOpt.each(ow => ow.fns.leftValue.each(offerwall.init)));
						});

						var alwaysRefreshBanner = false;

						// Default screen lists for the no-ads button, banner and offerwall; the
						// remote config below can replace each one. Names are matched without
						// regard to case.
						IList<string> showNoAdsScreens = new List<string>();
						showNoAdsScreens.Add(screens.play.baseScreenName);
						showNoAdsScreens.Add(screens.levelFinished.baseScreenName);
						showNoAdsScreens.Add(screens.carSelect.baseScreenName);
						showNoAdsScreens.Add(screens.levelSelect.baseScreenName);

						IList<string> showBannerScreens = new List<string>();
						showBannerScreens.Add(screens.play.baseScreenName);
						showBannerScreens.Add(screens.levelFinished.baseScreenName);
						showBannerScreens.Add(screens.carSelect.baseScreenName);

						IList<string> showOfferwallScreens = new List<string>();
						showOfferwallScreens.Add(screens.start.baseScreenName);
						showOfferwallScreens.Add(screens.levelFinished.baseScreenName);

						var canShowNoAds = RxRef.a(false);
						noAds.gameObject.SetActive(false);

						ObroVia.instance.configuration.onSuccess(cfg => {
								alwaysRefreshBanner = cfg.underlying.optBool("game.always-refresh-banner").getOrElse(false);
								
								if(cfg.underlying.optBool("game.day-unlocks").getOrElse(false)) doDayUnlocks();


								// Reads a screen-name list from config and logs every name that
								// matches no known screen. The list is still returned unchanged
								// and replaces the default.
								Func<string, Option<IList<string>>> listNames = path => {
										var opt = cfg.underlying.optStringList(path);

										opt.each(list => {
												foreach(var nameFromJson in list)
													if(screens.allScreens.All(s => s.baseScreenName != nameFromJson)) 
														Log.error("Screen name not found: "+nameFromJson+" from "+path);
										});

										return opt;
								};

								listNames("game.show-banner-screens").each(l => showBannerScreens = l);
								listNames("game.show-no-ads-screens").each(l => showNoAdsScreens = l);
								listNames("game.show-offerwall-screens").each(l => showOfferwallScreens = l);

								//Shows no-ads button depending on whether the user purchased no ads and the screen
								cfg.iapData.noAdsPurchased.zip(canShowNoAds, TLPIAB.billingSupported.toRxVal())
								   .subscribe(
										   t => noAds.gameObject.SetActive(
												   !t._1 && t._2 && t._3.getOrElse(false))
								   );

								TLPIAB.getPurchase(cfg.iapData.noAdsSku, true)
								      .details.subscribe(skuOpt => skuOpt.each(sku => screens.noAds.adsPrice.text = sku.Price));
						});

						// Saved so the play camera can go back to its scene-defined mask after
						// menu screens switch it to the menu layer.
						var defaultCullingMask = screens.play.camera.cullingMask;
						var bannerIsShowing = false;
						Act<Screen> screenChanged = s => {
								if (s is StartScreen) {
										selectedWorld.value = wModels[0];
								}

								adsOpt.each(ads => {
										var showBanner = isScreenNameInList(s, showBannerScreens);
										if (!showBanner) {
												ads.hideBanner();
												bannerIsShowing = false;
										} else {
												// The banner is requested only when it is not
												// already up, unless config asks to refresh it on
												// every screen change.
												if (!bannerIsShowing || alwaysRefreshBanner) bannerIsShowing = ads.showBanner();
										}
										// Each arrival on the level-finished screen asks the ads
										// instance for an interstitial.
										if (s is LevelFinishedScreenForwardwer) ads.showInterstitial();

										var showOfferwallButton = isScreenNameInList(s, showOfferwallScreens);

										ads.offerwall.pureValue.flatMap(a => a)
										   .each(ow => {
											   // The offerwall is either the corner button, which
											   // is shown or hidden, or an SDK handle, which is
											   // enabled or disabled.
											   ow.fns.voidFold(
													   _ => offerwall.gameObject.SetActive(showOfferwallButton),
													   sdk => sdk.setEnabled(showOfferwallButton)
											   );
										   });

								});

								if (s is LevelFinishedScreenForwardwer) rateUs.show(false);
								else rateUs.hide();

								var showNoAds = isScreenNameInList(s, showNoAdsScreens);
								// When the ads instance has shut itself down after an unlock-all,
								// the no-ads button stays hidden. Before ads are available this
								// counts as not shut down.
								var suicided = adsOpt.map(ads => ads.suicided).getOrElse(false);

								// Also hidden while the parental gate is up, so it cannot open a
								// second purchase flow.
								canShowNoAds.value = showNoAds && !suicided && sc.active.value != screens.parentalGate;
								settings.gameObject.SetActive(s is StartScreen);

								menuTerrain.gameObject.SetActive(s.useBackground);
								if (s.useBackground) screens.play.camera.transform.position = new Vector3(0, 0, -20);

								screens.play.camera.cullingMask = s.useBackground ? 1 << Layer.MENU : defaultCullingMask;

								// Any screen other than play returns the load state to MENU, which
								// lets the next level load.
								if (!(s is PlayScreen)) loadState = LoadState.MENU;
						};

						selectedWorld.subscribe(w => { menuTerrain.TerrainMaterial = w.binding.terrain; });

						noAds.onClick.subscribe(_ => {
								if (sc.active.value == screens.parentalGate) return;

								buttonEvent("No-ads-corner");
								// When buy-all is offered, the no-ads screen offers both
								// purchases; otherwise the no-ads purchase starts at once.
								if (buyAllGetActive()) sc.changeScreen(screens.noAds);
								else buyNoAds();
						});

						screens.noAds.buyAds.onClick.subscribe(_ => {
								buttonEvent("No-ads-buy");
								// Leaves the no-ads screen first so the parental gate opened by
								// buyNoAds is stacked on the previous screen.
								sc.back();
								buyNoAds();
						});

						settings.onClick.subscribe(_ => {
								buttonEvent("Settings");
								sc.changeScreen(screens.settings);
						});

						if (data.backgroundAudio != null) {
								backgroundAudio.clip = data.backgroundAudio;
								backgroundAudio.volume = data.backgrounAudioVolume;
						}

						Settings.musicEnabled.subscribe(on => {
								if (on) backgroundAudio.Play();
								else backgroundAudio.Stop();
						});

						screens.settings.redeemCode.onClick.subscribe(_ => {
								buttonEvent("Batch redeem");
								if (batch == null) Log.error("Batch not initialized");
								else batch.Unlock.RedeemCode(screens.settings.redeemField.text);
						});
						screens.settings.restorePurchases.onClick.subscribe(_ => {
								buttonEvent("Restore purchases");
								TLPIAB.restorePurchases();
						});

						screens.settings.close.onClick.subscribe(_ => { sc.back(); });

						// Banner, offerwall, no-ads button and camera setup all follow the active
						// screen.
						sc.active.subscribe(screenChanged);

						var obroVia = ObroVia.instance;
						// Ads and configuration arrive asynchronously; once both are ready the
						// current screen is re-evaluated, because earlier changes ran without
						// them.
						obroVia.ads.zip(obroVia.configuration).onSuccess(_ => screenChanged(sc.active.value));

						// Level test mode skips the start screen; the scene's Level drives play
						// through testMode.
						if (!isLevelTestMode) StartCoroutine(startRoutine());
						StartCoroutine(tickRoutine());

						if (onLoad != null) {
								onLoad();
								onLoad = null;
						}
				}

				void buyNoAds() {
						sc.changeScreen(
								screens.parentalGate.init(() => { ObroVia.instance.purchaseNoAds(screenName()); })
						);
				}

				/// <summary>
				/// worldSelectActive is separate because world selection hides buy-all in pony
				/// games while the other two screens may still show it.
				/// </summary>
				void buyAllSetActive(bool active, bool worldSelectActive) {
						screens.worldUnlock.buyAll.gameObject.SetActive(active);
						screens.worldSelect.buyAll.gameObject.SetActive(worldSelectActive);
						screens.noAds.buyAll.gameObject.SetActive(active);
				}

				/// <summary>
				/// The world-unlock button stands for whether buy-all is currently offered at all.
				/// </summary>
				bool buyAllGetActive() {
						return screens.worldUnlock.buyAll.gameObject.activeSelf;
				}

				public void purchaseItem(String sku, Action<string> onSuccess, Action onFailure) {
						// In the editor or with TEST_PURCHASES, success is reported at once with
						// the requested SKU. Otherwise the store result decides: no purchase calls
						// onFailure, and a purchase calls onSuccess with the SKU the store
						// returns.
						var purchase = Application.isEditor;
						if (Defines.TEST_PURCHASES) purchase = true;
						if (purchase) onSuccess(sku);
						else {
								TLPIAB.purchased(TLPIAB.purchaseProduct(sku))
								      .onSuccess(opt => {
										      opt.voidFold(onFailure, gp => onSuccess(gp.Sku));
								      });
						}
				}

				private bool isEveryWorldBought() {
						// Starts at index 1, so the starter world does not count; a single-world
						// game always returns true.
						for (var i = 1; i < wModels.Length; i++) {
								if (!wModels[i].isUnlocked) return false;
						}

						return true;
				}

				/// <summary>
				/// Ordinal, case-insensitive comparison, so config names may differ in case from
				/// the screens' base names.
				/// </summary>
				bool isScreenNameInList(Screen s, IList<string> list){
						var sName = s.baseScreenName;
						for(int i = 0; i < list.Count; i++){
							if(string.Equals(list[i], sName, StringComparison.OrdinalIgnoreCase))
								return true;
						}
						return false;
				}

				DataForGameType getGameData() {
						return gameData;
				}

				/// <summary>
				/// Unlocks worlds named by an offer's resources, whose references use underscores
				/// for spaces and match world prefixes without regard to case. Any exception is
				/// caught and logged, which also skips the remaining resources and the offer's
				/// features.
				/// </summary>
				private void batchRedeem(Batch.Offer offer) {
						try {
								if (Log.isDebug) Log.rdebug("[Batch] redeem offer: " + offer.Reference);
								foreach (Batch.Resource res in offer.Resources) {
										WorldModel world = null;

										var worldRef = res.Reference.Replace('_', ' ');

										foreach (var model in wModels) {
												if (string.Equals(model.binding.prefix, worldRef, StringComparison.OrdinalIgnoreCase)) {
														world = model;
														break;
												}
										}

										if (world == null) {
												if (Log.isDebug) Log.rdebug("[Batch] Unknown resource: " + worldRef);
										} else {
												int qty = res.Quantity;
												var sqty = qty.ToString();
												var expireData = DateTime.Now;

												// A quantity whose digits start with "100" gives a
												// duration in hours from the digits after it: 10024
												// unlocks for 24 hours from now.
												if (sqty.StartsWith("100")) {
														// hours.
														var hours = int.Parse(sqty.Substring(3));
														expireData = expireData.AddHours(hours);
												} else if (qty >= 1000000000) {
														// date.
														var minute = qty % 100;
														qty = qty / 100;
														var hour = qty % 100;
														qty = qty / 100;
														var day = qty % 100;
														qty = qty / 100;
														var month = qty;
														expireData = new DateTime(DateTime.Now.Year, month, day, hour, minute, 0);
												} else if (qty == 777) {
														// UNLOCK PERMANENTLY.
														world.unlockPermanently();
														if (Log.isDebug) Log.rdebug("[Batch] unlocked world " + world.binding.name + " PERMANENTLY");
												} else {
														Log.error(string.Format("[Batch] wrong date format: '{0}'", sqty));
												}

												if (qty != -1) {
														if (Log.isDebug)
																Log.rdebug("[Batch] unlocked world " + world.binding.name + " for " +
																           expireData);
														world.unlockTimed(expireData);
												}
										}
								}

								batchRedeemFeatures(offer.Features);
						} catch (Exception e) {
								Log.error("[Batch] redeem error: ");
								Log.error(e);
						}
				}

				/// <summary>
				/// Picks one world by day of year modulo the world count, so 4 worlds on day 45
				/// picks index 1, and unlocks it until the end of the day. At 22:30:15 the sum is
				/// 45 + 29*60 + 1*3600 = 5385 seconds, which is exactly midnight.
				/// </summary>
				private void doDayUnlocks() {
					DateTime now = DateTime.Now;
					int dy = now.DayOfYear;
					int windex = dy % wModels.Length;
					WorldModel world = wModels[windex];
					int secondsTillNextDay = 60-now.Second;

					secondsTillNextDay += (59 - now.Minute)*60;
					secondsTillNextDay += (23 - now.Hour)*60*60;

					world.unlockTimed(secondsTillNextDay);
				}

				IEnumerator tickRoutine() {
						// Ticks the active screen about once per second for as long as this
						// component runs coroutines.
						for (;;) {
								tick();
								yield return new WaitForSeconds(1f);
						}
				}

				void tick() {
						sc.active.value.tick();
				}

				IEnumerator startRoutine() {
						// Waits three frames before showing the start screen.
						yield return null;
						yield return null;
						yield return null;
						sc.changeScreen(screens.start);
				}

				/// <summary>
				/// Placement label passed to the no-ads purchase, based on the active screen.
				/// </summary>
				string screenName() {
						if (sc.active.value is PlayScreen) return "level";
						if (sc.active.value is LevelFinishedScreenForwardwer) return "lose-win";
						return "menu";
				}

				bool loadLevel(int level, WorldModel world, BaseCar car, CarSprites carSprites) {
						if (loadState != LoadState.MENU) {
								if (Log.isInfo) Log.info("Load level called in wrong state: " + loadState);
								return false;
						}
						// Set before any other work, so a second click during loading is rejected.
						loadState = LoadState.LOADING;

						world.levelStarted(level);

						// Each world sets its own gravity before its level scene loads.
						Physics2D.gravity = new Vector2(0, world.binding.gravity);

						screens.loading.gameObject.SetActive(true);

						// Level.onLoad is set before the load so the level scene can report back.
						// It then shows the play screen, moves to PLAYING and runs the world's
						// load callbacks.
						Level.onLoad = () => {
								screens.loading.gameObject.SetActive(false);
								screens.play.gameObject.SetActive(true);
								sc.changeScreen(screens.play.init(car, carSprites, world.binding, world.getLevelLabel(level)));
								loadState = LoadState.PLAYING;

								foreach (var l in world.onLoadCallbacks)
										l.run();
						};
						Application.LoadLevel(world.getLevelLabel(level));
						return true;
				}

				/// <summary>
				/// Sets up play for a level scene opened directly: it uses a fresh model of the
				/// first world, the first world's first car sprites and the label "Testing". The
				/// scene name is recorded for reloadTest.
				/// </summary>
				public void testMode() {
						var worldBinding = getGameData().worlds[0];
						Physics2D.gravity = new Vector2(0, worldBinding.gravity);

						testLevelName = Application.loadedLevelName;

						selectedWorld.value = new WorldModel(worldBinding);
						selectedWorld.value.unlockTemporary();

						screens.play.gameObject.SetActive(true);
						sc.changeScreen(
								screens.play.init(getCarPhysics(), worldBinding.cars[0], worldBinding, "Testing")
						);
				}

				BaseCar getCarPhysics() {
						var customCar = selectedWorld.value.binding.customCar;
						// A world's custom car overrides the default car from the inspector.
						return customCar ?? car;
				}

				void reloadTest() {
						// Making testMode the load hook means the reloaded scene comes back in
						// test mode instead of the normal flow.
						Level.onLoad = testMode;
						SceneManager.LoadScene(testLevelName);
				}

				public static void buttonEvent(string buttonName) {
						ObroVia.instance.analytics.Event("Button", "Click", buttonName);
				}
		}
}
