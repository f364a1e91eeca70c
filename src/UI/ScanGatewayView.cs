/*
 * Gateway screen that marks the scan menu as current and routes to QR scanning or nearby
 * businesses, showing a guide screen on the first choice of each.
 */
using UnityEngine;
using UIToolkit.UI;
using WOK.Data;


namespace WOK.UI
{
    public class ScanGatewayView : BaseView
    {
        // Segues
        [Header("Segues")]
        [SerializeField] private UISegue segueToQRScanView;
        [SerializeField] private UISegue segueToNearbyBusinessesView;
        [SerializeField] private UISegue segueToOrganizationScanGuideView;
        [SerializeField] private UISegue segueToOrganizationNearbyBusinessGuideView;



        private Menu.MenuType StateName
        {
            get { return Menu.MenuType.SCAN; }
        }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
        }

        /// <summary>
        /// The guide is skipped only when the GuideView key exists and the ScanPopup flag is 1.
        /// Otherwise the flag is set to 1 before the guide opens, so a later tap goes straight to
        /// the scanner once GuideView has also been stored.
        /// </summary>
        public void ScanButtonTapped()
        {
            if (PlayerPrefs.HasKey(Constant.GuideView) && PlayerPrefs.GetInt(Constant.ScanPopup) == 1)
            {
                segueToQRScanView.Perform();
            }
            else
            {
                PlayerPrefs.SetInt(Constant.ScanPopup, 1);
                segueToOrganizationScanGuideView.Perform();
            }
        }

        /// <summary>
        /// Uses the same gate with the NearbyPopup flag. PlayerPrefs.GetInt returns 0 for a missing
        /// key, so the first tap on a fresh install always shows the guide.
        /// </summary>
        public void NearbyBusinessButtonTapped()
        {
            if (PlayerPrefs.HasKey(Constant.GuideView) && PlayerPrefs.GetInt(Constant.NearbyPopup) == 1)
            {
                segueToNearbyBusinessesView.Perform();
            }
            else
            {
                PlayerPrefs.SetInt(Constant.NearbyPopup, 1);
                segueToOrganizationNearbyBusinessGuideView.Perform();
            }
        }
        
        public void BackButtonTapped()
        {
            segueToMainView.Perform();
        }
    }
}
