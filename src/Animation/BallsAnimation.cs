/*
 * Plays the same box drop and opening as the other gift animations into a supplied render texture,
 * then reveals a text object with particles and leaves it pulsing with a fading glow.
 * InitAnimation records the box start position and targets the camera; StartAnimation builds one
 * DOTween sequence that drives every step and ends by calling CompleteAnimation. The pulse and
 * glow are endless tweens started by that sequence and held in scaleTween and fadeTween, so
 * StopAllAnimation and each restart kill them along with the sequence.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.Animation
{
    public class BallsAnimation : GiftAnimations
    {
        public Ease easyTypeAnim = Ease.Linear;

        public Camera camera;

        public GameObject giftBox;

        public GameObject cameraObject;

        public ParticleSystem particleObject;

        public Animator boxAnimator;

        /// <summary>
        /// Local Y the box lands on; the bounce peaks 0.5 above it.
        /// </summary>
        public float yPlatfom;

        public GameObject youAreBestTxtObject;

        public SpriteRenderer youAreBestGlowSprite;

        [Header("Sound")]
        public AudioClip animationAudioClip;

        public AudioSource animationAudioSource;

        private Sequence giftboxSequence;

        private Vector3 giftBoxStartPos;

        /// <summary>
        /// Endless loops started inside the sequence; they outlive it, so they are killed
        /// separately.
        /// </summary>
        private Tween scaleTween, fadeTween;

        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;

            camera.targetTexture = renderTexture;
            Transform bgMesh = transform.Find("Background_Mesh");
            bgMesh.localScale = new Vector3(bgMesh.localScale.x * 2f, bgMesh.localScale.y, bgMesh.localScale.z);
            UpdateSoundState(isSoundActive);
            OnInitialized?.Invoke();
        }

        public override void StartAnimation(Action OnStarted)
        {
            DisplayAnimation();
            OnStarted?.Invoke();
        }

        public override void CompleteAnimation()
        {
            OnCompleted?.Invoke();
        }

        public override void SkipAnimation()
        {
            StopAllAnimation();
            OnCompleted?.Invoke();
        }

        public override void StopAnimation()
        {
            StopAllAnimation();
        }

        /// <summary>
        /// Shared by skip and stop; resets the box animator and clears live particles so the next
        /// run starts from a closed box.
        /// </summary>
        private void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill();

            animationAudioSource.Stop();
            boxAnimator.SetTrigger("resetBox");
            particleObject.Stop();
            particleObject.Clear();
            scaleTween.Kill();
            fadeTween.Kill();
        }

        /// <summary>
        /// Timeline: box opens at 1.6 s, text and particles at 5.1 s, camera move ends at 7.1 s,
        /// text grows to full size by 9.85 s and CompleteAnimation runs 5 s later at 14.85 s.
        /// </summary>
        private void DisplayAnimation()
        {
            giftBox.transform.localPosition = giftBoxStartPos;
            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
                giftboxSequence.Kill();
            scaleTween.Kill();
            fadeTween.Kill();

            giftboxSequence = DOTween.Sequence();

            giftboxSequence.AppendInterval(0.2f);
            giftboxSequence.AppendCallback(() =>
            {
                animationAudioSource.PlayOneShot(animationAudioClip);
            });
            giftboxSequence
                .Append(giftBox.transform
                    .DOLocalMoveY(yPlatfom, 1f).SetEase(easyTypeAnim));
            giftboxSequence
                .Append(giftBox.transform
                    .DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim));
            giftboxSequence
                .Append(giftBox.transform
                    .DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));

            giftboxSequence.AppendCallback(() =>
            {
                boxAnimator.SetTrigger("boxOpen");
            });

            giftboxSequence.AppendInterval(3.5f);
            giftboxSequence.AppendCallback(() =>
            {
                youAreBestTxtObject.SetActive(true);
                particleObject.Play();
            });

            giftboxSequence.AppendInterval(1f);
            giftboxSequence
                .Append(cameraObject.transform
                    .DOMoveZ(0, 1f));

            giftboxSequence.AppendInterval(2f);

            // OutBack overshoots slightly past scale 1 before settling.
            giftboxSequence.Append(
                youAreBestTxtObject.transform
                    .DOScale(Vector3.one, 0.75f)
                    .SetEase(Ease.OutBack)
            );

            giftboxSequence.AppendCallback(() =>
            {
                // Yoyo loops go from the current scale to 1.5 and back, 1.5 s each way; the glow
                // fade waits 1.5 s before its own alpha 0.5 cycle.
                scaleTween = youAreBestTxtObject.transform.DOScale(1.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                fadeTween = youAreBestGlowSprite.DOFade(0.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(1.5f);
            });

            giftboxSequence.AppendInterval(5f);
            giftboxSequence.AppendCallback(() => { CompleteAnimation(); });
        }

        public override void UpdateSoundState(bool isActive)
        {
            animationAudioSource.mute = !isActive;
        }
    }
}
