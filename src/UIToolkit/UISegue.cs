using System.Collections;
using UnityEngine;

namespace UIToolkit.UI
{
    /// <summary>
    /// A transition from the view that holds this segue to targetView. It runs on the next frame,
    /// so code after Perform still runs on the source as it is. A popup shows the target over the
    /// source, which stays visible; a segue with no target dismisses its source; a segue to a view
    /// already visible (back from a popup) only hides the source.
    /// </summary>
    public class UISegue : MonoBehaviour
    {
        public UIView targetView;

        [SerializeField] private bool popup;

        public void Perform()
        {
            StartCoroutine(PerformNextFrame());
        }

        private IEnumerator PerformNextFrame()
        {
            yield return null;

            UIView sourceView = GetComponentInParent<UIView>(true);
            UIView target = targetView;

            if (target == null || (target.IsVisible && !popup))
            {
                sourceView.ViewWillDissappear();
                sourceView.SetVisible(false);
                sourceView.ViewDisappeared();
            }
            else if (popup)
            {
                target.ViewWillAppear(sourceView);
                target.SetVisible(true);
                target.ViewAppeared();
            }
            else
            {
                sourceView.ViewWillDissappear();
                target.ViewWillAppear(sourceView);
                sourceView.SetVisible(false);
                target.SetVisible(true);
                sourceView.ViewDisappeared();
                target.ViewAppeared();
            }
        }
    }
}
