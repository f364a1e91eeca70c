/*
 * Singleton popup for short notifications. It draws above other views and closes itself five
 * seconds after each show. It starts hidden, and the view's disappear and appear callbacks run
 * around every visibility change.
 */
using UIToolkit.UI;
using TMPro;
using UnityEngine;

namespace WOK.UI
{
    public class NotifiactionPopupView : UIView
    {
        public static NotifiactionPopupView Instance;

        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text messageText;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
            // Raising the camera depth by 2 draws this view after lower-depth cameras, so it sits
            // on top.
            camera.depth += 2;
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        public void ShowNotification(string title, string message)
        {
            titleText.text = title;
            messageText.text = message;
            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
            // Auto-close after 5 seconds; the method is found by name, so renaming
            // CloseButtonTapped breaks it. An earlier notification's timer is cancelled first.
            CancelInvoke();
            Invoke("CloseButtonTapped", 5);
        }

        public void CloseButtonTapped()
        {
            Hide();
        }

        public void Hide()
        {
            // Stops a pending auto-close so that a manual close leaves no timer running.
            CancelInvoke();
            this.ViewWillDissappear();
            this.SetVisible(false);
            this.ViewDisappeared();
        }
    }
}
