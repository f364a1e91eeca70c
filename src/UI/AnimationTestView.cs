/*
 * Drives a gift animation by hand for testing. Start plays a fixed animation, and when the
 * controller reports it finished, a label slides down into view and a prototype button appears.
 * Tapping that button runs the brick sequence, which fades the gift image and shrinks the label
 * away. The skip button and Hide cut the run short, and the shared sequence field holds whichever
 * tween chain was built last.
 */
using System;
using UnityEngine;
using WOK.Controllers;
using DG.Tweening;
using UnityEngine.UI;

namespace WOK.UI {
    public class AnimationTestView : MonoBehaviour {

        #region Animation Methods
        public GiftAnimationsController GiftAnimationsController;

        public GameObject animationTxtObject;
        public RawImage giftRawImage;

        private Sequence sequence;
        public Button buttonPrototype;
        public Button buttonSkip;

        #endregion

        public void Start () {
            ShowAnimation ("christmas");
        }

        public void ShowAnimation (string animationName) {

            Clean ();
            buttonSkip.gameObject.SetActive (true);

            // A duration of 0 places the label at Y 1500 at once, so the later slide to 650 always
            // starts from the same point.
            animationTxtObject.transform.DOLocalMoveY (1500, 0f);

            GiftAnimationsController.ShowAnimation (animationName, true, () => {
                sequence = DOTween.Sequence ();

                // OnComplete is attached to the sequence, so the button appears only after the 0.5
                // second slide ends.
                sequence.Append (animationTxtObject.transform.DOLocalMoveY (650, 0.5f).SetEase (Ease.Linear)).OnComplete (() => {
                    buttonPrototype.gameObject.SetActive (true);
                });
            }
            );
        }

        public void BrickAnimation (Action OnSuccess) {

            buttonPrototype.gameObject.SetActive (false);

            sequence = DOTween.Sequence ();

            // The timeline is a 2 s wait, a 0.5 s fade of the gift image, a 1 s wait and then the
            // callback, so the label starts moving 3.5 s after the call.
            sequence.AppendInterval (2);
            sequence.Append (giftRawImage.DOFade (0,0.5f).SetEase (Ease.Linear)); 
            sequence.AppendInterval (1);
            sequence.AppendCallback (() =>
            {

                // These two tweens are started from the callback and are not part of the sequence,
                // so killing the sequence after they start leaves them running.
                animationTxtObject.transform.DOLocalMove (new Vector3 (200, -80f), 1f).SetEase (Ease.Linear);
                animationTxtObject.transform.DOScale (Vector3.one * 0.25f, 1f).SetEase (Ease.Linear).OnComplete (() =>
                {
                    animationTxtObject.SetActive (false);
                    OnSuccess?.Invoke ();
                });
            });
        }


        //This function Release and/or Destroy an Animation within the Prefab
        public void Hide (Action OnAnimationFinished = null) {
            if (sequence != null) {
                sequence.Kill ();
            }
            GiftAnimationsController.DestroyAnimation ();
            OnAnimationFinished?.Invoke ();
        }
        private void Clean () {
            buttonPrototype.gameObject.SetActive (false);
        }

        public void ButtonTapped (Button button) {
            BrickAnimation (null);
        }

        public void SkipGiftAnimation () {
            GiftAnimationsController.SkipGiftAnimation ();
            buttonSkip.gameObject.SetActive (false);

        }
    }

}
