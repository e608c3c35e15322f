// Stands in for the Batch Unity SDK's unlock data types (offers, features, resources, redeem-code failures) and
// BatchPlugin.Unlock.RedeemCode; no Batch server, so a code is recorded and never redeemed.
using System.Collections.Generic;

namespace Batch {
  public class BatchPlugin {
    public readonly UnlockModule Unlock = new UnlockModule();
  }

  public class UnlockModule {
    public readonly List<string> codes = new List<string>();
    public void RedeemCode(string code) => codes.Add(code);
  }

  public class Feature {
    public string Reference;
  }

  public class Resource {
    public string Reference;
    public int Quantity;
  }

  public class Offer {
    public string Reference;
    public IEnumerable<Resource> Resources = new List<Resource>();
    public List<Feature> Features = new List<Feature>();
  }

  public enum FailReason { NetworkError, CodeError }

  public enum CodeErrorInfoType {
    AlreadyAcquired, AlreadyConsumed, CapReached, Expired, InvalidCode, NotFulfilled, NotYetStarted,
    NotYetStartedForUser, Unsupported, ServerError, Inactive
  }

  public class CodeErrorInfo {
    public CodeErrorInfoType Type;
  }
}
