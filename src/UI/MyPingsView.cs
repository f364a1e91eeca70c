/*
 * Summary screen for the player's pings. It refreshes brick data behind a loading overlay, then
 * fills three count labels from the stats callback. It passes the chosen category to the details
 * screen through Constant.MY_PING_INDEX, which MyPingDetailsView reads when it builds its
 * dropdown.
 */
using UnityEngine;
using UIToolkit.UI;
using TMPro;
using WOK.Controllers;
using WOK.Models;
using WOK.Data;

namespace WOK.UI
{
    public class MyPingsView : BaseView
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;

        [Header("UI")]
        [SerializeField] private TMP_Text ownPingsCountText = null;
        [SerializeField] private TMP_Text giftedPingsCountText = null;
        [SerializeField] private TMP_Text receivedPingsCountText = null;

        [Header("Segues")]
        [SerializeField] private UISegue segueToMyPingDetailsView = null;

        private Menu.MenuType StateName => Menu.MenuType.MYPINGS;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            LoadingView.Instance.Show();
            BricksController.UpdateBricksData(
                () =>
                {
                    // The overlay is hidden as soon as the refresh finishes, before the stats
                    // request. A stats failure is only logged and leaves the labels unchanged.
                    LoadingView.Instance.Hide();
                    BricksController.GetBricksStats(
                        (stats, isUnlimited) => {
                            if (isUnlimited)
                            {
                                ownPingsCountText.text = "Unlimited Pings";
                            }
                            else
                            {
                                // For example, OwnedPings 12 gives "12 Pings". Unlimited accounts
                                // get a fixed label instead of a count.
                                ownPingsCountText.text = stats.OwnedPings.ToString() + " Pings";
                            }
                            giftedPingsCountText.text = stats.GiftedPings.ToString() + " Pings";
                            receivedPingsCountText.text = stats.ReceivedPings.ToString() + " Pings";
                        },
                        (error) =>
                        {
                            Debug.Log(error);
                        }
                    );
                },
                (error) =>
                {
                    LoadingView.Instance.Hide();
                    Debug.Log(error);
                }
            );
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
        }

        public void BackButtonTapped()
        {
            segueToMainView.Perform();
        }

        public void PingsButtonTapped(int index)
        {
            // Must be written before the segue, because the details view reads it on appear to
            // choose its panel: 0 owned, 1 gifted, 2 received.
            Constant.MY_PING_INDEX = index;
            segueToMyPingDetailsView.Perform();
        }

        public void ManagePurchaseButtonTapped()
		{
            GoToPurchaseView();
		}
    }
}
