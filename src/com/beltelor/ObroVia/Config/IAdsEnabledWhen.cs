/*
 * When ads are on (AdsEnabledWhen holds the rules).
 */
namespace com.beltelor.ObroVia.Config {
  public interface IAdsEnabledWhen {}
}
