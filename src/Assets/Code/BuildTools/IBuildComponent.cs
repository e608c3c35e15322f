/*
 * Declares two build hooks: one runs a step, one rewrites the scene list.
 */
using System.Collections.Generic;

namespace Assets.Code.BuildTools {
  interface IBuildComponent {
    void run();
  }

  interface IBuildSceneList {
    List<string> modifySceneList(List<string> scenes);
  }
}
