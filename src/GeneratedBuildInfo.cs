/*
 * What a build of the game generates: its identity, keys and flavour switches. Without Unity's
 * build step the values come from settings (environment variables), each empty when unset:
 *   GAME_BUNDLE_ID, GAME_BUNDLE_VERSION, GAME_PRODUCT_NAME, GAME_PRODUCT_SHORT_NAME  identity
 *   GAME_SENTRY_DSN           error reporting DSN, e.g. http://public:secret@127.0.0.1:8000/1
 *   GAME_ANDROID_PUBLIC_KEY   billing key (billing starts only with one)
 *   GAME_APTOIDE_PUBLIC_KEY   second store key for billing
 *   GAME_PLATFORM_SUBNAME     store flavour ("amazon" or empty)
 * The flavour is the free, ad-supported game: no premium, no free worlds, no test purchases.
 */
using System;

public static class GeneratedBuildInfo {
  static string setting(string name) => Environment.GetEnvironmentVariable(name) ?? "";

  public static readonly string
    bundleIdentifier = setting("GAME_BUNDLE_ID"),
    bundleVersion = setting("GAME_BUNDLE_VERSION"),
    productName = setting("GAME_PRODUCT_NAME"),
    productShortName = setting("GAME_PRODUCT_SHORT_NAME"),
    sentryDSN = setting("GAME_SENTRY_DSN"),
    androidPublicKey = setting("GAME_ANDROID_PUBLIC_KEY"),
    aptoidePublicKey = setting("GAME_APTOIDE_PUBLIC_KEY");
}

public static class Defines {
  public const bool PREMIUM = false, FREE_WORLDS = false, GAME_ORIGINAL = false, TEST_PURCHASES = false;
}

public static class Platform {
  public static readonly string name = "android", subname = Environment.GetEnvironmentVariable("GAME_PLATFORM_SUBNAME") ?? "";
}
