/*
 * Full-screen loading overlay reached through a static instance, with a spinner that turns while
 * it is shown.
 */
using DG.Tweening;
using UnityEngine;
using UIToolkit.UI;

namespace WOK.UI
{
	public class LoadingView : UIView
	{
        public static LoadingView Instance;
        [SerializeField] RectTransform Spinner = default;
        Tween spinner;

		public override void Awake()
		{
            base.Awake();
            Instance = this;
            // Raised by 3, one more than the gallery and modal views, so the overlay draws above
            // them.
            this.camera.depth += 3;

            this.ViewWillDissappear();
            this.SetVisible(false);
            this.ViewDisappeared();
        }

        public void Show()
        {
            this.ViewWillAppear();
            this.SetVisible(true);
            this.ViewAppeared();

            AnimateSpinner();
        }

        public void Hide()
        {
            this.ViewWillDissappear();
            this.SetVisible(false);
            this.ViewDisappeared();

            spinner.Kill();
        }

        void AnimateSpinner()
        {
            // Kills any running tween first so that repeated Show calls do not stack rotations.
            if (spinner != null)
            {
                spinner.Kill();
            }

            // A relative -360 degree turn every 2 seconds, looped forever with incremental loops
            // and linear easing, gives a steady spin.
            spinner = Spinner.DOLocalRotate(new Vector3(0, 0, -360), 2, RotateMode.FastBeyond360)
            .SetRelative(true)
            .SetLoops(-1, LoopType.Incremental)
            .SetEase(Ease.Linear);
        }

    }
}
