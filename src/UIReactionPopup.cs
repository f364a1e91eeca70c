/*
 * Shows a popup of three reaction buttons that fades, scales and slides in with DOTween, and hides
 * it with the reverse animation. Init hides the popup and adds the button listeners; Reset hides
 * it and removes them, so calling Init twice without Reset adds each listener twice. A reaction
 * click raises its public callback, bounces the pressed button and then closes the popup.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIReactionPopup : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private CanvasGroup popupCanvasGroup;
    [SerializeField] private RectTransform popupPanel;
    [SerializeField] private GameObject OverlayBg;

    [SerializeField] private Button loveButton;
    [SerializeField] private Button cheerButton;
    [SerializeField] private Button likeButton;

    private Vector2 startPos;

    public Action OnLoveButtonClicked;
    public Action OnLikeButtonClicked;
    public Action OnCheerButtonClicked;

    public void Start()
    {
        // The open and close animations use this as the resting position; it stays Vector2.zero
        // until Start has run.
        startPos = popupPanel.anchoredPosition;
    }

    public void Init()
    {
        ClosePopup();
        loveButton.onClick.AddListener(OnLoveButtonClick);
        likeButton.onClick.AddListener(OnLikeButtonClick);
        cheerButton.onClick.AddListener(OnCheerButtonClick);
    }

    public void OpenReactionPopup()
    {
        // The panel's active flag serves as the open state, so calling this while the panel is
        // shown closes it.
        if (!popupPanel.gameObject.activeSelf)
        {
            popupPanel.gameObject.SetActive(true);
            popupCanvasGroup.alpha = 0f;
            popupPanel.localScale = Vector3.one * 0.7f;
            // Opening begins 100 units below the resting position at 70% scale and transparent,
            // then eases into place.
            popupPanel.anchoredPosition = startPos + new Vector2(0, -100);

            Sequence seq = DOTween.Sequence();
            seq.Append(popupCanvasGroup.DOFade(1f, 0.3f));
            seq.Join(popupPanel.DOScale(1f, 0.4f).SetEase(Ease.OutBack));
            seq.Join(popupPanel.DOAnchorPos(startPos, 0.4f).SetEase(Ease.OutBack));

            // The overlay appears at once rather than fading.
            OverlayBg.SetActive(true);
        }
        else
        {
            ClosePopup();
        }
    }

    private void ClosePopup()
    {
        OverlayBg.SetActive(false);

        Sequence seq = DOTween.Sequence();
        seq.Append(popupCanvasGroup.DOFade(0f, 0.25f));
        seq.Join(popupPanel.DOScale(0.7f, 0.25f).SetEase(Ease.InBack));
        // The panel is deactivated only when the 0.25 s animation ends, so a call to
        // OpenReactionPopup during it still sees an active panel and closes again.
        seq.Join(popupPanel.DOAnchorPos(startPos + new Vector2(0, -100), 0.25f).SetEase(Ease.InBack))
          .OnComplete(() => popupPanel.gameObject.SetActive(false));
    }

    private void OnLoveButtonClick()
    {
        OnLoveButtonClicked?.Invoke();
        PlayButtonAnimation(loveButton.transform);
    }

    private void OnLikeButtonClick()
    {
        OnLikeButtonClicked?.Invoke();
        PlayButtonAnimation(likeButton.transform);
    }

    private void OnCheerButtonClick()
    {
        OnCheerButtonClicked?.Invoke();
        PlayButtonAnimation(cheerButton.transform);
    }

    private void PlayButtonAnimation(Transform btnTransform)
    {
        // Stops any earlier bounce so rapid clicks restart from full scale.
        btnTransform.DOKill();
        btnTransform.localScale = Vector3.one;

        Sequence seq = DOTween.Sequence();
        seq.Append(btnTransform.DOScale(1.3f, 0.25f).SetEase(Ease.OutBack));
        seq.Append(btnTransform.DOScale(1.0f, 0.25f).SetEase(Ease.InBack));
        // The popup closes 0.6 s after the click: two 0.25 s scale steps plus a 0.1 s pause.
        seq.AppendInterval(0.1f);
        seq.OnComplete(ClosePopup);
    }

    public void Reset()
    {
        ClosePopup();

        loveButton.onClick.RemoveListener(OnLoveButtonClick);
        likeButton.onClick.RemoveListener(OnLikeButtonClick);
        cheerButton.onClick.RemoveListener(OnCheerButtonClick);
    }
}
