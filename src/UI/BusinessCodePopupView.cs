/*
 * Popup for entering a business code and applying it through the PurchaseController. On appearing
 * it subscribes to the field's text event and fills the field with the stored code. Each text
 * change marks the field validated and enables Apply only while the field has text. Apply shows
 * the loading view and sends the text for validation. On success it dismisses the popup; on
 * failure it dismisses after the error alert's button is pressed.
 */
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;

namespace WOK.UI
{
   public class BusinessCodePopupView : UIView
   {
      [Header("Classes")]
      public PurchaseController PurchaseController;

      [Header("UI")]
      [SerializeField] private UIInputField codeInputField;
      [SerializeField] private Button applyButton;

      [Header("Segue")]
      [SerializeField] private UISegue segueToDismissView;

      public override void ViewWillAppear(UIView sourceView = null)
      {
         base.ViewWillAppear(sourceView);

         codeInputField.OnSetInputFieldText += SetBusinessCode;

         codeInputField.Init(PurchaseController.BusinessCode);

         // Apply is disabled after Init, so it turns on only once a text change reaches
         // SetBusinessCode.
         applyButton.interactable = false;
      }

      public override void ViewDisappeared()
      {
         base.ViewDisappeared();

         codeInputField.OnSetInputFieldText -= SetBusinessCode;

         Reset();
      }

      private void SetBusinessCode(string text)
      {
         codeInputField.SetState(UIInputField.State.Validated);

         OnBusinessCodeUpdated();
      }

      private void OnBusinessCodeUpdated()
      {
         var anyEmpty = codeInputField.IsEmptied;

         applyButton.interactable = !anyEmpty;
      }

      public void CancelButtonTapped()
      {
         segueToDismissView.Perform();
      }

      public void ApplyButtonTapped()
      {
         LoadingView.Instance.Show();

         PurchaseController.ValidateBusinessCode(codeInputField.GetText(), () =>
         {
            LoadingView.Instance.Hide();

            segueToDismissView.Perform();
         }, error =>
         {
            LoadingView.Instance.Hide();

            ModalView.Instance.ShowAlert("Error", error, new[] { "OK" },
               buttonName => segueToDismissView.Perform(), null);
         });
      }

      private void Reset()
      {
         codeInputField.Reset();
      }
   }
}
