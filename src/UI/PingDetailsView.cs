/*
 * Shows a user's pings one at a time in a horizontally paged grid, with next and previous buttons,
 * reactions, reporting, a visibility toggle and a jump to the ping on the wall. On appearing, it
 * subscribes to model and popup events and asks BricksController for the ping details. Each
 * delivered list goes through PopulatePingsDetails, which wires the grid cells' buttons and
 * refreshes the paging buttons. Every per-ping action first calls SetSelectedBrick with the cell's
 * id, so controller calls that take no id work on that ping. Reaching the last ping, by scrolling
 * or by button, requests the next page, and disappearing removes the handlers added on appear.
 */
using System.Collections.Generic;
using TMPro;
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
    public class PingDetailsView : BaseView
    {
        #region Classes
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        #endregion
        
        #region UI Elements
        [Header("UI")]
        [SerializeField] private UIBrickDetailsGrid gridView;
        [SerializeField] private Scroller scrollRect;
        [SerializeField] private Button nextButton;
        [SerializeField] private Button previousButton;
        [SerializeField] private UIReactionPopup uiReactionPopup;
        #endregion

        #region Segues
        [Header("Segues")]
        [SerializeField] private UISegue segueToNextView;
        [SerializeField] private UISegue segueToPingReportView;
        #endregion

        #region Getter
        MenuType StateName => MenuType.NONE;
        #endregion
        
        #region ViewController Lifecycle
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Event
            BricksModel.OnLoadedBrickDetails += PopulatePingsDetails;
            base.OnMenuChanged += OnMenuChanged;
            
            // Back navigation returns to the screen that opened this one only when it was one of
            // these two; from any other source, segueToNextView keeps the target it already had.
            if (sourceView.name == "MyPingDetailsView" ||
                sourceView.name == "MainView")
            {
                segueToNextView.targetView = sourceView;
            }


            // The popup's reaction buttons reuse the same handlers as the cell reaction buttons,
            // and the matching -= calls in ViewWillDissappear keep them from piling up across
            // appearances.
            uiReactionPopup.OnLoveButtonClicked += OnLoveButtonClick;
            uiReactionPopup.OnLikeButtonClicked += OnLikeButtonClick;
            uiReactionPopup.OnCheerButtonClicked += OnCheerButtonClick;
            uiReactionPopup.Init();
            
            // The callback forwards to PopulatePingsDetails, the same method the
            // OnLoadedBrickDetails subscription calls, so data delivered either way is shown the
            // same way.
            BricksController.PopulatePingDetails((data, pageReset) =>
            {
                PopulatePingsDetails(data, pageReset);
            });
            
            // These listeners are added on every appearance and cleared with RemoveAllListeners in
            // ViewWillDissappear, so each visit has one of each.
            scrollRect.Scrollbar.onValueChanged.AddListener(OnHorizontalScrollChanged);
            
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
            
            ManageNextAndPreviousButton(gridView.CurrentIndex);
            
            currentMenu = StateName;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            
            // The swipe hint returns on every appearance until the key is stored, which happens
            // only in the alert's button callback.
            if (!PlayerPrefs.HasKey(Constant.SwipePopup))
            {
                ModalView.Instance.ShowAlert("Swipe to explore!", "Move left or right to check all your pings.", new[] { "OK" }, (buttonName) =>
                {
                    PlayerPrefs.SetInt(Constant.SwipePopup, 1);
                });
            }
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            // Event
            BricksModel.OnLoadedBrickDetails -= PopulatePingsDetails;
            base.OnMenuChanged -= OnMenuChanged;
            
            scrollRect.Scrollbar.onValueChanged.RemoveAllListeners();
            
            uiReactionPopup.OnLoveButtonClicked -= OnLoveButtonClick;
            uiReactionPopup.OnLikeButtonClicked -= OnLikeButtonClick;
            uiReactionPopup.OnCheerButtonClicked -= OnCheerButtonClick;
            
            nextButton.onClick.RemoveAllListeners();
            previousButton.onClick.RemoveAllListeners();
                           
            Reset();
        }
        #endregion
        
        #region Events
        /// <summary>
        /// Rebinds all six cell callbacks and hands the list to the grid each time data arrives,
        /// then sets the paging buttons for the current index. When pageReset is true, the grid
        /// jumps back to the first ping, centred, and the buttons are recomputed for index 0, since
        /// CurrentIndex was read before the jump.
        /// </summary>
        private void PopulatePingsDetails(List<BrickData> pingsDetails, bool pageReset)
        {
            gridView.OnViewOnWallClicked(OnViewOnWallClickedHandler);
            gridView.OnReportClicked(OnReportClickedHandler);
            gridView.OnLikeClicked(OnLikeClickedHandler);
            gridView.OnCheerClicked(OnCheerClickedHandler);
            gridView.OnLoveClicked(OnLoveClickedHandler);
            gridView.OnVisibilityToggleChanged(OnVisibilityToggleChangedHandler);
            gridView.UpdateContents(pingsDetails);
            ManageNextAndPreviousButton(gridView.CurrentIndex);
            
            if (pageReset)
            {
                gridView.JumpTo(0, Alignment.AlignmentType.Middle);
                ManageNextAndPreviousButton(0);
            }
        }
        #endregion
        
        #region UI Events
        /// <summary>
        /// A scrollbar value of 1 or more, the far end of the horizontal scroll, is taken as a
        /// request for the next page. Both callbacks only hide the loading overlay; in this view
        /// the grid is refilled only by PopulatePingsDetails. ManageNextAndPreviousButton also
        /// calls this with 1 when the last ping is reached by button.
        /// </summary>
        private void OnHorizontalScrollChanged(float value)
        {
            if (value >= 1)
            {
                LoadingView.Instance.Show();
                BricksController.GetBrickDetailsV2(false, () =>
                {
                    LoadingView.Instance.Hide();
                },
                    (string error) =>
                {
                    LoadingView.Instance.Hide();
                });
            }
        }

        /// <summary>
        /// A menu change while this screen is shown ends the brick selection, the same step
        /// BackButtonTapped takes before leaving.
        /// </summary>
        private void OnMenuChanged(MenuType menuType)
        {
            BricksController.CompleteSelectBrick();
        }
        
        /// <summary>
        /// Every cell handler below follows one pattern: select the brick by id, then act inside
        /// the callback only if the controller returns data for it, otherwise just log. Because the
        /// action sits in the callback, it always follows the selection.
        /// </summary>
        private void OnViewOnWallClickedHandler(string brickId)
        {
            BricksController.SetSelectedBrick(brickId, (brickData) =>
            {
                if(brickData != null)
                {
                    ViewOnWallButtonTapped();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        private void OnReportClickedHandler(string brickId)
        {
            BricksController.SetSelectedBrick(brickId, (brickData) =>
            {
                if(brickData != null)
                {
                    ReportButtonTapped();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        private void OnLikeClickedHandler(string brickId)
        {
            BricksController.SetSelectedBrick(brickId, (brickData) =>
            {
                if(brickData != null)
                {
                    OnLikeButtonClick();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        private void OnCheerClickedHandler(string brickId)
        {
            BricksController.SetSelectedBrick(brickId, (brickData) =>
            {
                if(brickData != null)
                {
                    OnCheerButtonClick();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        private void OnLoveClickedHandler(string brickId)
        {
            BricksController.SetSelectedBrick(brickId, (brickData) =>
            {
                if(brickData != null)
                {
                    OnLoveButtonClick();
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        private void OnVisibilityToggleChangedHandler(string brickId, bool isOn)
        {
            BricksController.SetSelectedBrick(brickId, (brickData) =>
            {
                Debug.Log(brickData);
                if(brickData != null)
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
        /// Next is enabled only below the last index, and previous only above 0, and reaching the
        /// last index starts a load of the next page. Example: with DataCount 5, index 4 turns next
        /// off and previous on, and since 4 equals 4 the load starts; index 2 enables both and
        /// loads nothing. With DataCount 0, index 0 disables both, and as 0 is not -1, nothing
        /// loads.
        /// </summary>
        private void ManageNextAndPreviousButton(int currentIndex)
        {
            nextButton.interactable = currentIndex < gridView.DataCount - 1;
            previousButton.interactable = currentIndex > 0;
            Debug.Log(currentIndex + "\t" + (gridView.DataCount - 1));
            if (currentIndex == gridView.DataCount - 1)
            {
                OnHorizontalScrollChanged(1);
            }
        }
        /// <summary>
        /// Sends the new visibility for the selected brick and reports the controller's message or
        /// error text in an alert either way.
        /// </summary>
        public void OnSetBrickVisibilityStatus(bool isOn) //Toogle
        {
            LoadingView.Instance.Show();
            BricksController.UpdateBrickVisibilityStatus(isOn, (message) =>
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
            BricksController.PopulatePingDetails((data, pageReset) => BricksController.SetSelectedBrick(data[gridView.CurrentIndex].Id, null));
            uiReactionPopup.OpenReactionPopup();
        }

        /// <summary>
        /// Each reaction method sends one PingReaction value cast to int and no brick id, so it
        /// relies on the controller's current selection. On success only the overlay hides; on
        /// failure, the error is also shown.
        /// </summary>
        public void OnLoveButtonClick()
        {
            LoadingView.Instance.Show();
            BricksController.SendBrickReaction((int)PingReaction.HEART,() =>
            {
                LoadingView.Instance.Hide();
            },error =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
            });
        }

        public void OnLikeButtonClick()
        {
            LoadingView.Instance.Show();
            BricksController.SendBrickReaction((int)PingReaction.LIKE,() =>
            {
                LoadingView.Instance.Hide();
            },error =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
            });
        }

        public void OnCheerButtonClick()
        {
            LoadingView.Instance.Show();
            BricksController.SendBrickReaction((int)PingReaction.CHEER,() =>
            {
                LoadingView.Instance.Hide();
            },error =>
            {
                LoadingView.Instance.Hide();
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
            });
            
        }
        
        /// <summary>
        /// Ends the selection before leaving, then returns to the target set on segueToNextView in
        /// ViewWillAppear.
        /// </summary>
        public void BackButtonTapped()
        {
            BricksController.CompleteSelectBrick();
            segueToNextView.Perform();
        }

        /// <summary>
        /// Reached from the report cell handler after the brick is selected, so PingReportView can
        /// read it through GetSelectedBrickData.
        /// </summary>
        public void ReportButtonTapped()
        {
            segueToPingReportView.Perform();
        }

        /// <summary>
        /// Calls FindBrick with 1, and on its success reloads the wall bricks with true; only after
        /// that does it segue to the main view. The loading overlay stays up across both calls, and
        /// if GetWallBricks fails, it hides and the view stays here.
        /// </summary>
        public void ViewOnWallButtonTapped()
        {
            LoadingView.Instance.Show();
            BricksController.FindBrick(1, () =>
            {
                BricksController.GetWallBricks(true, () =>
                {
                    LoadingView.Instance.Hide();
                    segueToMainView.Perform();
                }, error =>
                {
                    LoadingView.Instance.Hide();
                });
            });
        }

        public void Reset()
        {
            uiReactionPopup.Reset();
        }
        #endregion
    }
}
