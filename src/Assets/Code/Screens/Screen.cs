/*
 * Base for screens: init(selectedWorld) turns the type name into a readable screen name, stores
 * the world source and then calls the overridable init hook. The virtual properties tell the
 * controller whether to show the background and whether to record the screen in history.
 */
using System;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens {
  public class Screen : MonoBehaviour {
    protected IRxVal<Assets.Code.Models.WorldModel> selectedWorld;
    [NonSerialized] public string baseScreenName;
    protected string nameSuffix = string.Empty;

    public virtual bool useBackground { get { return true; } }
    public virtual bool recordInHistory { get { return true; } }

    public virtual void disable() { }

    public virtual void tick() { }

    protected virtual void init() { }

    public void init(IRxVal<Assets.Code.Models.WorldModel> selectedWorld) {
      // Removes "Screen" from the type name and puts a space between a lowercase letter and a
      // following capital, so LevelSelectScreen becomes "Level Select".
      var baseName = GetType().Name.Replace("Screen", "");
      baseScreenName = Regex.Replace(baseName, "([a-z])([A-Z])", "$1 $2");
      this.selectedWorld = selectedWorld;
      init();
    }

    /// <summary>
    /// Appends nameSuffix after a space when it is non-empty.
    /// </summary>
    public string analyticsScreenName {
      get {
        var n = baseScreenName;
        if (nameSuffix != string.Empty)
          n += " " + nameSuffix;
        return n;
      }
    }
  }
}
