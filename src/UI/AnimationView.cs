/*
 * Shows a gift animation in a full view with skip and sound controls, and calls the caller's
 * delegate two seconds after the controller reports that the animation finished. ShowAnimation
 * subscribes to the sound toggle and opens the view. Hide fades the gift image over the given
 * delay, then stops and destroys the animation, unsubscribes and closes the view. The single
 * sequence field is shared, so Hide kills any pending completion wait before it starts its fade.
 */
using DG.Tweening;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;

namespace WOK.UI {
    public class AnimationView : UIView {
        public static AnimationView Instance;

        #region Animation Methods
        public GiftAnimationsController GiftAnimationsController;
        public RawImage giftRawImage;

        private Sequence sequence;
        public Button buttonSkip;
        public UIAnimationSoundToggle soundToggle;

        #endregion
        /// <summary>
        /// Instance points at the last view to wake, which starts closed after running the
        /// disappear hooks once.
        /// </summary>
        public override void Awake () {
            Instance = this;
            ViewWillDissappear ();
            SetVisible (false);
            ViewDisappeared ();
        }

        public void ShowAnimation (string animationName, CompleteAnimationDelegate completeAnimationDelegate) {
            this.completeAnimationDelegate = completeAnimationDelegate;
            Clean ();
            soundToggle.Init (true);
            soundToggle.OnToggleChanged += OnToggleChanged;

            // Brings the image back to full opacity, since Hide leaves it faded to 0.
            giftRawImage.DOFade (1f, 0.1f).SetEase (Ease.Linear);
            buttonSkip.gameObject.SetActive (true);
            soundToggle.gameObject.SetActive (true);
            GiftAnimationsController.ShowAnimation (animationName, soundToggle.IsOn, () => {
                buttonSkip.gameObject.SetActive (false);
                soundToggle.gameObject.SetActive (false);
                sequence = DOTween.Sequence ();
                sequence.AppendInterval (2).OnComplete (() => {
                    // This checks the parameter, not the field, so clearing the field in Hide does
                    // not cancel the call; only killing the sequence does.
                    if (completeAnimationDelegate != null) {
                        completeAnimationDelegate ();
                    }
                });
            }
            );

            ViewWillAppear ();
            SetVisible (true);
            ViewAppeared ();
        }

        //This function Release and/or Destroy an Animation within the Prefab
        public void Hide (float delay = 0f) {
            // Kill does not run OnComplete, so a pending two second wait ends without calling the
            // delegate.
            if (sequence != null) {
                sequence.Kill ();
            }
            sequence = DOTween.Sequence ();

            // With the default delay of 0 the fade is instant, but the cleanup still waits for the
            // sequence to reach its callback.
            sequence.Append (giftRawImage.DOFade (0, delay).SetEase (Ease.Linear));
            sequence.AppendCallback (() => {
                StopGiftAnimation();
                GiftAnimationsController.DestroyAnimation();
                // The handler is added only in ShowAnimation and removed only here, so each show
                // needs a matching Hide to leave no extra subscription.
                soundToggle.OnToggleChanged -= OnToggleChanged;
                ViewWillDissappear();
                SetVisible(false);
                ViewDisappeared();
                completeAnimationDelegate = null;
                });
           
        }

        public delegate void CompleteAnimationDelegate ();
        public CompleteAnimationDelegate completeAnimationDelegate;


        private void Clean () {

        }

        public void SkipGiftAnimation () {
            GiftAnimationsController.SkipGiftAnimation ();
        }

        public void StopGiftAnimation () {
            GiftAnimationsController.StopGiftAnimation ();
        }

        private void OnToggleChanged (bool isActive) {
            GiftAnimationsController.UpdateSoundState (isActive);

        }
    }

}
