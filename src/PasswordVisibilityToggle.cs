/*
 * Switches a TextMeshPro password field between masked and plain text on each eye-button click and
 * swaps the eye sprite to match.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PasswordVisibilityToggle : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TMP_InputField passwordInputField;
    [SerializeField] private Image eyeIcon;

    [Header("Sprites")]
    [SerializeField] private Sprite eyeOpenSprite;
    [SerializeField] private Sprite eyeClosedSprite;

    /// <summary>
    /// Starts false, but the field's content type and icon are only applied on the first toggle or
    /// refresh.
    /// </summary>
    private bool isPasswordVisible;

    public void OnTogglePasswordClick()
    {
        isPasswordVisible = !isPasswordVisible;
        UpdatePasswordVisibility();
    }

    private void UpdatePasswordVisibility()
    {
        passwordInputField.contentType = isPasswordVisible
            ? TMP_InputField.ContentType.Standard
            : TMP_InputField.ContentType.Password;

        // Redraws the text already typed so the new content type shows at once.
        passwordInputField.ForceLabelUpdate();

        if (eyeIcon != null)
        {
            eyeIcon.sprite = isPasswordVisible ? eyeOpenSprite : eyeClosedSprite;
        }
    }

    /// <summary>
    /// Forces the masked state whatever the current flag is.
    /// </summary>
    public void RefreshPasswordState()
    {
        isPasswordVisible = false;
        UpdatePasswordVisibility();
    }
}
