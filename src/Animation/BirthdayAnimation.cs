/*
 * Plays a birthday gift reveal into a supplied render texture: the box drops and opens, a central
 * gift grows and spins, five surrounding objects fly out and orbit it, and a text object pulses.
 * Two DOTween sequences run in turn; the main one ends by starting a coroutine for the orbit and
 * building giftboxAroundSequence, and only that second sequence calls CompleteAnimation.
 * InitAnimation must run first to record start positions and target the camera. StopAllAnimation,
 * used by skip and stop, kills both sequences, the coroutine and the three endless tweens.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.Animation
{
    public class BirthdayAnimation : GiftAnimations
    {
        public Ease easyTypeAnim = Ease.Linear;

        public Camera camera;

        public GameObject giftBox;

        public GameObject giftObject;

        /// <summary>
        /// Needs at least five entries: AroundObjectSequence and RotateAround index 0 through 4
        /// directly.
        /// </summary>
        public List<GameObject> giftAroundObject;

        public GameObject cameraObject;

        public GameObject birthdayTxtObject;

        public SpriteRenderer birthdayGlowSprite;

        public ParticleSystem particleObject;

        public Animator boxAnimator;

        /// <summary>
        /// Local Y the box lands on; the bounce peaks 0.5 above it.
        /// </summary>
        public float yPlatfom;

        [Header("Sound")]
        public AudioClip animationAudioClip;

        public AudioSource animationAudioSource;


        /// <summary>
        /// giftboxAroundSequence is created only when the main sequence reaches its last callback.
        /// </summary>
        private Sequence giftboxSequence, giftboxAroundSequence;

        private Vector3 giftBoxStartPos, giftStartPos;

        /// <summary>
        /// Endless loops: cakeTween spins the gift, scaleTween and fadeTween pulse the text and
        /// glow.
        /// </summary>
        private Tween cakeTween, scaleTween, fadeTween;

        /// <summary>
        /// Transform.Find returns null if no child named Background_Mesh exists, and the next line
        /// then throws; the mesh width is doubled from its current value.
        /// </summary>
        public override void InitAnimation(RenderTexture renderTexture, bool isSoundActive, Action OnInitialized)
        {
            giftBoxStartPos = giftBox.transform.localPosition;
            giftStartPos = giftObject.transform.localPosition;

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
        /// Both sequences are checked separately because the around sequence does not exist yet if
        /// stopped before the main one finishes.
        /// </summary>
        private void StopAllAnimation()
        {
            if (giftboxSequence != null)
                giftboxSequence.Kill();
            if (giftboxAroundSequence != null)
                giftboxAroundSequence.Kill();
            boxAnimator.SetTrigger("resetBox");
            particleObject.Stop();
            particleObject.Clear();
            StopAllCoroutines();
            animationAudioSource.Stop();
            cakeTween.Kill();
            scaleTween.Kill();
            fadeTween.Kill();
        }

        /// <summary>
        /// Timeline: box opens at 1.6 s, gift and particles appear at 5.1 s, the gift grows, lowers
        /// and the camera moves together from 7.1 to 8.1 s, then orbiting objects, spinning and the
        /// second sequence start.
        /// </summary>
        private void DisplayAnimation()
        {
            giftBox.transform.localPosition = giftBoxStartPos;
            giftObject.transform.localPosition = giftStartPos;
            boxAnimator.SetTrigger("resetBox");
            if (giftboxSequence != null)
            {
                giftboxSequence.Kill();
                giftboxAroundSequence.Kill();
            }
            // The orbit and the endless loops of a previous run end before this run starts its own.
            StopAllCoroutines();
            cakeTween.Kill();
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
                giftObject.SetActive(true);
                particleObject.Play();
            });

            giftboxSequence.AppendInterval(2f);
            // The two Joins make the lowering and the camera move start with the scale, so the
            // whole step takes 1 s.
            giftboxSequence
                .Append(giftObject.transform.DOScale(Vector3.one, 1f));
            giftboxSequence
                .Join(giftObject.transform
                    .DOLocalMoveY(-0.25f, 1f));
            giftboxSequence
                .Join(cameraObject.transform
                    .DOMoveZ(0, 1f));

            giftboxSequence.AppendCallback(() =>
            {
                giftAroundObject.ForEach(x =>
                {
                    x.SetActive(true);
                });
                cakeTween = giftObject.transform.DORotate(new Vector3(0, 360.0f, 0), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            });

            // Starting the orbit coroutine and the second sequence here hands control to
            // giftboxAroundSequence, which reports completion.
            giftboxSequence.AppendCallback(() =>
            {
                birthdayTxtObject.gameObject.SetActive(true);
                StartCoroutine(RotateAround());
                AroundObjectSequence();
            });
        }

        /// <summary>
        /// Each target is measured from the gift's local position at call time, alternating in
        /// front of and behind it on Z while rising; for example the first goes 0.25 up and 1.25
        /// toward negative Z. The five moves take 0.5 s each, 2.5 s in all, then the text grows by
        /// 4.25 s and CompleteAnimation runs at 9.25 s, about 17.35 s after StartAnimation.
        /// </summary>
        private void AroundObjectSequence()
        {
            giftboxAroundSequence = DOTween.Sequence();
            Vector3 posAround1 = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 0.25f, giftObject.transform.localPosition.z - 1.25f);
            giftboxAroundSequence
                .Append(giftAroundObject[0].transform
                    .DOLocalMove(posAround1, 0.5f));
            Vector3 posAround2 = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 0.75f, giftObject.transform.localPosition.z + 1.2f);
            giftboxAroundSequence
                .Append(giftAroundObject[1].transform
                    .DOLocalMove(posAround2, 0.5f));
            Vector3 posAround3 = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 1.25f, giftObject.transform.localPosition.z - 1.0f);
            giftboxAroundSequence
                .Append(giftAroundObject[2].transform
                    .DOLocalMove(posAround3, 0.5f));
            Vector3 posAround4 = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 1.5f, giftObject.transform.localPosition.z + 1.0f);
            giftboxAroundSequence
                .Append(giftAroundObject[3].transform
                    .DOLocalMove(posAround4, 0.5f));
            Vector3 posAround5 = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 1.7f, giftObject.transform.localPosition.z - 1.0f);
            giftboxAroundSequence
                .Append(giftAroundObject[4].transform
                    .DOLocalMove(posAround5, 0.5f));

            giftboxAroundSequence.AppendInterval(1f);
            giftboxAroundSequence
                .Append(birthdayTxtObject.transform
                    .DOScale(Vector3.one, 0.75f)
                    .SetEase(Ease.OutBack)
                );
            giftboxAroundSequence.AppendCallback(() =>
            {
                // Yoyo loops between the current scale and 1.5, 1.5 s each way; the glow fade
                // starts 1.5 s later, dipping alpha to 0.5 and back.
                scaleTween = birthdayTxtObject.transform.DOScale(1.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                fadeTween = birthdayGlowSprite.DOFade(0.5f, 1.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine).SetDelay(1.5f);
            });

            giftboxAroundSequence.AppendInterval(5f);
            giftboxAroundSequence.AppendCallback(() => { CompleteAnimation(); });
        }

        /// <summary>
        /// Turns each surrounding object 100 degrees per second about a vertical axis through the
        /// point given by giftObject's local position, the first two one way and the rest the other
        /// way. It loops once per frame until StopAllCoroutines, and runs while the DOLocalMove
        /// tweens of the around sequence are also moving the same objects.
        /// </summary>
        IEnumerator RotateAround()
        {
            while (true)
            {
                giftAroundObject[0].transform.RotateAround(giftObject.transform.localPosition, Vector3.down, 100 * Time.deltaTime);
                giftAroundObject[1].transform.RotateAround(giftObject.transform.localPosition, Vector3.down, 100 * Time.deltaTime);
                giftAroundObject[2].transform.RotateAround(giftObject.transform.localPosition, Vector3.up, 100 * Time.deltaTime);
                giftAroundObject[3].transform.RotateAround(giftObject.transform.localPosition, Vector3.up, 100 * Time.deltaTime);
                giftAroundObject[4].transform.RotateAround(giftObject.transform.localPosition, Vector3.up, 100 * Time.deltaTime);
                yield return null;
            }
        }

        public override void UpdateSoundState(bool isActive)
        {
            animationAudioSource.mute = !isActive;
        }
    }
}
