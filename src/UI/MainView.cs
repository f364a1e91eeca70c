/*
 * Main wall screen that shows pings in a grid, with a filter panel and a paging slider. The bricks
 * model pushes each loaded page to PopulatePings for the view's whole life, while slider and
 * filter events are handled only while the view is showing. Once the view has appeared it looks
 * for a ping waiting to be opened. If there is one, wall input and the AR button are switched off,
 * an optional animation plays and a prompt asks to attach the ping to the wall; otherwise a
 * pending deep link is checked. Leaving the view hides the animation, restores the wall's input
 * and resets the open ping, and the filter and wall data when the controller reports filter type
 * 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Data;
using WOK.Controllers;
using WOK.Models;
using UnityEngine.UI.Extensions;
using System.Linq;

namespace WOK.UI
{
    public class MainView : BaseView
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        public UIBrickSlider UIBrickSlider;
        public DeeplinkController DeeplinkController;

        [Header("UI")]
        [SerializeField] UIGrid gridView = default;
        [SerializeField] Scroller scrollRect = default;
        [SerializeField] RectTransform content = default;
        [SerializeField] UIFilterPanel filterPanel = default;
        [SerializeField] GameObject viewInARButton = default;

        public GameObject mainWallObject;
        public GameObject backGroundObject;
        public GraphicRaycaster wallRaycaster;

        [Header("Segues")]
        [SerializeField] UISegue segueToPingDetailsView = default;

        Menu.MenuType StateName => Menu.MenuType.WOK;
        List<UIWallPingCell> pingCellList = new List<UIWallPingCell>();

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            wallRaycaster.enabled = true;
            // Showing the wall hides the background object; ViewDisappeared swaps them back.
            mainWallObject.SetActive(true);
            backGroundObject.SetActive(false);
            // Added here and removed in ViewDisappeared, so these handlers fire only while the
            // wall is showing.
            this.UIBrickSlider.OnPageCompleted += OnPageCompleted;
            this.filterPanel.OnFilterCancelTapped += OnRemoveFilter;

            currentMenu = StateName;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            mainWallObject.SetActive(false);
            backGroundObject.SetActive(true);
            this.UIBrickSlider.OnPageCompleted -= OnPageCompleted;
            this.filterPanel.OnFilterCancelTapped -= OnRemoveFilter;
            wallRaycaster.enabled = true;
            AnimationView.Instance.Hide(0f);
            if (viewInARButton != null)
            {
                viewInARButton.SetActive(true);
            }

            this.Reset();
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Runs after appearance completes, so the animation and prompt open over a visible
            // wall.
            this.CheckOpenBrick();
        }

        public override void Awake()
        {
            base.Awake();
            // Subscribed once for the view's lifetime and removed in OnDestroy, so loaded wall
            // data updates the grid even while the view is hidden.
            this.BricksModel.OnLoadedWallBricks += PopulatePings;
            this.UIBrickSlider.Init(this.scrollRect, this.content);
        }

        void CheckOpenBrick()
        {
            Debug.Log(this.BricksController.GetOpenBrickId());
            if (!string.IsNullOrEmpty(this.BricksController.GetOpenBrickId()))
            {
                // Blocks taps on the wall while the ping is being opened; OnPingAnimationCompleted
                // turns them back on.
                wallRaycaster.enabled = false;
                if (viewInARButton != null)
                {
                    viewInARButton.SetActive(false);
                }
                string animation = this.BricksController.GetOpenBrickAnimation();
                Debug.Log(animation);
                // A ping whose animation is not known (an empty name) goes straight to the attach
                // prompt, as "no_animation" does.
                if (string.IsNullOrEmpty(animation))
                {
                    animation = "no_animation";
                }
                if (!string.IsNullOrEmpty(animation))
                {
                    if(animation == "no_animation")
                    {
                            OpenPingModalView.Instance.ShowAlert("Attach to Wall", "How would you like your Ping to be viewed?", new string[] { "Ping to Wall" }, (buttonName, isPrivate) => 
                            {
                                if (buttonName == "Ping to Wall")
                                {
                                    LoadingView.Instance.Show();
                                    // isPrivate comes from the prompt. On success the loader and
                                    // the animation overlay both close; on failure only the loader
                                    // closes and the error is logged.
                                    this.BricksController.CompleteOpenBrick(isPrivate,() => {
                                        LoadingView.Instance.Hide();
                                        AnimationView.Instance.Hide(1f);
                                    },
                                    (error) => {
                                        LoadingView.Instance.Hide();
                                        Debug.Log(error);
                                    });
                                }
                            });
                        return;
                    }
                    // Any other animation name plays first and the attach prompt opens when it
                    // ends.
                    AnimationView.Instance.ShowAnimation(animation, () => 
                    {
                        OpenPingModalView.Instance.ShowAlert("Attach to Wall", "How would you like your Ping to be viewed?", new string[] { "Ping to Wall" }, (buttonName, isPrivate) =>
                        {
                            if (buttonName == "Ping to Wall")
                            {
                                LoadingView.Instance.Show();
                                this.BricksController.CompleteOpenBrick(isPrivate,() => {
                                    LoadingView.Instance.Hide();
                                    AnimationView.Instance.Hide(1f);
                                },
                                (error) => {
                                    LoadingView.Instance.Hide();
                                    Debug.Log(error);
                                });
                            }
                        });
                    });
                    return;
                }
            }
            else
            {
                // Deep links are handled only when no ping is waiting to be opened, so an open
                // ping takes precedence.
                this.DeeplinkController.CheckDeepLink();
            }
        }

        void PopulatePings(List<BrickData> pings, int type, string search, bool pageReset, int totalPings, bool isForceHideFilterPanel = false)
        {
            this.filterPanel.SetFilter(type, search, isForceHideFilterPanel);
            this.gridView.OnCellClicked(OnPingTapped);
            this.gridView.OnCellAnimationCompleted(OnPingAnimationCompleted);
            // For example, type 0 marks the grid unfiltered, and any positive type such as 2 marks
            // it filtered.
            this.gridView.SetFilter(type > 0);
            this.gridView.UpdateContents(pings);
            // The slider gets the number of pings in this page, the total count and whether paging
            // restarted.
            this.UIBrickSlider.UpdateSlider(pings.Count, totalPings, pageReset);
        }

        void OnPageCompleted()
        {
            LoadingView.Instance.Show();
            // Passes false, where filter removal and reset pass true.
            this.BricksController.GetWallBricks(false, () =>
            {
                LoadingView.Instance.Hide();
            }, (error) =>
            {
                LoadingView.Instance.Hide();
            });
        }

        void OnPingTapped(int index, string id, string code)
        {
            LoadingView.Instance.Show();
            this.BricksController.InitSelectBrick(id, code, () => 
            {
                LoadingView.Instance.Hide();
                this.segueToPingDetailsView.Perform();
            }, (error) => 
            {
                // On failure the loader closes and the view stays on the wall.
                LoadingView.Instance.Hide();
            });
        }

        void OnPingAnimationCompleted(int index, string id)
        {
            // Restores the wall input and AR button that CheckOpenBrick disabled, then refreshes
            // the wall.
            wallRaycaster.enabled = true;
            if(viewInARButton != null)
            {
                viewInARButton.SetActive(true);
            }
            this.BricksController.RefreshBricks(false, () => {});
        }

        void OnRemoveFilter()
        {
            LoadingView.Instance.Show();
            // The wall is reloaded only after the filter removal completes.
            this.BricksController.RemoveFilter(() =>
            {
                this.BricksController.GetWallBricks(true, () =>
                {
                    LoadingView.Instance.Hide();
                }, (error) =>
                {
                    LoadingView.Instance.Hide();
                });
            });
        }

        void Reset()
        {
            // The steps are chained: the open ping is reset first, then the filter type is
            // checked. Only type 0 clears the filter, and the wall is reloaded only when a login
            // type is stored in PlayerPrefs.
            this.BricksController.ResetOpenBrick(()=> 
            {
                this.BricksController.CheckAnyFilterApply(type => { 
                    if (type == 0)
                    {
                        this.BricksController.RemoveFilter(() =>
                        {
                            if (PlayerPrefs.HasKey(Constant.LoginType))
                            {
                                this.BricksController.GetWallBricks(true, () =>
                                {
                                    LoadingView.Instance.Hide();
                                }, (error) =>
                                {
                                    LoadingView.Instance.Hide();
                                });
                            }
                        });
                    }
                });
            });
        }

        void OnDestroy()
        {
            // Removes the handler added in Awake so the model does not call into a destroyed view.
            this.BricksModel.OnLoadedWallBricks -= PopulatePings;
        }
    }
}
