/*
 * Holds an offerwall as exactly one of two function sets: left for offerwalls the game shows
 * itself, right for those the SDK enables and disables. The single-set constructors pick the
 * matching side, and withFns replaces the contents.
 */
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.ObroVia.AdNetworks {
    public struct LorvarelOfferwall {
        public readonly Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns;

        public LorvarelOfferwall(Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns) { this.fns = fns; }

        public LorvarelOfferwall(GameHandledOfferwallFns fns) : this(fns.left().r<SdkHandledOfferwallFns>()) { }

        public LorvarelOfferwall(SdkHandledOfferwallFns fns) : this(fns.right().l<GameHandledOfferwallFns>()) { }

        public LorvarelOfferwall withFns(Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns) =>
            new LorvarelOfferwall(fns);

        public override string ToString() => $"{nameof(LorvarelOfferwall)}[{nameof(fns)}: {fns}]";
    }
}
