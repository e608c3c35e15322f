/*
 * Builds a grid of levelsPerScreen level buttons numbered from 1 and emits the clicked level
 * number on levelClick. init clones the template once and then hides it. OnEnable binds every
 * button to the current world each time the screen is shown.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens
{
    public class LevelSelectScreen : ForwardedScreen
    {
        [SerializeField] private GameObject grid = null;
        [SerializeField] private LevelButton button = null;
        [SerializeField] private int levelsPerScreen = 12;

        private readonly List<LevelButton> buttons = new List<LevelButton>();

        readonly Subject<int> _levelClick = new Subject<int>();

        public Observable<int> levelClick { get { return _levelClick; } }

        protected override void init()
        {
            for (var i = 0; i < levelsPerScreen; i++)
            {
                var b = Instantiate(button);
                b.transform.SetParent(grid.transform, false);
                // Copies are activated explicitly, so they show whatever state the template is in.
                b.gameObject.SetActive(true);
                // Numbers start at 1, so the first button pushes 1; the local copy gives each
                // lambda its own number.
                var number = i+1;
                b.onClick.subscribe(_ => _levelClick.push(number));
                b.init(i + 1);
                buttons.Add(b);
            }

            button.gameObject.SetActive(false);

        }

        public void OnEnable()
        {
            for (var i = 0; i < buttons.Count; i++)
            {
                // buttons stays empty until init runs, so an enable before init binds nothing.
                buttons[i].setWorld(world, i+1);
            }
        }
    }
}
