/*
 * World selection screen that clones a template WorldButton for each world and forwards button
 * clicks as the chosen WorldModel on worldClick. It refreshes each button's world on init and
 * whenever the screen is enabled. The button list is filled only by init, so before that refresh
 * and tick loop over nothing.
 */
using System.Collections.Generic;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens
{
    public class WorldSelectScreen : Screen
    {
        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private GameObject grid;

        [SerializeField]
        private WorldButton button;

        private List<WorldButton> buttons = new List<WorldButton>();

        private readonly Subject<WorldModel> _worldClick = new Subject<WorldModel>();
        public Observable<WorldModel> worldClick { get { return _worldClick; } }

        private WorldModel[] worlds;

        public UIClickForwarder buyAll;

        public void init(WorldModel[] worlds)
        {
            this.worlds = worlds;
            for (var i = 0; i < worlds.Length; i++)
            {
                var but = Instantiate(button);
                but.transform.SetParent(grid.transform, false);
                but.gameObject.SetActive(true);
                // A per-iteration copy of the index, so each click handler reports its own world
                // rather than the loop's final value.
                var number = i;
                but.onClick.subscribe(_ => worldClicked(number));
                but.setIndex(i + 1);
                buttons.Add(but);
            }

            // The template itself is hidden after cloning, so only the clones are visible.
            button.gameObject.SetActive(false);
            refresh();
        }

        internal void OnEnable()
        {
            refresh();
        }

        private void worldClicked(int number)
        {
            _worldClick.push(worlds[number]);
        }

        public void refresh()
        {
            for (var i = 0; i < buttons.Count; i++)
            {
                buttons[i].gameObject.SetActive(true);
                buttons[i].setWorld(worlds[i]);
            }
        }

        public override void tick()
        {
            for (int index = 0; index < buttons.Count; index++)
                if (buttons[index].gameObject.activeSelf) buttons[index].tick();
        }
    }
}
