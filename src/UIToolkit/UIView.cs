using UnityEngine;

namespace UIToolkit.UI
{
    /// <summary>
    /// A screen: a root object with its own camera and canvases. A view is shown with
    /// ViewWillAppear, SetVisible(true), ViewAppeared and hidden with ViewWillDissappear,
    /// SetVisible(false), ViewDisappeared; a higher camera depth draws on top.
    /// </summary>
    public class UIView : MonoBehaviour
    {
        private Camera viewCamera;
        private bool isVisible = true;

        public new Camera camera => viewCamera != null ? viewCamera : viewCamera = GetComponentInChildren<Camera>(true);

        public bool IsVisible => isVisible;

        public virtual void Awake()
        {
        }

        public virtual void ViewWillAppear(UIView sourceView = null)
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewWillDissappear()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        /// <summary>
        /// Turns the view's cameras and canvases on or off; its scripts keep running either way.
        /// </summary>
        public void SetVisible(bool visible)
        {
            isVisible = visible;

            foreach (Camera viewCamera in GetComponentsInChildren<Camera>(true))
                viewCamera.enabled = visible;

            foreach (Canvas canvas in GetComponentsInChildren<Canvas>(true))
                canvas.enabled = visible;
        }
    }
}
