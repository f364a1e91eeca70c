/*
 * Lists businesses near the player and opens the chosen business's organization wall. On
 * appearing, the view subscribes to the organization model's business event, resets the filter to
 * "all", fetches nearby business details and asks the controller to populate them.
 * OnPopulateBusinessData then fills the list and wires each cell's tap to BusinessButtonTapped.
 * The subscription is removed again on disappear.
 */
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    public class NearbyBusinessesView : BaseView
    {
        [Header("Classes")]
        public OrganizationBricksController OrganizationBricksController;
        public OrganizationBricksModel OrganizationBricksModel;

        [Header("UI")]
        [SerializeField] private UIList businessList = null;
        [SerializeField] private TMP_Text businessText = null;

        [Header("Segues")]
        [SerializeField] private UISegue segueToFilterPopupView = null;
        [SerializeField] private UISegue segueToOrganizationMainView = null;

        private Menu.MenuType StateName => Menu.MenuType.SCAN;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            OrganizationBricksModel.OnPopulateBusinessData += OnPopulateBusinessData;
            // The fetch starts only inside SetFilter's callback, so it runs after the filter has
            // been reset to "all".
            OrganizationBricksController.SetFilter(
                "all",
                () =>
                {
                    OrganizationBricksController.GetNearByBusinessDetails(
                        () =>
                        {
                            OrganizationBricksController.PopulateNearByBusiness();
                        },
                        (error) =>
                        {
                            Debug.Log(error);
                            // Fetch failures are logged and also shown to the user in an alert.
                            ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" });
                        }
                    );
                }
            );
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            OrganizationBricksModel.OnPopulateBusinessData -= OnPopulateBusinessData;
        }

        public void OnPopulateBusinessData(System.Collections.Generic.List<BusinessData> businesses)
        {
            // An empty list shows the placeholder text instead of rows.
            businessText.gameObject.SetActive(businesses.Count <= 0);
            businessList.Populate(new System.Collections.ArrayList(businesses));
            for (int i = 0; i < businessList.Cells.Count; i++)
            {
                businessList.Cells[i].GetComponent<UIBusinessDetailsCell>().OnBusinessButtonTapped += BusinessButtonTapped;
            }
        }

        public void BusinessButtonTapped(string id, string labelId)
        {
            // Selects the organization. Then, with the loading overlay shown, it reloads the
            // organization's wall bricks and loads occasion types for the cell's labelId before
            // opening the organization view. If loading occasion types fails, the view still opens
            // once the alert is dismissed. If the wall reload fails, the overlay is hidden and the
            // user stays here.
            OrganizationBricksController.InitSelectOrganization(
                id,
                string.Empty,
                () =>
                {
                    // Shown only after the organization is selected, so the selection step runs
                    // without the overlay.
                    LoadingView.Instance.Show();
                    OrganizationBricksController.GetWallBricks(
                        true,
                        () =>
                        {
                            OrganizationBricksController.GetOccasionsType(
                                labelId,
                                () =>
                                { 
                                    LoadingView.Instance.Hide();
                                    segueToOrganizationMainView.Perform();
                                },
                                (error) =>
                                {
                                    LoadingView.Instance.Hide();
                                    ModalView.Instance.ShowAlert(
                                        "Error", error,
                                        new string[] { "OK" },
                                        (buttonName) =>
                                        {
                                            segueToOrganizationMainView.Perform();
                                        }
                                    );
                                }
                            );
                        },
                        (error) =>
                        {
                            LoadingView.Instance.Hide();
                        }
                    );
                }
            );
        }

        public void FilterButtonTapped()
        {
            segueToFilterPopupView.Perform();
        }

        public void BackButtonTapped()
        {
            segueToScanGatewayView.Perform();
        }
    }
}
