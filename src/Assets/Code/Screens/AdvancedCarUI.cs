/*
 * Maps touch buttons, arrow and space keys and, when enabled, device tilt into the car input that
 * the play screen reads each fixed update. It also shows flip and perfect-run feedback driven by
 * the car's observables. init must run before input is read, because it sets useAccelerometer from
 * the stored setting and switches between the tilt and key control groups. Flip texts play through
 * paused DOTween sequences that are built once and restarted on each flip. setTilt eases a tilt
 * bar indicator toward a target offset.
 */
using com.beltelor.LORVARELLib.Components;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens
{
    public class AdvancedCarUI : CustomPlayUI
    {
        public GameObject tiltControlsParent, keyControlsParent;
        public GameObject tiltBar;
        public RectTransform tiltIndicator;
        public float tiltIndicatorMaxOffset;
        public Text text;
        public GameObject backFlipText, frontFlipText;
        public DOTweenAnimation backFlipAnim, frontFlipAnim;

        public GameObject perfectRun;

        public UIDownUp leftButton, rightButton, leftButton2, rightButton2, leftTilt, rightTilt;

        public override bool keepDefaultButton { get { return false; } }

        bool useAccelerometer;

        public void init(AdvancedCar car)
        {
            // The sequences are built once here with auto-kill off, so each flip can Restart them
            // instead of creating a new tween.
            var backTween=textTween(backFlipText, backFlipAnim);
            var frontTween=textTween(frontFlipText, frontFlipAnim);

            // t._1 is true for a back flip; the count in t._2 is read but does not decide which
            // animation plays.
            car.flipPerformed.subscribe(t =>
            {
                var back = t._1;
                var count = t._2;
                if (back)
                {
                    backTween.Restart();
                }
                else
                {
                    frontTween.Restart();
                }
            });

            car.perfectRun.subscribe(val =>
            {
                perfectRun.SetActive(val);
            });

            setAccelerometer(Settings.accelerometerControls.value);
        }

        void setAccelerometer(bool val)
        {
            useAccelerometer = val;
            tiltControlsParent.SetActive(val);
            keyControlsParent.SetActive(!val);
        }

        public override PlayScreen.CarInput fixedUpdateControls()
        {
            bool gas = false, brake = false;
            var zAxis = 0f;
            if (useAccelerometer)
            {
                // Device acceleration x is negated and doubled, so a right tilt of x = 0.5 gives
                // zAxis -1, the same sign the right tilt button produces.
                zAxis = - Input.acceleration.x*2;
            }
            gas = goForwardTouching();
            gas |= Input.GetKey(KeyCode.UpArrow);
            gas |= Input.GetKey(KeyCode.Space);

            brake = goBackTouching();
            brake |= Input.GetKey(KeyCode.DownArrow);

            // The buttons add to the accelerometer value instead of replacing it, and holding both
            // tilt buttons cancels out to no change.
            if (tiltRightTouching())
            {
                zAxis--;
            }

            if (tiltLeftTouching())
            {
                zAxis++;
            }

            return new PlayScreen.CarInput(gas, brake, zAxis);
        }

        bool tiltLeftTouching()
        {
           return Input.GetKey(KeyCode.LeftArrow) || leftTilt.isDown;
        }

        bool tiltRightTouching()
        {
            return Input.GetKey(KeyCode.RightArrow) || rightTilt.isDown;
        }

        bool goForwardTouching()
        {
            // Right-side buttons accelerate and left-side buttons brake.
            return rightButton.isDown || rightButton2.isDown;
        }

        bool goBackTouching()
        {
            return leftButton.isDown || leftButton2.isDown;
        }

        Sequence textTween(GameObject flipText, DOTweenAnimation flipAnim)
        {

            flipText.SetActive(true);
            flipText.SetActive(false);
            // The sequence shows the text, plays the animation set in the inspector, holds for 2
            // seconds, then hides the text; it stays paused until Restart.
            return DOTween.Sequence()
               .Pause()
               .SetAutoKill(false)
               .AppendCallback(() => flipText.SetActive(true))
               .Append(flipAnim.tween)
               .AppendInterval(2)
               .AppendCallback(() => flipText.SetActive(false));
        }

        public void setTilt(float tilt)
        {
            var pos = tiltIndicator.anchoredPosition;
            // Each frame moves a fraction of the remaining gap: with deltaTime 0.02 it covers 14%,
            // so the indicator eases toward -tilt * tiltIndicatorMaxOffset instead of jumping;
            // tilt 1 with an offset of 100 targets x = -100.
            pos.x = Mathf.Lerp(pos.x, -tilt * tiltIndicatorMaxOffset, Time.deltaTime * 7);
            tiltIndicator.anchoredPosition = pos;
        }
    }
}
