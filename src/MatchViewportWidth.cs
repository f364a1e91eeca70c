/*
 * Sets this layout element's preferred width to the viewport's width once at Start; it does not
 * follow later viewport resizes and does nothing without a viewport.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class MatchViewportWidth : MonoBehaviour
{
    public RectTransform viewport;
    void Start()
    {
        LayoutElement le = GetComponent<LayoutElement>();
        if (viewport != null)
        {
            // Make this element's width match viewport width
            le.preferredWidth = viewport.rect.width;
        }
    }
}
