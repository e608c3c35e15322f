/*
 * End-of-level screen that shows won or lost and counts time and score up from zero to their
 * targets, one unit per frame. init runs through ForwardedScreen with world already set. It merges
 * the two restart buttons into one stream, styles every text with the world's colors and outlines,
 * and binds the counters to their labels. refresh sets the result and the targets and restarts the
 * counters.
 */
using System.Linq;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens
{
    public class LevelFinishedScreen : ForwardedScreen
    {
        [SerializeField] private GameObject wonGO = null;
        [SerializeField] private GameObject lostGO = null;
        [SerializeField] private UIClickForwarder restart = null;
        [SerializeField] private UIClickForwarder restart2 = null;
        [SerializeField] private UIClickForwarder next = null;

        [SerializeField] private Text timeText = null, coinsText = null;

        readonly RxRef<int> timeCurrent = new RxRef<int>(0),
                            scoreCurrent = new RxRef<int>(0);

        public IObservable<Unit> restartClick;
        public IObservable<Unit> nextClick;

        int timeTarget;
        int scoreTarget;

        protected override void init()
        {
            // Either restart button pushes to restartClick.
            restartClick = restart.onClick.join(restart2.onClick);
            nextClick = next.onClick;

            textOutlines(world);

            timeCurrent.subscribe(v => timeText.text = v + "s");
            scoreCurrent.subscribe(v => coinsText.text = v.ToString());
        }

        public virtual void refresh(LevelCompletedData data, Option<AdvancedLevelResult> advancedResult)
        {
            wonGO.SetActive(data.won);
            lostGO.SetActive(!data.won);
            // Both counters reset so Update counts up again on every refresh.
            timeCurrent.value = scoreCurrent.value = 0;
            // Time is floored, so 12.9 seconds shows as 12s.
            timeTarget = Mathf.FloorToInt(data.time);
            // Score is five per coin plus 20, so 3 coins give 35.
            scoreTarget = data.coins*5+20;
        }

        public void Update()
        {

            // Each counter moves one step per frame, so a target of 35 takes 35 frames to reach.
            if(timeCurrent.value < timeTarget) timeCurrent.value++;
            if(scoreCurrent.value < scoreTarget) scoreCurrent.value++;
        }


    
        void textOutlines(WorldModel world)
        {
            // Inactive texts are included, so both the won and the lost panels are styled.
            var texts = GetComponentsInChildren<Text>(true);
            var outlines =
                texts.Select(t => t.gameObject.AddComponent<SuperOutline>())
                    .ToArray();

            foreach (var outline in outlines)
            {
                // Each outline uses distance 7 and count 15 and ignores the graphic's alpha.
                outline.effectDistance = Vector2.one*7;
                outline.count = 15;
                outline.useGraphicAlpha= false;
            }


            foreach (var text in texts)
            {
                text.color = world.binding.levelButtonColor;
            }

            foreach (var outline in outlines)
            {
                outline.effectColor = world.binding.levelButtonOulineColor;
            }

        }
    }
}
