/*
 * Asks the user to confirm reporting the selected ping, showing its code after a "#". Proceed
 * sends the report through BricksController and moves to the success view; on error, an alert
 * leads to the main view. A menu change ends the brick selection, and the model's OnCompleted
 * event closes this view by running the disappear steps directly.
 */
using UnityEngine;
using TMPro;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Models;
using static WOK.Data.Menu;

namespace WOK.UI
{
    public class PingReportView : BaseView
    {
        #region Classes
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        #endregion
        
        #region UI Elements
        [Header("UI")]
        [SerializeField] private TMP_Text BrickIdText;
        #endregion
        
        #region Segues
        [Header("Segues")]
        [SerializeField] private UISegue segueToPingDetailsView;
        [SerializeField] private UISegue segueToPingReportSuccessView;
        #endregion

        #region Getter
        /// <summary>
        /// True while the success view opened by the proceed segue is visible.
        /// </summary>
        bool IsAnyPopupOpen => segueToPingReportSuccessView.targetView.IsVisible;

        MenuType StateName => MenuType.NONE;
        #endregion

        #region ViewController Lifecycle
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            BricksModel.OnCompleted += OnCompleted;
            base.OnMenuChanged += OnMenuChanged;
            
            // On failure the code text is cleared, so no earlier ping's code stays on the screen.
            BricksController.GetSelectedBrickData(brick =>
            {
                BrickIdText.text = "#" + brick.Code;
            }, error =>
            {
                BrickIdText.text = string.Empty;
            });
            
            
            currentMenu = StateName;
        }        
        
        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            BricksModel.OnCompleted -= OnCompleted;
            base.OnMenuChanged -= OnMenuChanged;
        }
        #endregion
        
        #region Delegates
        private void OnMenuChanged(MenuType menuType)
        {
            BricksController.CompleteSelectBrick();
        }
        
        /// <summary>
        /// Runs the steps a segue would, in this order: ViewWillDissappear first, which also
        /// detaches this handler from OnCompleted, then hiding, then ViewDisappeared.
        /// </summary>
        private void OnCompleted()
        {
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }
        #endregion
        
        #region UI Events
        public void BackButtonTapped()
        {
            segueToPingDetailsView.Perform();
        }

        public void ProceedButtonTapped()
        {
            LoadingView.Instance.Show();
            // ReportBrick takes no id, so it reports the brick selected on the details screen.
            BricksController.ReportBrick(() =>
            {
                LoadingView.Instance.Hide();
                segueToPingReportSuccessView.Perform();
            }, error =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Report Ping", error, new[] { "OK" }, (buttonName) =>
                {
                    segueToMainView.Perform();
                });
            });
        }

        public void CancelButtonTapped()
        {
            segueToPingDetailsView.Perform();
        }
        #endregion
    }
}
