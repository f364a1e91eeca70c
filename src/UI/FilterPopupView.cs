/*
 * Popup that chooses between the "all" and "by_distance" filters for nearby businesses. On appear
 * it sets the toggle that matches OrganizationBricksController.Filter. Applying chains three
 * steps: set the filter, fetch nearby business details, populate them, and only then go back.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
  public class FilterPopupView : UIView
  {

    #region Classes

    [Header(Constant.CLASSES)]
    public OrganizationBricksController OrganizationBricksController;

    #endregion

    #region UI

    [Header(Constant.UI)]
    [SerializeField]
    private Toggle allToggle;
    [SerializeField]
    private Toggle byDistanceToggle;

    #endregion

    #region Segues

    [Header(Constant.SEGUES)]
    [SerializeField]
    private UISegue segueToBackView;

    #endregion

    #region ViewEvents
    public override void ViewWillAppear(UIView sourceView = null)
    {
      base.ViewWillAppear(sourceView);

      // Any value other than "all" turns on the by-distance toggle.
      if (OrganizationBricksController.Filter == "all")
      {
        allToggle.isOn = true;
      }
      else
      {
        byDistanceToggle.isOn = true;
      }
    }
    #endregion

    #region ButtonEvents
    public void FilterButtonTapped()
    {
      // Only the two values "all" and "by_distance" are ever sent.
      var filter = allToggle.isOn ? "all" : "by_distance";
      OrganizationBricksController.SetFilter(filter,
      OnSuccess: () =>
      {
        OrganizationBricksController.GetNearByBusinessDetails(
        OnSuccess: () =>
        {
          OrganizationBricksController.PopulateNearByBusiness();
          segueToBackView.Perform();
        },
        OnFailed: (error) =>
        {
          // If the fetch fails, the error is only logged and the popup stays open.
          Debug.Log(error);
        });
      });
    }

    #endregion
  }
}
