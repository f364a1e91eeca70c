using UMI;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.Models
{
    /// <summary>
    /// Model that relays keyboard show and hide events from the mobile input plugin and computes
    /// scroll offsets that keep a focused input visible above the keyboard.
    /// </summary>
    public class MobileInputModel : MonoBehaviour, IModel
    {
        public System.Action OnKeyboardHide;
        public System.Action<int> OnKeyboardShow;

        private int lastValidHeight = 0;
        private const float MAX_RATIO = 1.0f / 5.0f;

        public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        // Prepare events
        private void OnEnable()
        {
            // Subscribing in OnEnable and unsubscribing in OnDisable keeps the static event from
            // holding a disabled or destroyed instance.
            UMI.MobileInput.OnKeyboardAction += OnKeyboardAction;
        }

        private void OnDisable()
        {
            UMI.MobileInput.OnKeyboardAction -= OnKeyboardAction;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                Debug.Log("App is in background");
            }
            else
            {
                Debug.Log("App is back from background");
            }
        }

        /// <summary>
        /// Show events always report a height of zero to listeners, whatever height the plugin
        /// passed in, so listeners never receive the keyboard's real height from here.
        /// </summary>
        private void OnKeyboardAction(bool isShow, int height)
        {
            Debug.Log($"OnKeyboardAction {isShow} - {height}");

            if (isShow)
            {
                int validHeight = 0;
                OnKeyboardShow?.Invoke(validHeight);
            }
            else
            {
                Debug.Log("Keyboard hide");
                OnKeyboardHide?.Invoke();
            }
        }

        /// <summary>
        /// Returns the input's vertical center in screen pixels, measured from the screen bottom,
        /// minus the parent's anchored Y scaled to pixels.
        /// </summary>
        float GetInputCenterYFromScreenBottom(RectTransform target, Canvas canvas, RectTransform parent)
        {
            // Step 1: Get the world corners of the input (4 corners: left-bottom, left-top, right-top, right-bottom)
            Vector3[] corners = new Vector3[4];
            target.GetWorldCorners(corners);

            // Use world coordinates of bottom-left and top-left corners to calculate the center
            Vector3 bottomLeftWorld = corners[0];  // Bottom-left
            Vector3 topLeftWorld = corners[1]; // Top-left

            // Step 2: Convert both the bottom-left and top-left corners to screen positions
            Vector3 bottomLeftScreen = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, bottomLeftWorld);
            Vector3 topLeftScreen = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, topLeftWorld);

            // Step 3: Calculate the midpoint between the bottom-left and top-left  for Y-axis
            float inputCenterScreenY = (bottomLeftScreen.y + topLeftScreen.y) / 2;

            // Step 4: Get the scroll view offset from the beginning (only from the visible start)
            float scrollViewOffset = (parent.anchoredPosition.y) * canvas.scaleFactor;

            // Step 5: Adjust the input center screen position by subtracting the scroll offset
            float adjustedInputCenterScreenY = inputCenterScreenY - scrollViewOffset;

            return adjustedInputCenterScreenY; // Return the Y value of the input center from the screen bottom
        }

        /// <summary>
        /// Returns how far, in canvas units, the input center lies below the middle of the area
        /// left above the keyboard; a negative value means it lies above that middle.
        /// </summary>
        public float GetTargetYPos(RectTransform inputField, Canvas canvas, int keyboardHeight, RectTransform parent)
        {
            float targetPos = 0;

            float inputFieldCenterY = GetInputCenterYFromScreenBottom(inputField, canvas, parent);

            float keyboardTopAmount = keyboardHeight;
            float screenHeight = Screen.height;

            // Calculate the center of the remaining visible area above the keyboard
            float visibleAreaCenterY = keyboardTopAmount + (screenHeight - keyboardTopAmount) / 2;

            // Calculate the distance from the input center to the midpoint of the visible area
            float distanceAboveMidpoint = visibleAreaCenterY - inputFieldCenterY;

            // Adjust the scroll view directly based on this distance
            float canvasSF = canvas.scaleFactor;
            // Dividing by the scale factor turns screen pixels back into canvas units; a scale
            // factor of zero would give infinity or NaN.
            targetPos = (distanceAboveMidpoint) / canvasSF;

            return targetPos;
        }

        public void ScrollToInputCenter(ScrollRect scrollRect, RectTransform inputField)
        {
            // Ensure canvas is updated so the RectTransform data is accurate
            Canvas.ForceUpdateCanvases();

            // Get the scroll rect's content, which is the entire scrollable area
            RectTransform scrollContent = scrollRect.content;

            // Convert input field position to local position in the scroll content area
            Vector2 inputFieldLocalPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(scrollContent, RectTransformUtility.WorldToScreenPoint(null, inputField.position), null, out inputFieldLocalPosition);

            // Calculate the scrollable length (total content height) and viewport height
            float contentHeight = scrollContent.rect.height;
            float viewportHeight = scrollRect.viewport.rect.height;

            // Calculate the input field's position relative to the content height
            // Normalize the position between 0 and 1, where 0 is bottom and 1 is top
            float normalizedPosition = Mathf.Clamp01((-inputFieldLocalPosition.y - viewportHeight / 2) / (contentHeight - viewportHeight));

            // Apply the normalized position to scroll the input field to the center
            scrollRect.verticalNormalizedPosition = 1f - normalizedPosition;
        }
    }
}
