/*
 * Keeps a UI Slider, a "start-end" range label and a Scroller's scrollbar in step, so that moving
 * either one moves the other over a list of bricksCount items. Init stores the Scroller, zeroes
 * its scrollbar and subscribes OnHorizontalScrollChanged. It must run before UpdateSlider or any
 * pointer event, because those read scrollRect. Scrollbar moves turn a 0..1 value into a slider
 * position, and slider clicks and drags turn the slider position back into a 0..1 scrollbar value.
 * Whenever the scrollbar reaches 1, OnPageCompleted is raised.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace WOK.UI
{
    public class UIBrickSlider : MonoBehaviour, IDragHandler, IPointerClickHandler
    {
        [Header("UI")]
        [SerializeField] private Slider slider;
        [SerializeField] private TMP_Text minValueText;
        [SerializeField] private TMP_Text maxValueText;
        [SerializeField] private TMP_Text currentValueText;
        [SerializeField] private TMP_Text counterValueText;

        private Scroller scrollRect; // The ScrollRect being controlled
        private int bricksCount;
        /// <summary>
        /// Sizes the label range: end is start plus windowCount * 10, capped at bricksCount.
        /// </summary>
        private int windowCount;

        /// <summary>
        /// Raised when the scrollbar value reaches 1 or more, meaning the end of the scrolled
        /// content.
        /// </summary>
        public System.Action OnPageCompleted;
        
        public void Init(Scroller scrollRect, RectTransform content)
        {
            this.scrollRect = scrollRect;
            // Set initial slider values
            slider.wholeNumbers = true; // Make slider only have whole numbers
            
            // The scrollbar is zeroed before the listener is added, so this reset does not run the
            // handler.
            scrollRect.Scrollbar.value = 0;
            // Register the scrollbar listener
            scrollRect.Scrollbar.onValueChanged.AddListener(OnHorizontalScrollChanged);
            CalculateWindowSize(content);
        }

        public void UpdateSlider(int bricksCount, int totalBricksCount, bool pageReset)
        {
            this.bricksCount = bricksCount;

            // Update slider labels
            slider.minValue = bricksCount > 0 ? 1 : 0;
            // With zero bricks, min and max are both 0; otherwise the slider spans 1..bricksCount.
            slider.maxValue = bricksCount;
            counterValueText.text = "Total Pings : "+totalBricksCount;

            // A page reset jumps back to the start. Otherwise the current scroll position is
            // applied again, so the label and slider reflect the new count.
            OnHorizontalScrollChanged(pageReset ? 0 : scrollRect.Scrollbar.value);
        }

        /// <summary>
        /// Calculates the window size based on content width and viewport width.
        /// </summary>
        private void CalculateWindowSize(RectTransform content)
        {
            // With no Scroller or no children, it falls back to a single window.
            if (scrollRect == null || content.childCount == 0)
            {
                windowCount = 1;
                return;
            }
            var viewWidth = scrollRect.ViewportSize;
            var itemWidth = (content.GetChild(0) as RectTransform).rect.width;

            // Outside the fallback, the window count is fixed at 4, so the label range covers up
            // to 40 items.
            windowCount = 4;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            int sliderValue = Mathf.RoundToInt(slider.value);
            // Example: slider at 25 with bricksCount 100 gives scrollbar position 0.25.
            float normalizedPosition = (float)sliderValue / bricksCount;
            
            // Update text to show range based on windowSize
            int start = sliderValue;
            // Example: value 25 and windowCount 4 give the label 25-65, or 25-50 if bricksCount is
            // 50.
            int end = Mathf.Min(sliderValue + windowCount * 10, bricksCount);
            UpdateRangeValueText(start, end);
            
            ScrollValueChange(sliderValue, normalizedPosition);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Handle drag behavior similar to OnPointerClick
            int sliderValue = Mathf.RoundToInt(slider.value);
            float normalizedPosition = (float)sliderValue / bricksCount;

            int start = sliderValue;
            int end = Mathf.Min(sliderValue + windowCount * 10, bricksCount);
            UpdateRangeValueText(start, end);

            ScrollValueChange(sliderValue, normalizedPosition);
        }

        private void OnHorizontalScrollChanged(float value)
        {
            // At 0.01 or less the slider pins to 1. Otherwise it is the rounded share of
            // bricksCount, e.g. 0.5 of 80 gives 40.
            int sliderValue = value <= 0.01 ? 1 : Mathf.RoundToInt(bricksCount * value);
            
            // Update text to show range based on windowSize
            int start = sliderValue;
            int end = Mathf.Min((sliderValue) + windowCount * 10, bricksCount);
            UpdateRangeValueText(start, end);

            ScrollValueChange(sliderValue,value);
            
            // The slider path can also end up here: a click at bricksCount sets the scrollbar to
            // 1, and that change raises onValueChanged.
            if (value >= 1)
            {
                OnPageCompleted?.Invoke();
            }
        }

        private void ScrollValueChange(int sliderValue, float scrollValue)
        {
            slider.value = sliderValue;
            scrollRect.Scrollbar.value = scrollValue;
        }

        private void UpdateRangeValueText(int start, int end)
        {
            currentValueText.text = $"{start}-{end}";
        }

        public void ScrollReset()
        {
            // Goes through the scroll handler with 0, so the slider shows 1, the label restarts at
            // 1 and the scrollbar returns to its start.
            OnHorizontalScrollChanged(0);
        }

        public void Reset()
        {
            // Removes every runtime listener on the scrollbar's onValueChanged, not just this
            // class's handler.
            scrollRect?.Scrollbar.onValueChanged.RemoveAllListeners();
        }
        
    }
}
