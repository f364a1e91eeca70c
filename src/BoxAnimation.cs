/*
 * Plays a gift reveal with DOTween: a box drops and bounces onto a set height, the Animator's
 * boxOpen trigger is set, the gift grows in while the camera moves, and the first four surrounding
 * objects fly out and then circle the gift. Start records the starting transforms that each play
 * restores, so GiftAnimationPlay must come after Start. A play kills any previous sequence, spin
 * and coroutine before building new ones, and Reset stops them without restoring positions. The
 * optional callback fires once the surrounding objects have settled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class BoxAnimation : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so the instance that started last is the one held here.
    /// </summary>
    public static BoxAnimation instance;
    public GameObject giftBox;
    public GameObject giftObject;
    public List<GameObject> giftAroundObject;
    public GameObject cameraObject;
    public GameObject birthdayTxtObject;
    public ParticleSystem particleObject;
    public Animator boxAnimator;
    public Ease easyTypeAnim = Ease.Linear;
    /// <summary>
    /// Local Y the box lands on; the bounce peaks 0.5 above it.
    /// </summary>
    public float yPlatfom = 0;
    private Sequence giftboxSequence;
    private Sequence giftboxAroundSequence;
    private Vector3 giftBoxStartPos;
    private Vector3 giftStartPos;
    private Vector3 giftStartScale;
    private List<Vector3> giftAroundStartPos;
    private Tween giftRotateTween;
    private Action animationCompelete;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        giftBoxStartPos = giftBox.transform.localPosition;
        giftStartPos = giftObject.transform.localPosition;
        giftStartScale = giftObject.transform.localScale;
        // One saved position per surrounding object, matched by index, so the list must not change
        // length after Start.
        giftAroundStartPos = giftAroundObject.ConvertAll(x => x.transform.localPosition);
       
    }

    public void GiftAnimationPlay(Action OnSuccess = null)
    {
        // Stored, not called here; the orbit sequence calls it at its end, so a newer play
        // replaces an older play's callback.
        animationCompelete = OnSuccess;
        giftBox.transform.localPosition = giftBoxStartPos;
        giftObject.transform.localPosition = giftStartPos;
        giftObject.transform.localScale = giftStartScale;
        for (int i = 0; i < giftAroundObject.Count; i++)
        {
            giftAroundObject[i].SetActive(false);
            giftAroundObject[i].transform.localPosition = giftAroundStartPos[i];
        }
        boxAnimator.SetTrigger("resetBox");
        // Both sequences are killed together because the orbit sequence only exists after a full
        // play has begun. The spin and the orbit of a previous play end with them.
        if (giftboxSequence != null)
        {
            giftboxSequence.Kill();
            giftboxAroundSequence.Kill();
        }
        giftRotateTween.Kill();
        StopAllCoroutines();

        giftboxSequence = DOTween.Sequence();

        // Timeline: a 0.2 s wait, a 1 s drop, then 0.2 s up and 0.2 s down, so boxOpen fires at
        // 1.6 s and the gift appears 3.5 s later at 5.1 s.
        giftboxSequence.AppendInterval(0.2f);
        giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 1).SetEase(easyTypeAnim));
        giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom + 0.5f, 0.2f).SetEase(easyTypeAnim));
        giftboxSequence.Append(giftBox.transform.DOLocalMoveY(yPlatfom, 0.2f).SetEase(easyTypeAnim));
        giftboxSequence.AppendCallback(() =>
        {
            Debug.Log("move animation complete");
            boxAnimator.SetTrigger("boxOpen");
        });
        giftboxSequence.AppendInterval(3.5f);
        giftboxSequence.AppendCallback(() =>
        {
            Debug.Log("giftObject");
            giftObject.SetActive(true);
            particleObject.gameObject.SetActive(true);
        });
        giftboxSequence.AppendInterval(1.5f);
        // The scale, the gift's move to local Y 0 and the camera's move to world Z 0 are joined,
        // so all three run together from 6.6 s to 7.6 s.
        giftboxSequence.Append(giftObject.transform.DOScale(Vector3.one, 1f));
        giftboxSequence.Join(giftObject.transform.DOLocalMoveY(0, 1f));
        giftboxSequence.Join(cameraObject.transform.DOMoveZ(0, 1f));
        giftboxSequence.AppendCallback(() =>
        {
            giftAroundObject.ForEach(x => x.SetActive(true)); 
            // Endless 360 degree turn every 5 s; it is not part of either sequence, so Reset and
            // a replay kill it apart.
            giftRotateTween = giftObject.transform.DORotate(new Vector3(0, 360, 0), 5f, RotateMode.FastBeyond360).SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Restart);
        });
        // Runs right after the spin starts, so the orbit coroutine and the fly-out sequence begin
        // at the same point in the timeline.
        giftboxSequence.AppendCallback(() =>
        {
            StartCoroutine(RotateAround());
           AroundObjectSequence();
            
        });
    }

    /// <summary>
    /// Moves four surrounding objects out one after another, 0.5 s each, to points offset from the
    /// gift's current local position, then waits 1 s, so the callback fires 3 s after this starts,
    /// about 10.6 s into a play. Needs at least four entries in giftAroundObject.
    /// </summary>
    void AroundObjectSequence()
    {
        giftboxAroundSequence = DOTween.Sequence();
        // Heights rise 0.25, 0.75, 1.25 and 1.5 above the gift while Z alternates -1.2, +1.2, -1
        // and +1.
        Vector3 transformPos = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 0.25f, giftObject.transform.localPosition.z - 1.2f);
        giftboxAroundSequence.Append(giftAroundObject[0].transform.DOLocalMove(transformPos, 0.5f));
        Vector3 transformPos1 = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 0.75f, giftObject.transform.localPosition.z + 1.2f);
        giftboxAroundSequence.Append(giftAroundObject[1].transform.DOLocalMove(transformPos1, 0.5f));
        Vector3 transformPos2 = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 1.25f, giftObject.transform.localPosition.z - 1f);
        giftboxAroundSequence.Append(giftAroundObject[2].transform.DOLocalMove(transformPos2, 0.5f));
        Vector3 transformPos3 = new Vector3(giftObject.transform.localPosition.x, giftObject.transform.localPosition.y + 1.5f, giftObject.transform.localPosition.z + 1f);
        giftboxAroundSequence.Append(giftAroundObject[3].transform.DOLocalMove(transformPos3, 0.5f));
        giftboxAroundSequence.AppendInterval(1f);
        giftboxAroundSequence.AppendCallback(() =>
        {
            if(animationCompelete != null)
                animationCompelete?.Invoke();
        });
    }

    IEnumerator RotateAround()
    {
        // Loops each frame until StopAllCoroutines ends it; at 100 degrees per second, the first
        // two objects turn one way about the vertical axis and the last two turn the other way.
        while (true)
        {
            giftAroundObject[0].transform.RotateAround(giftObject.transform.localPosition,
                  -Vector3.up, 100 * Time.deltaTime);
            giftAroundObject[1].transform.RotateAround(giftObject.transform.localPosition,
             -Vector3.up, 100 * Time.deltaTime);
            giftAroundObject[2].transform.RotateAround(giftObject.transform.localPosition,
                  Vector3.up, 100 * Time.deltaTime);
            giftAroundObject[3].transform.RotateAround(giftObject.transform.localPosition,
                    Vector3.up, 100 * Time.deltaTime);          

            yield return null;
        }
    }

    /// <summary>
    /// Stops the sequences, the spin and the orbit where they are; positions stay as they are until
    /// the next GiftAnimationPlay restores them.
    /// </summary>
    public void Reset()
    {
        giftboxSequence.Kill();
        giftboxAroundSequence.Kill();
        giftRotateTween.Kill();
        StopAllCoroutines();
    }
}
