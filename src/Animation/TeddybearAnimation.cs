/*
 * Plays a teddy-bear gift reveal into a caller-supplied RenderTexture: the box drops, bounces and
 * opens, the bear pops out, spins and dances among particles, then a text and a heart object
 * appear. InitAnimation must run first, since it records the box, bear, camera and text poses that
 * DisplayAnimation restores, with bear, text and heart hidden, before each run. Timed steps live
 * in one DOTween sequence ending in CompleteAnimation; StopAllAnimation kills it, sets both
 * animators' reset triggers and clears the particles.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace WOK.Animation
{
    public class TeddybearAnimation : GiftAnimations
    {
        [Header("Sound")]
        public AudioClip animationAudioClip;
        public AudioSource animationAudioSource;
        /// <summary>
        /// Ease for the box moves and the bear's scale-up and rise; the spin stays linear.
        /// </summary>
        public Ease easyTypeAnim = Ease.Linear;

        [Header("GameObjects")]
        public GameObject giftBox;
        public GameObject cameraObject;
        public GameObject teddyBearObject;
        public GameObject bigHugsTxtObject;
        public GameObject heartObject;

        [Header("Other Components")]
        public Camera camera;

        [Header("Particle Systems")]
        public ParticleSystem teddyBearParticles;

        [Header("Animators")]
        public Animator boxAnimator;
        public Animator teddyBearAnimator;

        [Header("Others")]
        public float yPlatfom = -3f;
        public SpriteRenderer bigHugsGlowSprite;

        /// <summary>
        /// Recreated on each DisplayAnimation after the previous one is killed; the bear's own
        /// tweens are not part of it.
        /// </summary>
        private Sequence giftboxSequence;
        private Vector3 giftBoxStartPos;
        private Vector3 giftStartPos;
        private Vector3 giftStartScale;
        private Vector3 cameraStartPos;
        private Vector3 bigHugsTxtStartPos;
        private Vector3 bigHugsTxtStartScale;

        #region API

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized)
        {
            // Store the start position of the gift box
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = teddyBearObject.transform.localPosition;
            // The bear's scale, the text's pose and the camera are saved for each replay too.
            giftStartScale = teddyBearObject.transform.localScale;
            // World positions for camera and text, matching the world-space DOMoveZ calls that
            // move them.
            cameraStartPos = cameraObject.transform.position;
            bigHugsTxtStartPos = bigHugsTxtObject.transform.position;
            bigHugsTxtStartScale = bigHugsTxtObject.transform.localScale;
            // Set the Camera's target texture to the provided RenderTexture
            camera.targetTexture = renderTexture;

            Transform backgroundTransform = transform.Find("Background_Mesh");
            // Multiplied, not set, so repeated InitAnimation calls keep doubling the width: 1,
            // then 2, then 4.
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

        /// <summary>
        /// Same teardown as SkipAnimation, but OnCompleted is not raised.
        /// </summary>
        public override void StopAnimation()
        {
            StopAllAnimation();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Bear scale, rotation and the active flags of the bear, text and heart are left as they
        /// are. DisplayAnimation hides them and puts them, the box and the camera back before a
        /// replay.
        /// </summary>
        private void StopAllAnimation()
        {
            // Kill the giftbox sequence tween to stop its animation immediately
            if (giftboxSequence != null)
                giftboxSequence.Kill(false);

            animationAudioSource.Stop();

            boxAnimator.SetTrigger("resetBox");

            teddyBearAnimator.SetTrigger("resetAnimation");

            // Stop the hearts particle effect and clear any existing particles

            teddyBearParticles.Stop(true);
            teddyBearParticles.Clear(true);
        }

        /// <summary>
        /// With the default values: sound at 0.2 s, box opens at 1.6 s, bear appears at 5.1 s,
        /// camera moves in from 5.6 s to 6.6 s, dance and particles at 7.6 s, text at 22.6 s, heart
        /// at 24.6 s, OnCompleted at 26.6 s.
        /// </summary>
        private void DisplayAnimation()
        {
            // Reset the gift box position
            giftBox.transform.localPosition = giftBoxStartPos;
            teddyBearObject.transform.localPosition = giftStartPos;
            teddyBearObject.transform.localScale = giftStartScale;
            cameraObject.transform.position = cameraStartPos;
            bigHugsTxtObject.transform.position = bigHugsTxtStartPos;
            bigHugsTxtObject.transform.localScale = bigHugsTxtStartScale;
            // Hidden so they first appear through the sequence callbacks below.
            teddyBearObject.SetActive(false);
            bigHugsTxtObject.SetActive(false);
            heartObject.SetActive(false);
            boxAnimator.SetTrigger("resetBox");


            // Kills any earlier run so two sequences never drive the box and camera at once.
            if (giftboxSequence != null)
                giftboxSequence.Kill();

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
                teddyBearObject.SetActive(true);

                teddyBearAnimator.SetTrigger("outBox");

                // These three run on their own, not in the sequence: the bear reaches scale 0.7 in
                // 0.5 s, local Y 0.7 in 1 s and one full turn in 2 s, and killing giftboxSequence
                // does not stop them.
                teddyBearObject.transform.DOScale(Vector3.one * 0.7f, 0.5f).SetEase(easyTypeAnim);
                teddyBearObject.transform.DOLocalMoveY(.7f, 1f).SetEase(easyTypeAnim);
                teddyBearObject.transform.DORotate(new Vector3(0, -360f,0), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear);
            });

            giftboxSequence.AppendInterval(.5f);

            // Appended, so the camera waits out the 0.5 s interval and then moves to world Z 0
            // over 1 s.
            giftboxSequence.Append(cameraObject.transform.DOMoveZ(0f, 1f));
            giftboxSequence.AppendInterval(1f);
            giftboxSequence.AppendCallback(() =>
            {
                teddyBearParticles.Play(true);
                teddyBearAnimator.SetTrigger("dance");
            });

            // The dance runs 15 s before the text takes over.
            giftboxSequence.AppendInterval(15f);
            giftboxSequence.AppendCallback(() =>
            {
                // Clear after Stop removes the remaining particles at once instead of letting them
                // fade out as the text appears.
                teddyBearParticles.Stop(true);
                teddyBearParticles.Clear(true);
                bigHugsTxtObject.SetActive(true);
                // Scale reaches 1.5 in 0.2 s while the world Z slide to 8.5 takes the full second.
                bigHugsTxtObject.transform.DOScale(Vector3.one * 1.5f, 0.2f);
                bigHugsTxtObject.transform.DOMoveZ(8.5f, 1f);
            });

            giftboxSequence.AppendInterval(2f);

            giftboxSequence.AppendCallback(() =>
            {
                heartObject.SetActive(true);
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
            // Mute keeps the clip running, so re-enabling sound makes it heard from where it is.
            animationAudioSource.mute = !isActive;
        }
    }
}
