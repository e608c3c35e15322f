/*
 * Gives each AdNetwork value a fixed lowercase string identifier, kept in one static table and
 * read through the name() extension method.
 */
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.ObroVia.AdNetworks {
  public static class AdNetworkNames {
    /// <summary>
    /// Every key and every value in this table is distinct; variants of one network get a suffix,
    /// such as "supersonic" and "supersonic-video", or "wapstart" and "wapstart-2".
    /// </summary>
    public static readonly BiMap<AdNetwork, string> map = new BiMap<AdNetwork, string>{
        { AdNetwork.AdBuddiz, "adbuddiz" },
        { AdNetwork.AdColony, "adcolony" },
        { AdNetwork.AdMob, "admob" },
        { AdNetwork.UnityAds, "unityads" },
        { AdNetwork.AppLovin, "applovin" },
        { AdNetwork.Chartboost, "chartboost" },
        { AdNetwork.iAd, "iad" },
        { AdNetwork.InMobi, "inmobi" },
        { AdNetwork.Inneractive, "inneractive" },
        { AdNetwork.RevMob, "revmob" },
        { AdNetwork.Vungle, "vungle" },
        { AdNetwork.MoPub, "mopub" },
        { AdNetwork.StartApp, "startapp" },
        { AdNetwork.Supersonic, "supersonic" },
        { AdNetwork.Smaato, "smaato" },
        { AdNetwork.OGury, "ogury" },
        { AdNetwork.SuperAwesome, "superawesome" },
        { AdNetwork.SuperAwesomeVideo, "superawesome-video" },
        { AdNetwork.SupersonicVideo, "supersonic-video" },
        { AdNetwork.InLocoMedia, "inlocomedia" },
        { AdNetwork.WapStart, "wapstart" },
        { AdNetwork.WapStart2, "wapstart-2" },
        { AdNetwork.Kidoz, "kidoz" },
        { AdNetwork.TestNetwork, "test-network" }
    };

    /// <summary>
    /// Looks the network up in map with its indexer, so a network added to the enum needs an entry
    /// above before it can be named this way.
    /// </summary>
    public static string name(this AdNetwork network) { return map[network]; }
  }
}
