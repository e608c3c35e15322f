/*
 * Pages the selected world's cars through a fixed set of pageSize button copies and emits the
 * clicked car on carClick. init clones the template button once, wires prev and next to change
 * page, and refreshes whenever selectedWorld pushes a new world. refresh clamps the page and
 * rebinds the buttons. A click looks up its car from the current page when it happens, so each
 * button keeps a fixed slot number while the car behind it changes.
 */
using System.Collections.Generic;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens
{
    public class CarSelectScreen : Screen
    {
        [SerializeField] private GameObject grid = null;
        [SerializeField] private CarButton button = null;
        [SerializeField] private UIClickForwarder nextButton = null, prevButton = null;
        [SerializeField] private int pageSize = 4;

        private readonly List<CarButton> buttons = new List<CarButton>();
        private int page;

        readonly Subject<CarSprites> _carClick = new Subject<CarSprites>();

        public Observable<CarSprites> carClick { get { return _carClick; } }

        private CarSprites[] cars;
        int itemCount { get { return cars.Length; } }

        int startIndex { get { return page*pageSize; } }

        /// <summary>
        /// This is ceiling division: 9 cars with pageSize 4 give 8/4+1 = 3 pages, and 0 cars give 1
        /// page because -1/4 truncates to 0.
        /// </summary>
        int pageCount { get { return ((itemCount - 1) / pageSize + 1); } }

        protected override void init()
        {
            button.gameObject.SetActive(false);
            for (var i = 0; i < pageSize; i++)
            {
                var b = Instantiate(button);
                b.init(grid.transform);
                // The index is copied into a local so each lambda captures its own slot and not
                // the loop variable.
                var number = i;
                b.onClick.subscribe(_ => buttonClicked(number));
                buttons.Add(b);
            }

            prevButton.onClick.subscribe(_ =>
            {
                Main.buttonEvent("Car prev button");
                page--;
                refresh();
            });

            nextButton.onClick.subscribe(_ =>
            {
                Main.buttonEvent("Car next button");

                page++;
                refresh();
            });

            selectedWorld.subscribe(w =>
            {
                cars = w.binding.cars;
                refresh();
            });

        }

        void buttonClicked(int number)
        {
            // Slot 1 on page 2 with pageSize 4 picks cars[9].
            _carClick.push(cars[startIndex + number]);
        }

        void refresh()
        {
            // Clamping keeps page in range after prev, next or a switch to a world with fewer
            // cars; with no cars the page becomes 0 and every button is hidden.
            page = Mathf.Clamp(page, 0, pageCount - 1);
            
            prevButton.gameObject.SetActive((page > 0));
            nextButton.gameObject.SetActive((page < pageCount -1));

            for (var i = 0; i < buttons.Count; i++)
            {
                var carIndex = startIndex + i;
                // Slots past the last car are hidden, so on the last page of 9 cars only slot 0
                // shows.
                var active = carIndex < itemCount;
                buttons[i].gameObject.SetActive(active);
                if (active)
                {
                    buttons[i].setCar(cars[carIndex]);

                }
            }
        }

    }
}
