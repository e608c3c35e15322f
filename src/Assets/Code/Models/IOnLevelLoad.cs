/*
 * Declares a parameterless run callback, named for level loading.
 */
using UnityEngine;

namespace Assets.Code.Models {
  public interface IOnLevelLoad {
    void run();
  }
}
