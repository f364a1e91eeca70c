/*
 * Shows the selected organization's wall: a horizontally scrolling grid of bricks with the
 * business name and logo above it, plus buttons to scan, send a ping, view in AR or go back. On
 * appear it switches the main wall on and the background off, subscribes PopulatePings to the
 * model's OnLoadedWallBricks and asks the controller to populate; ViewDisappeared undoes these.
 * Scrolling to the end requests more bricks. Tapping a brick selects it through the controller
 * before opening the ping details view.
 */
using System.Collections;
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
    public class OrganizationMainView : BaseView
    {
        #region Constants
        
        private MenuType StateName => MenuType.SCAN;
        
        #endregion
        
        #region Members
        
          [Header("Classes")]
        public OrganizationBricksController OrganizationBricksController;
        public OrganizationBricksModel OrganizationBricksModel;
        public SendOrganizationBrickController SendOrganizationBrickController;
       
        [Header("UI")]
        [SerializeField] UIGrid gridView;
        [SerializeField] Scroller scrollRect;
        [SerializeField] RectTransform content;
        [SerializeField] TMP_Text businessNameText;
        [SerializeField] Image businessLogo;
        [SerializeField] RectTransform horizontalLayoutGroup;
        public GameObject mainWallObject;
        public GameObject backGroundObject;
        public GraphicRaycaster wallRaycaster;
        
        [Header("Segues")]
        [SerializeField] UISegue segueToPingDetailsView;
        [SerializeField] UISegue segueToNearbyBusinessesView;
        [SerializeField] UISegue segueToQRScanView;
        [SerializeField] UISegue segueToOrganizationGuideView;
        [SerializeField] UISegue segueToSendPingBusinessView;
        #endregion
        
        #region UIView Overrides

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            wallRaycaster.enabled = true;
            mainWallObject.SetActive(true);
            backGroundObject.SetActive(false);
            
            OrganizationBricksModel.OnLoadedWallBricks += PopulatePings;
            // The completion is empty; in this view the grid is filled only by PopulatePings
            // through the model event subscribed just above.
            OrganizationBricksController.PopulateWallBricks(() => {});
            
            // The listener is removed in ViewDisappeared, so it reacts only while the view is
            // shown.
            scrollRect.Scrollbar.onValueChanged.AddListener(OnHorizontalScrollChanged);
            currentMenu = StateName;
        }
        
        public override void ViewDisappeared()
        {
            base.ViewDisappeared();      
            mainWallObject.SetActive(false);
            backGroundObject.SetActive(true);
            wallRaycaster.enabled = true;
            OrganizationBricksModel.OnLoadedWallBricks -= PopulatePings;
            scrollRect.Scrollbar.onValueChanged.RemoveListener(OnHorizontalScrollChanged);
        }

        #endregion
        
        #region Events

        /// <summary>
        /// Runs on each wall load. It refreshes the business header, wires cell taps, turns filter
        /// mode on when type is above 0 and replaces the grid contents. With pageReset the
        /// scrollbar goes back to 0, the start.
        /// </summary>
        private void PopulatePings(List<BrickData> pings, int type, string search, bool pageReset, int totalPings, bool isForceHideFilterPanel = false)
        {
            SetBusinessDetails();
            gridView.OnCellClicked(OnPingTapped);
            gridView.SetFilter(type > 0);
            gridView.UpdateContents(pings);
            
            if(pageReset)
            {
                scrollRect.Scrollbar.value = 0;
            } 
        }

        void SetBusinessDetails()
        {
            OrganizationBricksController.GetBusinessDetails(itemData => {

                // Caps the shown name at 20 characters: a 25-character name shows its first 20, an
                // 8-character one shows whole.
                var nameLength = itemData.Name.Length > 20 ? 20 : itemData.Name.Length;
                businessNameText.text = itemData.Name.Substring(0, nameLength); 
                
                    ThumbnailsController.Instance.GetThumbnailImage(itemData.Logo, (image) => 
                    {    
                        // The sprite covers the whole texture with its pivot at the bottom-left
                        // corner.
                        Sprite mySprite = Sprite.Create(image, 
                            new Rect(0.0f, 0.0f, image.width, image.height), new Vector2(0, 0)); 
                        businessLogo.sprite = mySprite;
                    });
                
                // Forces the horizontal layout group to re-measure immediately after the name text
                // changes.
                LayoutRebuilder.ForceRebuildLayoutImmediate(horizontalLayoutGroup);
            });
        }
        
        /// <summary>
        /// Selects the tapped brick by id and code. The details view opens only on success, and a
        /// failure just hides the overlay.
        /// </summary>
        void OnPingTapped(int index, string id, string code)
        {
            LoadingView.Instance.Show();
            
            OrganizationBricksController.InitSelectBrick(id, code, () => {
                LoadingView.Instance.Hide();
                segueToPingDetailsView.Perform();
            }, (string error) => {
                LoadingView.Instance.Hide();
            });
        }

        void OnHorizontalScrollChanged(float value)
        {
            // A value of 1 or more means the scrollbar reached its end, which triggers the next
            // page.
            if (value >= 1)
            {
                OnPageCompleted();
            }
        }

        void OnPageCompleted()
        {
            // Both callbacks are empty, so in this view new bricks reach the grid only through
            // PopulatePings.
            OrganizationBricksController.GetWallBricks(false, () => {}, (string error) => {});
        }

        #endregion
        
        #region Actions

        public void ScanNowButtonTapped()
        { 
            segueToOrganizationGuideView.Perform();
        }
        
        public void SendPingButtonTapped()
        {
            // Sending a ping needs the business's LabelId, so the send controller is initialized
            // from the fetched details before segueing.
            OrganizationBricksController.GetBusinessDetails(itemData =>
            { 
                SendOrganizationBrickController.InitSendPing(itemData.LabelId, () => {
                    segueToSendPingBusinessView.Perform();
                });
            });
        }

        public void ViewInARButtonTapped()
        {
            ManageARModel.Instance.EnableAR("BusinessAR");
        }
        
        public void BackButtonTapped()
        { 
            segueToNearbyBusinessesView.Perform();
        }
        
        #endregion
    }
}
