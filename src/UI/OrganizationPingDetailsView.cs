/*
 * Shows one organization brick at a time in a paged grid, with next and previous buttons,
 * reactions, reporting, a visibility toggle and a jump to the organization's wall. On appear it
 * subscribes to the model's OnLoadedBrickDetails and to menu changes, wires the reaction popup and
 * paging buttons, and asks the controller to populate; ViewWillDissappear removes these and resets
 * the popup. Every per-cell action first makes the tapped brick the controller's selected brick,
 * since the reaction, report and visibility calls take no brick id. Reaching the last brick, by
 * scrolling or by the next button, loads another page.
 */
using System.Collections;
using System.Collections.Generic;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using WOK.Controllers;
using WOK.Data;
using static WOK.Data.Menu;
using WOK.Models;

namespace WOK.UI
{
    public class OrganizationPingDetailsView : BaseView
    {
        #region Constants

        private MenuType StateName => MenuType.NONE;
        
        #endregion
        
        #region Members
        
        [Header("Classes")]
        public OrganizationBricksController OrganizationBricksController;
        public OrganizationBricksModel OrganizationBricksModel;
        
        [Header("UI")]
        [SerializeField] UIBusinessBrickDetailsGrid gridView;
        [SerializeField] Scroller scrollRect;
        [SerializeField] Button nextButton;
        [SerializeField] Button previousButton;
        [SerializeField] UIReactionPopup uiReactionPopup;
        
        [Header("Segues")]
        [SerializeField] UISegue segueToNextView;
        [SerializeField] UISegue segueToPingReportView;
        [SerializeField] UISegue segueToOrganizationMainView;

        #endregion
        
        #region UIView Overrides

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            OrganizationBricksModel.OnLoadedBrickDetails += PopulatePingsDetails;
            // A menu change while this view is shown ends the brick selection; see OnMenuChanged.
            base.OnMenuChanged += OnMenuChanged;
            
            // Back returns to the opening view when it is MyPingDetailsView or
            // OrganizationMainView. From any other source the segue keeps its previous target.
            if(sourceView.name == "MyPingDetailsView" || sourceView.name == "OrganizationMainView")
            {
                segueToNextView.targetView = sourceView;
            }

            uiReactionPopup.OnLoveButtonClicked += OnLoveButtonClick;
            uiReactionPopup.OnLikeButtonClicked += OnLikeButtonClick;
            uiReactionPopup.OnCheerButtonClicked += OnCheerButtonClick;
            uiReactionPopup.Init();

            // Details also arrive through the OnLoadedBrickDetails event subscribed above, and
            // both paths end in PopulatePingsDetails.
            OrganizationBricksController.PopulatePingDetails((data, pageReset) => PopulatePingsDetails(data, pageReset));
           
            scrollRect.Scrollbar.onValueChanged.AddListener(OnHorizontalScrollChanged);
            // Paging buttons move the grid by one brick and then recompute which buttons are
            // enabled.
            nextButton.onClick.AddListener(() => 
            {
                gridView.NextTo();
                ManageNextAndPreviousButton(gridView.CurrentIndex);
            });
            
