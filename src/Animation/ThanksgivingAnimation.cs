using DG.Tweening;
using System;
using UnityEngine;

namespace WOK.Animation
{
    /// <summary>
    /// Plays falling leaves and pine cones, drops and opens the gift box, then raises and scales
    /// the text. OnCompleted fires about 10.9 s after start.
    /// </summary>
    public class ThanksgivingAnimation : GiftAnimations
    {
        [Header("Sound")]
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        public Ease easyTypeAnim = Ease.Linear;
        public Camera camera;

        [Header("GameObjects")]
        public GameObject giftBox;
        public GameObject cameraObject;
        public GameObject thanksGivingTxtObject;

        [Header("Animators")]
        public Animator boxAnimator;

        [Header("Others")]
        public float yPlatfom = -3f;

        [Header("Particle Systems")]
        public ParticleSystem fallingLeavesParticle;
        public ParticleSystem pineConeParticle;

        private Sequence giftboxSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 cameraStartPos;
        private Vector3 thanksGivingTxtStartPos;
        private Vector3 thanksGivingTxtStartScale;

        #region API

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized)
        {
            // Store the start position of the gift box
            giftBoxStartPos = giftBox.transform.localPosition;
            // The text's pose and the camera are saved so a replay starts from them again.
            cameraStartPos = cameraObject.transform.position;
            thanksGivingTxtStartPos = thanksGivingTxtObject.transform.localPosition;
            thanksGivingTxtStartScale = thanksGivingTxtObject.transform.localScale;

            // Set the Camera's target texture to the provided RenderTexture
            camera.targetTexture = renderTexture;

            Transform backgroundTransform = transform.Find("Background_Mesh");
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
        /// Leaves the text active at its raised, scaled pose. DisplayAnimation hides it and moves it
        /// back.
        /// </summary>
        private void StopAllAnimation()
        {
            // Kill the giftbox sequence tween to stop its animation immediately
            if (giftboxSequence != null)
                giftboxSequence.Kill(false);

            animationAudioSource.Stop();
            // Trigger the reset animation in the box animator
            boxAnimator.SetTrigger("resetBox");

            // Stop the falling leaves and pine cone particle effects and clear any existing particles
            fallingLeavesParticle.Stop(true);
            pineConeParticle.Stop(true);

            fallingLeavesParticle.Clear(true);
            pineConeParticle.Clear(true);
        }

        private void DisplayAnimation()
        {
            // Particles start at once, ahead of the 1 s lead-in, so they are already falling when
            // the box drops.
            DefaultParticles();

            // Reset the gift box position
            giftBox.transform.localPosition = giftBoxStartPos;
            cameraObject.transform.position = cameraStartPos;
            thanksGivingTxtObject.transform.localPosition = thanksGivingTxtStartPos;
            thanksGivingTxtObject.transform.localScale = thanksGivingTxtStartScale;
            thanksGivingTxtObject.SetActive(false);
            boxAnimator.SetTrigger("resetBox");


            if (giftboxSequence != null)
                giftboxSequence.Kill();

            giftboxSequence = DOTween.Sequence();

            // Timeline: 1 s lead-in, then the box opens at 2.4 s (1 + 1 + 0.2 + 0.2). The text
            // shows at 5.9 s and finishes moving at 7.9 s, with completion at 10.9 s.
            giftboxSequence.AppendInterval(1f);

            giftboxSequence.AppendCallback(() =>
            {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });

            // With yPlatfom -3 the box goes to -3, then -2.5, then -3.
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + .5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));

            giftboxSequence.AppendCallback(() =>
            {
                boxAnimator.SetTrigger("boxOpen");

            });
            giftboxSequence.AppendInterval(3.5f);

            // Activated before its tweens, so the text is visible for the whole 2 s move.
            giftboxSequence.AppendCallback(() =>
            {
                thanksGivingTxtObject.SetActive(true);
            });

            giftboxSequence.Append(thanksGivingTxtObject.transform.DOLocalMoveY(1f, 2f));
            giftboxSequence.Join(thanksGivingTxtObject.transform.DOScale(Vector3.one * 0.6f, 2f));

            // The camera pushes to world z 0 during the same 2 s.
            giftboxSequence.Join(cameraObject.transform.DOMoveZ(0f, 2f));

            giftboxSequence.AppendInterval(3f);

            giftboxSequence.AppendCallback(() =>
            {
                CompleteAnimation();

            });

        }

        /// <summary>
        /// Play(true) also starts child particle systems.
        /// </summary>
        private void DefaultParticles()
        {
            fallingLeavesParticle.Play(true);
            pineConeParticle.Play(true);

        }

        #endregion

        public override void UpdateSoundState(bool isActive)
        {
            // Muting keeps the clip's place, so sound can be turned back on mid-animation.
            animationAudioSource.mute = !isActive;
        }
    }
}
