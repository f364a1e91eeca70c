/*
 * Asks the user to confirm reporting the selected brick, showing its code, and sends the report
 * through the controller. On success it moves to the success view. On failure it shows an alert
 * whose button leads to the main view. While shown it listens to the model's OnCompleted, which
 * closes this view, and to menu changes, which end the brick selection.
 */
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using static WOK.Data.Menu;
using WOK.Models;

namespace WOK.UI
{
    public class OrganizationPingReportView : BaseView
    {
        #region Constants
        
        private MenuType StateName => MenuType.NONE;
        
        #endregion

        #region Members

        [Header("Classes")]
        public OrganizationBricksController OrganizationBricksController;
        public OrganizationBricksModel OrganizationBricksModel;

        [Header("UI")]
        [SerializeField] TMP_Text BrickIdText;
        
        [Header("Segues")]
        [SerializeField] UISegue segueToPingDetailsView;
        [SerializeField] UISegue segueToPingReportSuccessView;
        
        private bool IsAnyPopupOpen => segueToPingReportSuccessView.targetView.IsVisible;
        #endregion

        
        #region UIView Overrides

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            OrganizationBricksModel.OnCompleted += OnCompleted;
            base.OnMenuChanged += OnMenuChanged;

            OrganizationBricksController.GetSelectedBrickData(brick => {
                // Shows the code with a leading #, so code 42 reads "#42"; a failed lookup leaves
                // the text unchanged.
                BrickIdText.text = "#" + brick.Code;
            },(error) => {
            });

            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            OrganizationBricksModel.OnCompleted -= OnCompleted;
            base.OnMenuChanged -= OnMenuChanged;
        }
        
        #endregion
        
        #region Events

        void OnMenuChanged(MenuType menuType)
        {
            OrganizationBricksController.CompleteSelectBrick();
        }

        /// <summary>
        /// Hides this view through the full disappear lifecycle, whose override here also removes
        /// both subscriptions.
        /// </summary>
        void OnCompleted()
        {
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        #endregion

        #region Actions

        public void BackButtonTapped()
        { 
            segueToPingDetailsView.Perform();
        }

        public void ProceedButtonTapped()
        {
            LoadingView.Instance.Show();
            OrganizationBricksController.ReportBrick(() => {
                LoadingView.Instance.Hide();
                segueToPingReportSuccessView.Perform();

            }, error => {
                LoadingView.Instance.Hide();
                // The alert's button takes the user to the main view instead of back to the
                // details.
                ModalView.Instance.ShowAlert("Report Ping",error,new string[]{"OK"},buttonName=>{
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
