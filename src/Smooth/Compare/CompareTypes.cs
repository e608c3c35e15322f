/*
 * Comparer kinds, and the event types reported when comparers are registered, looked up or
 * created.
 */
namespace Smooth.Compare {
  public enum ComparerType {
    None,
    Comparer,
    EqComparer
  }

  public enum EventType {
    None,
    Registered,
    AlreadyRegistered,
    FindRegistered,
    FindUnregistered,
    EfficientDefault,
    InefficientDefault,
    InvalidDefault,
    CustomJit,
    FactoryJit
  }
}
