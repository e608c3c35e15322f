// Stand-in for Destructible2D's D2dDestructible (namespace Destructible2D): the split-end event that listeners
// join. Nothing here splits sprites, so the event is raised by whoever splits one.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Destructible2D {
  public class D2dDestructible : MonoBehaviour {
    [Serializable] public class D2dDestructibleListEvent : UnityEvent<List<D2dDestructible>> {}

    public D2dDestructibleListEvent OnEndSplit = new D2dDestructibleListEvent();
  }
}
