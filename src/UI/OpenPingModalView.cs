/*
 * A singleton modal that shows a title, a message, one button per given name and a public/private
 * toggle. It reports the tapped button's label and the privacy choice to a caller-supplied
 * delegate. ShowAlert clears buttons left from a previous call, clones the hidden prototype for
 * each name and runs the appear lifecycle. ButtonTapped hides the modal and then invokes the
 * stored delegate, which Hide clears afterwards.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    public class OpenPingModalView : UIView
    {
        public static OpenPingModalView Instance;

        public delegate void AlertButtonTappedDelegate(string button, bool isPrivate);

        public AlertButtonTappedDelegate alertButtonDelegate;

        public TMP_Text title;
        public TMP_Text message;
        public Button buttonPrototype;
        public Toggle publicToggle;
        public Toggle privateToggle;

        private List<Button> buttons = new List<Button>();

        public override void Awake()
        {
            base.Awake();
            // The prototype stays hidden and serves only as a template for clones.
            buttonPrototype.gameObject.SetActive(false);

            Instance = this;
            // A higher depth makes this camera render after lower-depth cameras, so the modal
            // draws over them.
            camera.depth += 2;

            // Runs the full disappear lifecycle so the modal starts hidden.
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        /// <summary>
        /// Shows a message to the user with buttons to set a visibility status
        /// </summary>
        /// <param name="title">The title of the modal</param>
        /// <param name="message">The message of the modal</param>
        /// <param name="buttonNames">The buttons of the modal</param>
        public void ShowAlert(string title, string message, string[] buttonNames, AlertButtonTappedDelegate alertButtonDelegate)
        {
            this.alertButtonDelegate = alertButtonDelegate;

            Clean();

            this.title.text = title;
            this.message.text = message;

            // Add all the buttons
            for (int i = 0; i < buttonNames.Length; i ++)
            {
                Button button = Instantiate(buttonPrototype);
                // Parented beside the prototype with worldPositionStays false, so clones take the
                // container's layout.
                button.transform.SetParent(buttonPrototype.transform.parent, false);
                button.GetComponentInChildren<TMP_Text>().text = buttonNames[i];
                button.gameObject.SetActive(true);
                buttons.Add(button);
            }
            // Each alert opens on public, and the privacy choice is read only from publicToggle.
            publicToggle.isOn = true;
            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
        }
        public void Hide(System.Action OnAnimationFinished = null)
        {
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();

            // The callback runs before the delegate is cleared, because ButtonTapped's callback
            // reads alertButtonDelegate.
            OnAnimationFinished?.Invoke();
            alertButtonDelegate = null;
        }

        void Clean()
        {
            foreach (Button b in buttons)
                Destroy(b.gameObject);
            buttons = new List<Button>();
        }

        /// <summary>
        /// Triggered when user taps on one of the buttons in the informer
        /// </summary>
        public void ButtonTapped(Button button)
        {
            string buttonText = button.GetComponentInChildren<TMP_Text>().text;
            // Label and toggle are read before hiding; isPrivate is true when publicToggle is off.
            bool isPrivate = !publicToggle.isOn;
            Hide(() => {
                if (alertButtonDelegate != null)
                    alertButtonDelegate(buttonText, isPrivate);
            });
        }
    }
}
