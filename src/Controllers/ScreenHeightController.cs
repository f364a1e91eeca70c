using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Models;

namespace WOK.Controllers
{
    /// <summary>
    /// Moves parent up so the focused field stays above the on-screen keyboard, then back to zero
    /// when the keyboard closes.
    /// </summary>
    public class ScreenHeightController : MonoBehaviour
    {
        public MobileInputModel MobileInputModel;

        [SerializeField] private Canvas canvas;
        [SerializeField] private RectTransform parent;
        [SerializeField] private List<TMP_InputField> inputFields;

        // Platform-specific transition durations
        private float iosAnimationTime = 0.3f;
        /// <summary>
        /// Never read, because GetAnimationTime always returns the iOS value.
        /// </summary>
        private float androidAnimationTime = 0.2f;

        private TMP_InputField previousInput;
        private float previousHeight;
        private Tween tween;
        private Coroutine delayedHideCoroutine;

        #region Animation Timing

        // Returns the animation time (the iOS duration)
        private float GetAnimationTime => iosAnimationTime;

        // Delay before hiding the keyboard and resetting the viewport
        private float GetHideDelay => GetAnimationTime * 0.8f;

        // Returns the currently focused input field among those listed
        private TMP_InputField GetInput => inputFields.Find(f => f.isFocused);

        #endregion

        #region Setup / Lifecycle

        public void Init()
        {
            Subscribe();
            // An unanimated reset snaps parent to zero at once, without starting a coroutine.
            ResetViewportPosition(animated: false); // Ensure initial state is clean
        }

        public void Subscribe()
        {
        }

        public void UnSubscribe()
        {
        }

        #endregion

        #region Keyboard Handling

        // Called when the keyboard is shown with height in pixels
        private void OnKeyboardShow(int height)
        {
            // Null if none of the listed fields has focus: then there is nothing to lift.
            var currentInput = GetInput;
            if (currentInput == null)
                return;

            // Same input but the keyboard height changed: reset before re-applying
            if (previousInput == currentInput && previousHeight != height)
            {
                // Clears the old offset so the new target isn't added on top of the previous lift.
                ResetViewportPosition(animated: false); // Fast reset before re-applying position
            }

            previousInput = currentInput;
            previousHeight = height;

            // Scroll input to center if it's inside a ScrollRect
            var scrollRect = currentInput.GetComponentInParent<ScrollRect>();
            if (scrollRect != null)
            {
                MobileInputModel.ScrollToInputCenter(scrollRect, currentInput.GetComponent<RectTransform>());
            }

            // Animate the viewport upwards to accommodate keyboard
            AdjustViewportForKeyboard(currentInput, height);
        }

        // Called when keyboard is hidden
        private void OnKeyboardHide()
        {
            ResetViewportPosition(animated: true);
        }

        #endregion

        #region Viewport Handling

        // Animates the viewport up to avoid keyboard overlap
        private void AdjustViewportForKeyboard(TMP_InputField inputField, int keyboardHeightPx)
        {
            // Stored in tween, so a reset that runs while it is still moving kills it first.
            tween = parent.DOAnchorPosY(
                    MobileInputModel.GetTargetYPos(
                        inputField.GetComponent<RectTransform>(),
                        canvas,
                        keyboardHeightPx,
                        parent
                    ),
                    GetAnimationTime
                )
                .SetEase(Ease.OutCubic);
        }

        // Resets the viewport to its original position (y = 0)
        public void ResetViewportPosition(bool animated = true)
        {
            // Cancel any pending reset to prevent overlap
            if (delayedHideCoroutine != null)
            {
                // Stops a pending delayed reset so that two resets never both run.
                StopCoroutine(delayedHideCoroutine);
            }

            if (animated)
            {
                // Delay reset to allow for smoother visual transition
                delayedHideCoroutine = StartCoroutine(DelayedResetCoroutine());
            }
            else
            {
                // Snaps into place without an animation, after stopping any running tween.
                tween.Kill();
                parent.anchoredPosition = Vector2.zero;
            }
        }

        // Coroutine that waits before actually resetting the position
        private IEnumerator DelayedResetCoroutine()
        {
            // With a 0.3 s animation time this waits 0.24 s before checking focus.
            yield return new WaitForSeconds(GetHideDelay);

            // Skips the reset if focus moved to another listed field during the delay, so the view
            // doesn't drop and then jump back up.
            if (GetInput == null)
            {
                DoReset();
                previousInput = null;
            }
            else
            {
                Debug.Log("Reset skipped – input is still focused.");
            }

            // Cleared so ResetViewportPosition doesn't stop a coroutine that has already finished.
            delayedHideCoroutine = null;
        }

        // Performs the actual reset animation
        private void DoReset()
        {
            // Cancel any ongoing tween
            if (tween != null && tween.IsActive())
                tween.Kill();

            // Stored so the next DoReset can kill it before starting again.
            tween = parent.DOAnchorPos(Vector2.zero, GetAnimationTime)
                .SetEase(Ease.OutCubic);
        }

        #endregion
    }
}
