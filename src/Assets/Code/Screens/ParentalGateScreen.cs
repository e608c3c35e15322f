/*
 * Shows a parental gate that asks a random "n x 5" multiplication and offers six numbered buttons,
 * exactly one of which is given the correct product. firstInit must supply the ScreenController
 * before any click, and init(Action) picks a new question each time the gate is opened. A correct
 * click goes back and then runs the success callback; a wrong click shows a short message and goes
 * back without running it.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Assets.Code.Advanced;
using Assets.Code.Models;
using Assets.Code.GamePlugins;
using com.beltelor.ObroVia;
using Assets.Code.Sounds;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class ParentalGateScreen : Screen {
    [SerializeField] private GameObject grid;
    [SerializeField] private ParentalButton button;
    [SerializeField] private Text questionText;
    List<ParentalButton> buttons = new List<ParentalButton>();
    Action onSuccess;
    int answer;
    ScreenController sc;

    /// <summary>
    /// The serialized button acts only as a template: six clones are added to the grid and wired to
    /// clicked, then the template itself is hidden.
    /// </summary>
    protected override void init() {
      for (int i = 0; i < 6; i++) {
        ParentalButton b = Instantiate(button);
        b.transform.SetParent(grid.transform, false);
        b.gameObject.SetActive(true);
        b.onClick.subscribe(clicked);
        buttons.Add(b);
      }
      button.gameObject.SetActive(false);
    }

    void clicked(int number) {
      // Ignores clicks that arrive while another screen is on top.
      if (sc.active.value != this) return;
      if (number == answer) {
        ObroVia.instance.analytics.Event("Parental Gate", "Success");
        // Goes back before invoking onSuccess, so the callback runs with the gate already left.
        sc.back();
        onSuccess();
      } else {
        ObroVia.instance.analytics.Event("Parental Gate", "Failed");
        Dialog.createShortInfo("Wrong answer", 200);
        sc.back();
      }
    }

    public void firstInit(ScreenController sc) { this.sc = sc; }

    public ParentalGateScreen init(Action onSuccess) {
      this.onSuccess = onSuccess;
      randomQuestion();
      return this;
    }

    void randomQuestion() {
      // Random.Range on ints excludes the upper bound, so lhs is 5..9 and the answer is 25..45;
      // for example lhs 7 gives "7 x 5 = ?" with answer 35.
      int lhs = UnityEngine.Random.Range(5, 10);
      int rhs = 5;
      answer = lhs * rhs;
      questionText.text = lhs + " x " + rhs + " = ?";

      // One button at random is overwritten with the answer; the others get decoys from 10..99.
      int idx = UnityEngine.Random.Range(0, buttons.Count);
      for (int i = 0; i < buttons.Count; i++) {
        int number = UnityEngine.Random.Range(10, 100);
        if (i == idx) number = answer;
        buttons[i].init(number);
      }
    }
  }
}
