/*
 * Plays a gift-box reveal into a caller-supplied RenderTexture: the box drops, bounces and opens,
 * then a star grows out with particles, spins and pulses while its text scales in and a glow
 * fades. InitAnimation must run first, since it records the box position that each start restores.
 * Timed steps live in one DOTween sequence whose last callback raises OnCompleted; the endless
 * loops are separate tweens kept in fields so StopAllAnimation can kill them too.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace WOK.Animation
{
    public class StarsAnimation : GiftAnimations
    {

        [Header("Sound")]
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        /// <summary>
        /// Ease for the three box drop and bounce moves only.
        /// </summary>
        public Ease easyTypeAnim = Ease.Linear;
        public Camera camera;
        public GameObject giftBox;
        public GameObject starObject;
        public GameObject cameraObject;
        public GameObject starTextObject;
        public SpriteRenderer starGlowSprite;
        public ParticleSystem particleObject;
        public Animator boxAnimator;
        /// <summary>
        /// Local Y where the box lands; the bounce peaks 0.5 higher, so the default -3 gives -3,
        /// -2.5, -3.
        /// </summary>
        public float yPlatfom = -3f;

        private Sequence giftboxSequence;
        private Vector3 giftBoxStartPos;

        /// <summary>
        /// Created inside sequence callbacks, not appended, so killing the sequence leaves them
        /// looping; each must be killed on its own.
        /// </summary>
        private Tween starScaleTween;
        private Tween starRotateTween;
        private Tween scaleTween;
        private Tween fadeTween;

        #region API

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized)
        {
            // Store the start position of the gift box
            giftBoxStartPos = giftBox.transform.localPosition;

            // Set the Camera's target texture to the provided RenderTexture
            camera.targetTexture = renderTexture;

            Transform backgroundTransform = transform.Find("Background_Mesh");
            // Multiplied, not set: each call doubles the current width, so an X scale of 1 becomes
            // 2, then 4 after a second InitAnimation.
            backgroundTransform.localScale = new Vector3(backgroundTransform.localScale.x * 2, backgroundTransform.localScale.y, backgroundTransform.localScale.z);
            // Update the sound state based on the provided value
            UpdateSoundState(isSoundActive);

            // Invoke the OnInitialized callback if provided
            OnInitialized?.Invoke();
        }

        public override void StartAnimation(Action OnStarted)
        {
            // Display the animation
            DisplayAnimation();

            // Invoke the OnStarted callback if provided
            OnStarted?.Invoke();
        }

        public override void CompleteAnimation()
        {
            // Invoke the OnCompleted callback if provided
            OnCompleted?.Invoke();
        }

        public override void SkipAnimation()
        {
            // Stop all animations
            StopAllAnimation();

            // Invoke the OnCompleted callback if provided
            OnCompleted?.Invoke();
        }

        public override void StopAnimation()
        {
            StopAllAnimation();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Kill(false) halts tweens in place without completing them, so the sequence's closing
        /// CompleteAnimation callback never runs; the star and text stay active where they stopped.
        /// </summary>
        private void StopAllAnimation()
        {
            // Kill the giftbox sequence tween to stop its animation immediately
            if (giftboxSequence != null)
                giftboxSequence.Kill(false);

            animationAudioSource.Stop();

            // Trigger the reset animation in the box animator
            boxAnimator.SetTrigger("resetBox");

            // Stop the  particle effect and clear any existing particles

            particleObject.Stop(true);
            // Stop alone lets live particles finish; Clear removes them at once, children
            // included.
            particleObject.Clear(true);

            starScaleTween.Kill(false);
            starRotateTween.Kill(false);

            scaleTween.Kill(false);
            fadeTween.Kill(false);

        }

        /// <summary>
        /// With the default values: sound at 0.2 s, box lands and opens at 1.6 s, star appears at
        /// 5.1 s and grows until 8.1 s, text scales in from 11.1 s to 11.85 s, OnCompleted at 13.85
        /// s.
        /// </summary>
        private void DisplayAnimation()
        {
            // Reset the gift box position
            giftBox.transform.localPosition = giftBoxStartPos;
            boxAnimator.SetTrigger("resetBox");


            // Kills any previous run, its sequence and its endless loops, so two runs never drive
            // the same objects at once.
            if (giftboxSequence != null)
                giftboxSequence.Kill();
            starScaleTween.Kill();
            starRotateTween.Kill();
            scaleTween.Kill();
            fadeTween.Kill();

            giftboxSequence = DOTween.Sequence();

            giftboxSequence.AppendInterval(0.2f);

            giftboxSequence.AppendCallback(() =>
            {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });

            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + .5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));

            giftboxSequence.AppendCallback(() =>
            {
                boxAnimator.SetTrigger("boxOpen");
            });
            giftboxSequence.AppendInterval(3.5f);

            giftboxSequence.AppendCallback(() =>
            {

                starObject.SetActive(true);
                particleObject.Play(true);

            });

            giftboxSequence.AppendInterval(2f);

            giftboxSequence.Append(starObject.transform.DOScale(Vector3.one * 2f, 1f));
            // Join runs these with the star's growth, so scale 2, local Y 0.8 and camera Z 0 are
            // all reached after the same second.
            giftboxSequence.Join(starObject.transform.DOLocalMoveY(0.8f, 1f));
            giftboxSequence.Join(cameraObject.transform.DOMoveZ(0f, 1f));


            giftboxSequence.AppendCallback(() =>
            {
                starTextObject.SetActive(true);

                starRotateTween = starObject.transform.DORotate(new Vector3(0, 360, 0), 5f, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Restart);

                // Starts from the scale 2 reached above, so the star swings between 2 and 1.5, 2 s
                // each way.
                starScaleTween = starObject.transform.DOScale(Vector3.one * 1.5f, 2f)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Yoyo);
            });
            giftboxSequence.AppendInterval(3f);

            giftboxSequence.Append(starTextObject.transform.DOScale(Vector3.one, .75f).SetEase(Ease.OutExpo));
            giftboxSequence.AppendCallback(() =>
            {
                // Text pulses between the scale 1 it just reached and 1.35; the glow starts 1.5 s
                // later, fading toward alpha 0.5 and back.
                scaleTween = starTextObject.transform.DOScale(1.35f, 1.5f)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetEase(Ease.InOutSine);

                fadeTween = starGlowSprite.DOFade(.5f, 1.5f)
                     .SetLoops(-1, LoopType.Yoyo)
                     .SetEase(Ease.InOutSine)
                     .SetDelay(1.5f);
            });

            giftboxSequence.AppendInterval(2f);

            giftboxSequence.AppendCallback(() =>
            {
                CompleteAnimation();
            });

        }

        #endregion

        public override void UpdateSoundState(bool isActive)
        {
            // Muting instead of stopping keeps a playing clip running, so turning sound back on
            // makes it heard again.
            animationAudioSource.mute = !isActive;
        }
    }
}
