/*
 * Plays a gift reveal into a supplied render texture: a box drops onto a platform, bounces and
 * opens, then a balloon group appears, spins and text slides in. InitAnimation must run first,
 * since it records the start positions that DisplayAnimation restores and points the camera at the
 * texture. StartAnimation builds one DOTween sequence that drives every timed step and ends by
 * calling CompleteAnimation. The balloon spins are separate endless tweens kept in
 * balloonObjectTween, and StopAllAnimation kills them with the sequence and resets the box, sound
 * and particles.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.Animation
{
    public class BalloonAnimation : GiftAnimations
    {
        public Ease easyTypeAnim = Ease.Linear;

        public GameObject giftBox;

        public Animator boxAnimator;

        /// <summary>
        /// Local Y the box drops to; the bounce rises to this plus 0.5 and returns.
        /// </summary>
        public float yPlatfom;

        public Camera camera;

        public GameObject cameraObject;

        public GameObject balloonObject;

        public List<GameObject> balloonsObject;

        /// <summary>
        /// Endless spin tweens, one per entry of balloonsObject, filled when the spin callback
        /// fires and emptied on each restart or stop.
        /// </summary>
        public List<Tween> balloonObjectTween = new List<Tween>();

        public ParticleSystem balloonParticles;

        public GameObject balloonTxtObject;

        [Header("Sound")]
        public AudioClip animationAudioClip;

        public AudioSource animationAudioSource;

        private Sequence
            giftboxSequence;

        /// <summary>
        /// Captured in InitAnimation so each replay starts the box and balloons from the same
        /// place.
        /// </summary>
        private Vector3 giftBoxStartPos;

        private Vector3 giftStartPos;

        /// <summary>
        /// Must run before StartAnimation. Transform.Find returns null if no child named
        /// Background_Mesh exists, and the scale line then throws; the width is doubled from its
        /// current value.
        /// </summary>
        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = balloonObject.transform.localPosition;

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

        private void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill();
            // The balloons' endless turns run outside the sequence, so they are killed apart.
            balloonObjectTween.ForEach(tween => tween.Kill());
            balloonObjectTween.Clear();

            animationAudioSource.Stop();
            boxAnimator.SetTrigger("resetBox");
            balloonParticles.Stop();
            balloonParticles.Clear();
        }

        /// <summary>
        /// Clears any earlier run first so a replay does not stack tweens on the same transforms.
        /// Timeline from start: box opens at 1.6 s (0.2 + 1 + 0.2 + 0.2), balloons appear at 5.1 s,
        /// camera finishes at 6.6 s, spins begin at 10.6 s, text finishes at 14.6 s and
        /// CompleteAnimation runs at 16.6 s.
        /// </summary>
        private void DisplayAnimation()
        {
            giftBox.transform.localPosition = giftBoxStartPos;
            balloonObject.transform.localPosition = giftStartPos;
            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
                giftboxSequence.Kill();
            balloonObjectTween.ForEach(tween => tween.Kill());
            balloonObjectTween.Clear();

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
                balloonObject.SetActive(true);
                balloonParticles.Play();
            });

            giftboxSequence.AppendInterval(0.5f);
            giftboxSequence
                .Append(cameraObject.transform
                    .DOMoveZ(0, 1f));

            giftboxSequence.AppendInterval(4f);
            giftboxSequence.AppendCallback(() =>
                {
                    // Add balloonGameObject to Tween Object by looping
                    foreach (GameObject balloon in balloonsObject)
                    {
                        // Random.Range with ints excludes the upper bound, so each lap lasts 3, 4
                        // or 5 seconds and the start angle is 0 to 89 degrees.
                        var randomDuration = UnityEngine.Random.Range(3, 6);
                        balloon.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 90), 0);
                        // Incremental loops add another -360 turn each lap, so the balloon keeps
                        // turning instead of snapping back.
                        var tween = balloon.transform
                            .DORotate(new Vector3(0, -360.0f, 0), randomDuration, RotateMode.FastBeyond360)
                            .SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
                        balloonObjectTween.Add(tween);
                    }

                    // These two tweens are not appended, so they run alongside the 2 s interval
                    // that follows.
                    balloonObject.transform.DOScale(Vector3.one * 0.55f, 1.0f);
                    balloonObject.transform.DOLocalMoveY(-1.75f, 1f);
                }
            );

            giftboxSequence.AppendInterval(2f);
            giftboxSequence.Append(balloonTxtObject.transform.DOMoveZ(4.2f, 2.0f));
            // Join starts the 0.2 s scale together with the 2 s move, so the step still lasts 2 s.
            giftboxSequence.Join(balloonTxtObject.transform.DOScale(Vector3.one * 0.5f, 0.2f));

            giftboxSequence.AppendInterval(2f);
            giftboxSequence.AppendCallback(() => { CompleteAnimation(); });
        }

        public override void UpdateSoundState(bool isActive)
        {
            animationAudioSource.mute = !isActive;
        }
    }
}