            previousButton.onClick.AddListener(() => 
            {
                gridView.PreviousTo();
                ManageNextAndPreviousButton(gridView.CurrentIndex);
            });
            // Sets the button state for the grid's current index.
            ManageNextAndPreviousButton(gridView.CurrentIndex);
            currentMenu = StateName;
        }
        
        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The swipe hint shows until its key exists in PlayerPrefs, and the key is written
            // only from the alert's button callback.
            if (!PlayerPrefs.HasKey(Constant.SwipePopup))
            {
                ModalView.Instance.ShowAlert("Swipe to explore!", "Move left or right to check all your pings.", new[]{"OK"}, buttonName => {
                    PlayerPrefs.SetInt(Constant.SwipePopup, 1);
                });
            }
        }
        
        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            OrganizationBricksModel.OnLoadedBrickDetails -= PopulatePingsDetails;
            base.OnMenuChanged -= OnMenuChanged;
            
            // RemoveAllListeners clears every listener on the scrollbar, not only
            // OnHorizontalScrollChanged.
            scrollRect.Scrollbar.onValueChanged.RemoveAllListeners();
            uiReactionPopup.OnLoveButtonClicked -= OnLoveButtonClick;
            uiReactionPopup.OnLikeButtonClicked -= OnLikeButtonClick;
            uiReactionPopup.OnCheerButtonClicked -= OnCheerButtonClick;
            nextButton.onClick.RemoveAllListeners();
            previousButton.onClick.RemoveAllListeners();

            // Resets the reaction popup on each exit.
            Reset();
        }

        #endregion

        #region Events

        /// <summary>
        /// Re-registers the grid's per-cell callbacks, then replaces its contents. With pageReset
        /// the grid jumps to the first brick and the buttons are set for index 0.
        /// </summary>
        void PopulatePingsDetails(List<BrickData> pingsDetails, bool pageReset)
        {
            gridView.OnViewOnWallClicked(OnViewOnWallClickedHandler);
            gridView.OnReportClicked(OnReportClickedHandler);
            gridView.OnLikeClicked(OnLikeClickedHandler);
            gridView.OnCheerClicked(OnCheerClickedHandler);
            gridView.OnLoveClicked(OnLoveClickedHandler);
            gridView.OnVisibilityToggleChanged(OnVisibilityToggleChangedHandler);
            
            gridView.UpdateContents(pingsDetails);
            
            if(pageReset)
            {
                gridView.JumpTo(0);
                ManageNextAndPreviousButton(0);
            }
        }

        /// <summary>
        /// Runs at the scrollbar's end, or when ManageNextAndPreviousButton passes 1. It requests
        /// more brick details under the loading overlay, and errors only hide the overlay.
        /// </summary>
        void OnHorizontalScrollChanged(float value)
        {
            if (value >= 1)
            {
                LoadingView.Instance.Show();

                OrganizationBricksController.GetBrickDetailsV2(false, () => {
                    LoadingView.Instance.Hide();

                },(string error) => {
                    LoadingView.Instance.Hide();
                });
            }
        }

        void OnMenuChanged(MenuType menuType)
        {
            OrganizationBricksController.CompleteSelectBrick();
        }

        /// <summary>
        /// The brick is selected only after the organization selection with brickCode completes,
        /// hence the nested callbacks; a null brick is only logged.
        /// </summary>
        void OnViewOnWallClickedHandler(string organizationId, string brickId, string brickCode)
        {
            OrganizationBricksController.InitSelectOrganization(organizationId, brickCode, () => 
            {
                OrganizationBricksController.SetSelectedBrick(brickId, (brickData) => 
                {
                    if (brickData != null)
                    {
                        ViewOnWallButtonTapped();
                    }
                    else
                    {
                        Debug.Log("Selected Brick Data is null");
                    }
                    
                });
            });
        }
        
        /// <summary>
        /// Selection comes first because the report view reads the controller's selected brick
        /// through GetSelectedBrickData.
        /// </summary>
        void OnReportClickedHandler(string brickId)
        {
            OrganizationBricksController.SetSelectedBrick(brickId, (brickData) => 
            {
                if (brickData != null)
                {
                    ReportButtonTapped();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
                
            });
        }
        
        /// <summary>
        /// Selects the brick so SendBrickReaction, which takes no id, reacts to it.
        /// </summary>
        void OnLikeClickedHandler(string brickId)
        {
            OrganizationBricksController.SetSelectedBrick(brickId, (brickData) => 
            {
                if (brickData != null)
                {
                    OnLikeButtonClick();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
                
            });
        }
        
        void OnCheerClickedHandler(string brickId)
        {
            OrganizationBricksController.SetSelectedBrick(brickId, (brickData) => 
            {
                if (brickData != null)
                {
                    OnCheerButtonClick();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
                
            });
        }
        
        void OnLoveClickedHandler(string brickId)
        {
            OrganizationBricksController.SetSelectedBrick(brickId, (brickData) => 
            {
                if (brickData != null)
                {
                    OnLoveButtonClick();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
                
            });
        }
        
        /// <summary>
        /// Passes the toggle's new state on once the brick is selected.
        /// </summary>
        void OnVisibilityToggleChangedHandler(string brickId, bool isOn)
        {
            OrganizationBricksController.SetSelectedBrick(brickId, (brickData) => 
            {
                Debug.Log(brickData);
                if (brickData != null)
                {
                    OnSetBrickVisibilityStatus(isOn);
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        /// <summary>
        /// Enables next unless at the last brick and previous unless at the first. With DataCount
        /// 5, index 0 enables only next, and index 4 enables only previous and also requests the
        /// next page. With DataCount 0 and index 0 both are disabled and nothing is loaded.
        /// </summary>
        void ManageNextAndPreviousButton(int currentIndex)
        {
            nextButton.interactable = currentIndex < gridView.DataCount - 1;
            previousButton.interactable = currentIndex > 0;
            if (currentIndex == gridView.DataCount - 1)
            {
                OnHorizontalScrollChanged(1);
            }
        }

        #endregion
        
        #region Actions

        public void OnSetBrickVisibilityStatus(bool isOn)
        {
            LoadingView.Instance.Show();
            // Success and failure both end in an "Update Ping" alert carrying the returned message
            // or error.
            OrganizationBricksController.UpdateBrickVisibilityStatus(isOn, (message) =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Update Ping", message, new[] { "OK" }, null);
            },
            (error) =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Update Ping", error, new[] { "OK" }, null);
            });
        }

        public void ReactionButtonTapped()
        {
            // The popup's reactions act on the ping shown, selected as the cell buttons select theirs.
            OrganizationBricksController.PopulatePingDetails((data, pageReset) => OrganizationBricksController.SetSelectedBrick(data[gridView.CurrentIndex].Id, null));
            // The popup's buttons route to OnLoveButtonClick, OnLikeButtonClick and
            // OnCheerButtonClick as wired in ViewWillAppear.
            uiReactionPopup.OpenReactionPopup();
        }

        public void OnLoveButtonClick()
        {
            LoadingView.Instance.Show();

            // Sent as the integer value of PingReaction for the brick selected beforehand; only
            // failures show an alert.
            OrganizationBricksController.SendBrickReaction((int)PingReaction.HEART, 
            () => {
                LoadingView.Instance.Hide();
            },
            (error) => {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
            });
        }

        public void OnLikeButtonClick()
        {
            LoadingView.Instance.Show();

            OrganizationBricksController.SendBrickReaction((int)PingReaction.LIKE, 
            () => {
                LoadingView.Instance.Hide();
            },
            (error) => {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
            });
        }

        public void OnCheerButtonClick()
        {
            LoadingView.Instance.Show();

            OrganizationBricksController.SendBrickReaction((int)PingReaction.CHEER, 
            () => {
                LoadingView.Instance.Hide();
            },
            (error) => {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
            });
        }

        public void BackButtonTapped()
        { 
            // Ends the brick selection before leaving, as the menu-change handler and the report
            // success view also do.
            OrganizationBricksController.CompleteSelectBrick();
            segueToNextView.Perform();
        }
        
        public void ReportButtonTapped()
        {
            segueToPingReportView.Perform();
        }
        
        public void ViewOnWallButtonTapped()
        {
            // The loading overlay is shown before switching to the wall and is not hidden in this
            // view.
            LoadingView.Instance.Show();
            segueToOrganizationMainView.Perform();
        }
        
        public void Reset()
        {
            uiReactionPopup.Reset();
        }

        #endregion
    }
}
