/*
 * Forwards UI calls to the car held by PlayScreen.instance, and does nothing while no car is
 * present.
 */
using Assets.Code.Screens;
using UnityEngine;

namespace Assets.Code {
  class CarFunctions : MonoBehaviour {
    public void setControlsActive(bool active) {
      var car = PlayScreen.instance.car;
      if (car == null) return;
      car.setControlsActive(active);
    }

    public void lockWheelPositions(bool locked) {
      var car = PlayScreen.instance.car;
      if (car == null) return;
      car.lockWheelPositions(locked);
    }
  }
}
