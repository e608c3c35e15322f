/*
 * Void Act delegates for up to three parameters and Fn delegates returning R for up to three
 * parameters, declared in System.
 */
namespace System {
  public delegate void Act();
  public delegate void Act<in P1>(P1 p1);
  public delegate void Act<in P1, in P2>(P1 p1, P2 p2);
  public delegate void Act<in P1, in P2, in P3>(P1 p1, P2 p2, P3 p3);
  public delegate R Fn<out R>();
  public delegate R Fn<in P1, out R>(P1 p1);
  public delegate R Fn<in P1, in P2, out R>(P1 p1, P2 p2);
  public delegate R Fn<in P1, in P2, in P3, out R>(P1 p1, P2 p2, P3 p3);
}
