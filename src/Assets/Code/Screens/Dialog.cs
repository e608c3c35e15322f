/*
 * Pooled modal dialogs with a message, up to two colored buttons, an optional close button and an
 * optional text input. init must run once with the prefab and parent before create is used. create
 * borrows a dialog, resets its layout and buttons, records it as currentDialog unless it is
 * created separately, and slides it in. close hides the overlay and slides the dialog out before
 * destroy. destroy clears currentDialog, resets the click forwarders and returns the dialog to the
 * pool, and handleBack lets a back action close the current dialog.
 */
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens
{
    public class Dialog : MonoBehaviour
    {
        private static Transform defaultParent;
        static GameObjectPool<Dialog> pool;
        /// <summary>
        /// Set only for dialogs that have an overlay; handleBack and destroy both depend on it.
        /// </summary>
        public static Dialog currentDialog;

        public Text text;
        public GameObject closeButton, button1, button2;
        public GameObject overlay;

        public Sprite greenSprite, orangeSprite;
        public Color greenColor, orangeColor;

        public InputField input;

        [System.NonSerialized] public bool useAnimation;

        /// <summary>
        /// Returns true when an open dialog took the back action, and false when none is open.
        /// </summary>
        public static bool handleBack()
        {
            if (currentDialog != null)
            {
                currentDialog.close();
                return true;
            }

            return false;
        }

        public static void init(Dialog prefab, Transform defaultParent)
        {
            Dialog.defaultParent = defaultParent;
            // New dialogs are made from the prefab on demand, and the clearing callback empties
            // the input field so a reused dialog does not show old text.
            pool = new GameObjectPool<Dialog>(
                "Dialog pool",
                () => Instantiate(prefab),
                dialog => dialog.input.text = "",
                dialog => { }
                );
        }

        public static Dialog createShortInfo(string text, float height = 200)
        {
            // A short info box has one orange Close button, no corner close button and a fixed
            // width of 600.
            return create(text, "Close", ButtonColor.ORANGE, closeButton: false, width: 600, height: height);
        }

        public static Dialog create(string text, string button1Text = null, ButtonColor button1Color = ButtonColor.ORANGE, string button2Text = null, ButtonColor button2Color = ButtonColor.GREEN, bool closeButton = true, bool instantiateSeparatly = false, bool useInput = false, float width = 600, float height = 350, bool closeOnAnyButton = true)
        {

            var dialog = pool.borrow();
            // worldPositionStays is false, so the size and anchored position set next apply in the
            // parent's space.
            dialog.transform.SetParent(defaultParent, false);
            var rect = dialog.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(width, height);
            rect.anchoredPosition = Vector3.zero;
            dialog.text.text = text;
            dialog.closeButton.SetActive(closeButton);
            // A dialog created separately has no blocking overlay and no animation, and it is not
            // tracked as currentDialog.
            dialog.overlay.SetActive(!instantiateSeparatly);

            dialog.input.gameObject.SetActive(useInput);
            if(useInput) dialog.placeHolder.text = "Enter text...";


            // A null label hides that button; with closeOnAnyButton set, each shown button also
            // closes the dialog when clicked.
            dialog.setupButton(dialog.button1, button1Text, button1Color, closeOnAnyButton);
            dialog.setupButton(dialog.button2, button2Text, button2Color, closeOnAnyButton);
            // The close button is subscribed even when closeButton is false and it is hidden.
            dialog.onClose.subscribe(_ => dialog.close());

            dialog.useAnimation = !instantiateSeparatly;
            
            if (!instantiateSeparatly) currentDialog = dialog;
            dialog.show();
            
            return dialog;
        }

        public IObservable<Unit> onClose
        {
            get { return closeButton.uiClick(); }
        }

        public IObservable<Unit> onButton1
        {
            get { return button1.uiClick();}
        }

        public IObservable<Unit> onButton2
        {
            get { return button2.uiClick(); }
        }

        /// <summary>
        /// Each read builds a new subject fed by all three buttons, so subscribe to one instance to
        /// get every kind of click.
        /// </summary>
        public IObservable<Button> onButton
        {
            get
            {
                var s = new Subject<Button>();
                onClose.subscribe(_ => s.push(Button.CLOSE));
                onButton1.subscribe(_ => s.push(Button.BUTTON1));
                onButton2.subscribe(_ => s.push(Button.BUTTON2));
                return s;
            }
        }

        public Text placeHolder
        {
            get{return input.placeholder.GetComponent<Text>();}
        }

        public enum Button
        {
            CLOSE, BUTTON1, BUTTON2
        }

        public enum ButtonColor
        {
            GREEN,ORANGE
        }

        public void setupButton(GameObject button, string text, ButtonColor color, bool subscribeClose)
        {
            if (text == null)
            {
                button.SetActive(false);
            }
            else
            {
                button.SetActive(true);
                var t = button.GetComponentInChildren<Text>();
                t.text = text;
                // The label color and the sprite follow the same choice, so GREEN uses greenColor
                // and greenSprite.
                t.color = (color == ButtonColor.GREEN) ? greenColor : orangeColor;
                button.GetComponent<Image>().sprite = (color == ButtonColor.GREEN) ? greenSprite : orangeSprite;
               
                if (subscribeClose) button.uiClick().subscribe(_ => close());
            }
        }
        
        public float  animationDuration = 0.4f;

        public void show()
        {
            if (useAnimation)
            {
                // From() animates from local y 1000 to the current position, so the dialog slides
                // down into place.
                transform.DOLocalMoveY(1000, animationDuration).From();
            }
        }

        public void close()
        {
            // The overlay hides at once, so whatever is behind the dialog can be reached during
            // the slide-out.
            overlay.gameObject.SetActive(false);
            if (useAnimation)
            {
                // The dialog slides toward local y -1000 and goes back to the pool only when that
                // tween completes.
                transform.DOLocalMoveY(-1000, animationDuration).OnComplete(destroy);
            }
            else
            {
                destroy();
            }
        }

        public void destroy()
        {
            if (currentDialog == this) currentDialog = null;
            // Click forwarders are reset before pooling, so the next create starts with reset
            // buttons.
            foreach (var clickForwarder in GetComponentsInChildren<UIClickForwarder>())
            {
                clickForwarder.reset();
            }
            pool.release(this);
        }
    }
}
