/*
 * Overlay that puts the caret of a TMP input field where the user clicked on its text. SetPosition
 * copies the input's anchored position and size so the overlay covers it. A click maps the screen
 * point to a character index and collapses the selection to that index, or to the end of the text
 * when no character is hit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WOK.UI
{
   public class CaretMover : MonoBehaviour, IPointerClickHandler
   {
      [SerializeField] private TextMeshProUGUI text;
      [SerializeField] private TMP_InputField input;
      [SerializeField] private Camera uiCamera;
      [SerializeField] private RectTransform inputRect;

      private RectTransform rect;

      private void Awake()
      {
         gameObject.SetActive(false);
         rect = GetComponent<RectTransform>();
      }

      public void SetPosition()
      {
         rect.anchoredPosition = inputRect.anchoredPosition;
         rect.sizeDelta = inputRect.sizeDelta;
      }

      public void OnPointerClick(PointerEventData eventData)
      {
         Vector2 position = eventData.position;
         int index = TMP_TextUtilities.GetCursorIndexFromPosition(text, position, uiCamera);
         input.ActivateInputField();
         input.Select();

         // A result of -1 falls through to placing the caret after the last character.
         if (index != -1)
         {
            input.caretPosition = index;
            input.selectionAnchorPosition = index;
            input.selectionFocusPosition = index;
            
            return;
         }

         input.caretPosition = input.text.Length;
         input.selectionAnchorPosition = input.text.Length;
         input.selectionFocusPosition = input.text.Length;
      }
   }
}
