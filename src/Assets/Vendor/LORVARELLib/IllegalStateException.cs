/*
 * Thrown when an operation is called in a state that does not allow it.
 */
using System;

namespace com.beltelor.LORVARELLib {
  public class IllegalStateException : Exception {
    public IllegalStateException(string message) : base(message) {}
  }
}
