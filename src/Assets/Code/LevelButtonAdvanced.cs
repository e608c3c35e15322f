/*
 * Extends the level button with four star images. After the base styling, each star is shown or
 * hidden from the matching flag in the world's achievements for that level.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  class LevelButtonAdvanced : LevelButton{
    public Image star1;
    public Image star2;
    public Image star3;
    public Image specialStar;

    public override void setWorld(WorldModel world, int level) {
      base.setWorld(world, level);
      var got = world.getAchievements(level);
      setStar(star1, got._1);
      setStar(star2, got._2);
      setStar(star3, got._3);
      setStar(specialStar, got._4);
    }

    /// <summary>
    /// The star is shown by activating its game object, not by enabling the image.
    /// </summary>
    static void setStar(Image image, bool got) {
      image.gameObject.SetActive(got);
    }
  }
}
