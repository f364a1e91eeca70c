/*
 * Shows wall bricks as pings in a grid and opens a details object when one is tapped. Awake finds
 * the controller and model in the scene. Start subscribes PopulatePings to the model's loaded
 * event before asking the controller to populate, so the first load reaches the grid. Scrolling
 * the scrollbar to its end asks the controller for more bricks, and each load comes back through
 * the same model event.
 */
using System.Collections.Generic;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI.Extensions;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
   public class BusinessARView : MonoBehaviour
   {
      [Header("Classes")]
      public OrganizationBricksController OrganizationBricksController;
      public OrganizationBricksModel OrganizationBricksModel;

      [Header("UI")]
      [SerializeField] private UIGrid gridView;
      [SerializeField] private Scroller scrollRect;
      [SerializeField] private RectTransform content;
      [SerializeField] private GameObject ARPingDetailsObject;

      public void Awake()
      {
         OrganizationBricksController = FindFirstObjectByType<OrganizationBricksController>();
         OrganizationBricksModel = FindFirstObjectByType<OrganizationBricksModel>();
      }

      public void Start()
      {
         OrganizationBricksModel.OnLoadedWallBricks += PopulatePings;

         OrganizationBricksController.PopulateWallBricks(() => { });

         scrollRect.Scrollbar.onValueChanged.AddListener(OnHorizontalScrollChanged);
      }

      /// <summary>
      /// Only pings and type are used here. A type above zero switches the grid's filter on, and
      /// the cell click handler is set again on every load.
      /// </summary>
      private void PopulatePings(List<BrickData> pings, int type, string search, bool pageReset, int totalPings, bool isForceHideFilterPanel = false)
      {
         gridView.OnCellClicked(OnPingTapped);

         gridView.SetFilter(type > 0);

         gridView.UpdateContents(pings);
      }

      private void OnHorizontalScrollChanged(float value)
      {
         // A scrollbar value of 1 is the end of the scroll, and each change event at that value
         // requests another page.
         if (value >= 1)
         {
            OnPageCompleted();
         }
      }

      private void OnPageCompleted()
      {
         OrganizationBricksController.GetWallBricks(false, () => { }, error => { });
      }

      private void OnPingTapped(int index, string id, string code)
      {
         OrganizationBricksController.InitSelectBrick(id, code, () =>
         {
            ARPingDetailsObject.SetActive(true);

            gameObject.SetActive(false);
         }, error =>
         {
         });
      }

      public void OnDestroy()
      {
         OrganizationBricksModel.OnLoadedWallBricks -= PopulatePings;

         scrollRect?.Scrollbar.onValueChanged.RemoveAllListeners();
      }
   }
}
