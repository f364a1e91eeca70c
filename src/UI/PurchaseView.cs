/*
 * Lets the user buy pay-as-you-go ping packages or start, change, activate or cancel a
 * subscription. On appearing, it subscribes to PurchaseModel events, disables the checkout buttons
 * and asks PurchaseController for the subscription status, then for both package lists. The
 * model's load events fill each UIList and hook every cell's events. Toggling a cell makes it the
 * only selected one and stores its product id in the controller, which the checkout and change
 * actions then use. Disappearing unhooks the cell events and resets the controller and both scroll
 * positions.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using WOK.Controllers;
using WOK.Models;
using WOK.Data;
using static WOK.Data.Menu;

namespace WOK.UI
{
    public class PurchaseView : BaseView
    {
        
        #region Classes
        [Header("Classes")]
        public PurchaseController PurchaseController;
        public PurchaseModel PurchaseModel;
        [SerializeField] private HorizontalScrollSnap scrollSnap;
        [SerializeField] private ScrollRect payAsYouGoSCroll;
        [SerializeField] private ScrollRect subscriptionSCroll;
        #endregion

        #region UI Elements
        [Header("UI")]
        [SerializeField] private Button checkoutButton;
        [SerializeField] private UIList payAsYouGoList;
        [SerializeField] private Button checkoutSubscriptionButton;
        [SerializeField] private Button checkoutTrialButton;
        [SerializeField] private Button changeSubscriptionButton;
        [SerializeField] private UIList subscriptionList;
        [SerializeField] private Button skipPayAsYouGoButton;
        [SerializeField] private Button skipSubscriptionButton;
        [SerializeField] private GameObject businessCodePanel;
        [SerializeField] private GameObject addedBusinessCodePanel;
        [SerializeField] private TMP_Text codeText;
        #endregion

        #region Segues
        [Header("Segues")]
        [SerializeField] private UISegue segueToPurchaseSuccessfulView;
        [SerializeField] private UISegue segueToSubscriptionActiveView;
        [SerializeField] private UISegue segueToSubscriptionCancelView;
        [SerializeField] private UISegue segueToInformationPopupView;
        [SerializeField] private UISegue segueToBusinessCodePopupView;

        /// <summary>
        /// Typed cell components cached by the populate methods, so the toggle handlers can clear
        /// every cell without looking them up again.
        /// </summary>
        List<UIPayAsYouGoPackageCell> payAsYouGoData = new ();
        List<UISubscriptionPackageCell> subscriptionData = new ();
        #endregion
        MenuType StateName => MenuType.PURCHASE;
        #region ViewController Lifecycle
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            
            PurchaseModel.OnLoadedPayAsYouGoPackages += PopulatePayAsYouGoPackages;
            PurchaseModel.OnLoadedSubscriptionPackages += PopulateSubscriptionPackages;
            PurchaseModel.OnApplyBusinessCode += ApplyBusinessCode;
            
            // Each of these stays disabled until a package toggle turns on in its list.
            checkoutButton.interactable = false;
            checkoutSubscriptionButton.interactable = false;
            checkoutTrialButton.interactable = false;
            changeSubscriptionButton.interactable = false;
            InitPurchasePackages();
            // PlayerPrefs.GetInt returns 0 for a missing key, so the skip buttons show only until
            // the first visit stores 1 on the next line, and later visits hide them.
            skipPayAsYouGoButton.gameObject.SetActive(PlayerPrefs.GetInt(Constant.PurchaseView) == 0);
            skipSubscriptionButton.gameObject.SetActive(PlayerPrefs.GetInt(Constant.PurchaseView) == 0);
            PlayerPrefs.SetInt(Constant.PurchaseView, 1);
            
            // Clears any business code on each appearance; ApplyBusinessCode is subscribed above
            // first, so if this raises OnApplyBusinessCode, the panels follow.
            PurchaseController.DeleteBusinessCode();
            currentMenu = StateName;
        }
        
        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            PurchaseModel.OnLoadedPayAsYouGoPackages -= PopulatePayAsYouGoPackages;
            PurchaseModel.OnLoadedSubscriptionPackages -= PopulateSubscriptionPackages;
            PurchaseModel.OnApplyBusinessCode -= ApplyBusinessCode;
            
            // These loops detach the handlers added in the populate methods from the cells the
            // lists hold now.
            for (int i = 0; i < payAsYouGoList.Cells.Count; i++)
            {
                payAsYouGoList.Cells[i].GetComponent<UIPayAsYouGoPackageCell>().OnToggleSet -= OnChoosePayAsYouGoToggleTapped;
            }
            
            for (int i = 0; i < subscriptionList.Cells.Count; i++)
            {
                subscriptionList.Cells[i].GetComponent<UISubscriptionPackageCell>().OnToggleSet -= OnChooseSubscriptionToggleTapped;
                subscriptionList.Cells[i].GetComponent<UISubscriptionPackageCell>().OnCancelSubscription -= CancelSubscriptionTapped;
                subscriptionList.Cells[i].GetComponent<UISubscriptionPackageCell>().OnActiveSubscription -= OnActiveSubscriptionTapped;
            }
            
            Reset();
        }
        #endregion

        #region Init Data
        
        /// <summary>
        /// Both package lists are requested only inside the status success callback, so the status
        /// is fetched before PopulateSubscriptionPackages hands it to each cell. If the status call
        /// fails, no packages are requested. The empty callbacks suffice because the lists arrive
        /// through the model events subscribed in ViewWillAppear.
        /// </summary>
        private void InitPurchasePackages()
        {
            PurchaseController.GetSubscriptionStatus(() =>
            {
                // A subscriber sees only the change button. Otherwise, exactly one of trial or
                // checkout shows: trial when eligible, checkout when not.
                if (PurchaseController.GetSubscriptionStatusData.IsSubscribed == 1)
                {
                    changeSubscriptionButton.gameObject.SetActive(true);
                    checkoutTrialButton.gameObject.SetActive(false);
                    checkoutSubscriptionButton.gameObject.SetActive(false);
                }
                else
                {
                    checkoutSubscriptionButton.gameObject.SetActive(!PurchaseController.GetSubscriptionStatusData.IsTrialEligible);
                    checkoutTrialButton.gameObject.SetActive(PurchaseController.GetSubscriptionStatusData.IsTrialEligible);
                    changeSubscriptionButton.gameObject.SetActive(false);
                }
                PurchaseController.GetPayAsYouGoPackages(() =>
                {

                }, error =>
                {
            
                });
        
                PurchaseController.GetSubscriptionPackages(() =>
                {

                }, error =>
                {
            
                });
            }, error =>
            {
                
            });
        }
        
        private void PopulatePayAsYouGoPackages(List<PayAsYouGoPackageData> packages)
        {
            // Populate gets a new collection built from packages; the cached cell list is then
            // rebuilt from the created cells, each of which gets the toggle handler.
            payAsYouGoList.Populate(new(packages), false);
            payAsYouGoData.Clear(); 
            for (int i = 0; i < payAsYouGoList.Cells.Count; i++)
            {
                UIPayAsYouGoPackageCell packageCell = payAsYouGoList.Cells[i].GetComponent<UIPayAsYouGoPackageCell>();
                packageCell.OnToggleSet += OnChoosePayAsYouGoToggleTapped;
                payAsYouGoData.Add(packageCell);
            }
        }
        
        private void PopulateSubscriptionPackages(List<SubscriptionPackageData> packages)
        {
            subscriptionList.Populate(new(packages), false);
            subscriptionData.Clear();
            for (int i = 0; i < subscriptionList.Cells.Count; i++)
            {
                UISubscriptionPackageCell packageCell = subscriptionList.Cells[i].GetComponent<UISubscriptionPackageCell>();
                packageCell.OnToggleSet += OnChooseSubscriptionToggleTapped;
                packageCell.OnCancelSubscription += CancelSubscriptionTapped;
                packageCell.OnActiveSubscription += OnActiveSubscriptionTapped;
                packageCell.SetSubscriptionStatus(PurchaseController.GetSubscriptionStatusData);
                subscriptionData.Add(packageCell);
            }
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Makes the toggles act as one choice by clearing every cell before the tapped one takes
        /// the new value. Example: with A on, turning B on leaves only B on, enables checkout and
        /// stores B's id. Turning B off then leaves none on, disables checkout and stores an empty
        /// id.
        /// </summary>
        private void OnChoosePayAsYouGoToggleTapped(bool isOn, string productId, UIPayAsYouGoPackageCell cell)
        {
            payAsYouGoData.ForEach(x=>x.SetState(false));
            cell.SetState(isOn);
            checkoutButton.interactable = isOn;
            string selectedProductId = isOn ? productId : string.Empty;
            PurchaseController.SetPayAsYouGoPackage(selectedProductId);
        }
        
        /// <summary>
        /// The same single-choice rule applies here; the checkout, trial and change buttons are
        /// enabled or disabled together, and only the one InitPurchasePackages made visible can be
        /// tapped.
        /// </summary>
        private void OnChooseSubscriptionToggleTapped(bool isOn, string productId, UISubscriptionPackageCell cell)
        {
            subscriptionData.ForEach(x=>x.SetState(false));
            cell.SetState(isOn);
            checkoutSubscriptionButton.interactable = isOn;
            checkoutTrialButton.interactable = isOn;
            changeSubscriptionButton.interactable = isOn;
            string selectedProductId = isOn ? productId : string.Empty;
            PurchaseController.SetSubscriptionPackage(selectedProductId);
        }
        
        /// <summary>
        /// Cancelling goes ahead only when Provider is 2, storing the product id before the segue;
        /// any other provider gets an alert pointing to the mobile app.
        /// </summary>
        private void CancelSubscriptionTapped(string productId)
        {
            if (PurchaseController.GetSubscriptionStatusData.Provider == 2)
            {
                PurchaseController.SetSubscriptionPackage(productId);
                segueToSubscriptionCancelView.Perform();
            }
            else
            {
                ModalView.Instance.ShowAlert("Cancel Subscription", "You can’t cancel the subscription from a desktop. Please use the mobile app to cancel your subscription.", new[] { "OK" }, buttonName =>
                {
                });
            }
        }
        
        /// <summary>
        /// Uses the same Provider check as cancelling. On success it opens the subscription-active
        /// view; on error, pressing OK on the alert leads to the main view.
        /// </summary>
        private void OnActiveSubscriptionTapped(string productId)
        {
            if (PurchaseController.GetSubscriptionStatusData.Provider == 2)
            {
                LoadingView.Instance.Show();
                PurchaseController.ActiveSubscription(() =>
                {
                    LoadingView.Instance.Hide();
                    segueToSubscriptionActiveView.Perform();
                }, error =>
                {
                    LoadingView.Instance.Hide();
                    ModalView.Instance.ShowAlert("Subscription", error, new[] { "OK" }, buttonName =>
                    {
                        segueToMainView.Perform();
                    });
                });
            }
            else
            {
                ModalView.Instance.ShowAlert("Active Subscription", "You can’t active the subscription from a desktop. Please use the mobile app to change your subscription.", new[] { "OK" }, buttonName =>
                {
                });
            }
        }

        /// <summary>
        /// A null or empty code shows the entry panel and hides the added-code panel, and any other
        /// code does the reverse. The text is set in both cases, so an empty code also blanks it.
        /// </summary>
        private void ApplyBusinessCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                businessCodePanel.SetActive(true);
                addedBusinessCodePanel.SetActive(false);
                codeText.text = code;
            }
            else
            {
                businessCodePanel.SetActive(false);
                addedBusinessCodePanel.SetActive(true);
                codeText.text = code;
            }
        }
        
        /// <summary>
        /// Buys the package stored by the last pay-as-you-go toggle; success and a dismissed error
        /// alert both end on the main view.
        /// </summary>
        public void PayAsYouGoCheckoutButtonTapped()
        {
            LoadingView.Instance.Show();
            PurchaseController.BuyPayAsYouGo(() =>
            {
                LoadingView.Instance.Hide();
                segueToMainView.Perform();
            }, error =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Ping As You Go", error, new[] { "OK" }, (buttonName) =>
                {
                    segueToMainView.Perform();
                });
            });
        }
        
        public void SubscriptionCheckoutButtonTapped()
        {
        
            LoadingView.Instance.Show();
            // Passes the trial eligibility from the loaded status. The middle callback only hides
            // the overlay and keeps the user here, while success and a dismissed error both end on
            // the main view.
            PurchaseController.BuySubscription(PurchaseController.GetSubscriptionStatusData.IsTrialEligible, () =>
            {
                LoadingView.Instance.Hide();
                segueToMainView.Perform();
            }, () =>
            {
                LoadingView.Instance.Hide();
            }, error =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Subscription", error, new[] { "OK" }, (buttonName) =>
                {
                    segueToMainView.Perform();
                });
            });
        }
        
        /// <summary>
        /// Goes ahead only when Provider is 2; success opens the subscription-active view, the
        /// middle callback only hides the overlay, and a dismissed error alert leads to the main
        /// view.
        /// </summary>
        public void SubscriptionChangeButtonTapped()
        {
            if (PurchaseController.GetSubscriptionStatusData.Provider == 2)
            {
                LoadingView.Instance.Show();
                PurchaseController.ChangeSubscription(() =>
                {
                    LoadingView.Instance.Hide();
                    segueToSubscriptionActiveView.Perform();
                }, () =>
                {
                    LoadingView.Instance.Hide();
                }, error =>
                {
                    LoadingView.Instance.Hide();
                    ModalView.Instance.ShowAlert("Change Subscription", error, new[] { "OK" }, (buttonName) =>
                    {
                        segueToMainView.Perform();
                    });
                });
            }
            else
            {
                ModalView.Instance.ShowAlert("Change Subscription", "You can’t change the subscription from a desktop. Please use the mobile app to change your subscription.", new[] { "OK" }, (buttonName) =>
                {
                });
            }
            
        }
        
        public void InformationButtonTapped()
        {
            segueToInformationPopupView.Perform();
        }
        
        public void HaveBusinessButtonTapped()
        {
            segueToBusinessCodePopupView.Perform();
        }
        
        public void EditBusinessCodeButtonTapped()
        {
            segueToBusinessCodePopupView.Perform();
        }

        /// <summary>
        /// The code is deleted only when the pressed button's label is exactly "OK".
        /// </summary>
        public void DeleteBusinessCodeButtonTapped()
        {
            ModalView.Instance.ShowAlert("Delete Business Code", "Are you sure you want to delete this code?", new[] { "OK", "Cancel" }, buttonName =>
            {
                if (buttonName == "OK")
                {
                    PurchaseController.DeleteBusinessCode();
                }
            });
        }
        
        public void BackButtonTapped()
        {
            segueToMainView.Perform();
        }
        
        /// <summary>
        /// Skipping pay-as-you-go moves the scroll snap to its next screen, while skipping
        /// subscriptions leaves the view.
        /// </summary>
        public void SkipPayAsYouGoButtonTapped()
        {
            scrollSnap.NextScreen();
        }
        
        public void SkipSubscriptionButtonTapped()
        {
            segueToMainView.Perform();
        }
        
        /// <summary>
        /// Clears the controller's purchase state, returns the snap to screen 0 and scrolls both
        /// lists to their start, since a normalizedPosition of (0,1) is a ScrollRect's left and top
        /// edge.
        /// </summary>
        public void Reset()
        {
            PurchaseController.Reset();
            scrollSnap.GoToScreen(0, false);
            payAsYouGoSCroll.normalizedPosition = new Vector2(0, 1);
            subscriptionSCroll.normalizedPosition = new Vector2(0, 1);
        }
        #endregion
    }
}
