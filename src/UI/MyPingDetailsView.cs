/*
 * Shows the player's pings in three panels (owned, gifted, received), chosen through a dropdown,
 * and sends taps on ping cells to the send, open or view flows. On appearing, the view subscribes
 * PopulatePings to the bricks model, builds the dropdown labels from the stats callback, and asks
 * BricksController to populate bricks. PopulatePings then fills the three lists and hooks each
 * cell's events to this view's handlers. The dropdown options and pingsScrollViews share one index
 * order. Constant.MY_PING_INDEX, which MyPingsView writes before the segue here, picks the panel
 * shown first. Subscriptions made on appear are removed in ViewWillDissappear.
 */
using System.Collections.Generic;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    public class MyPingDetailsView : BaseView
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        public SendBrickController SendBrickController;
        public OrganizationBricksController OrganizationBricksController;

        [Header("UI")]
        [SerializeField] private UIList ownedPingList;
        [SerializeField] private TMPro.TMP_Text ownedPingText;
        [SerializeField] private UIList giftedPingList;
        [SerializeField] private TMPro.TMP_Text giftedPingText;
        [SerializeField] private UIList receivedPingList;
        [SerializeField] private TMPro.TMP_Text receivedPingText;
        [SerializeField] private TMPro.TMP_Dropdown pingsDropdown;
        /// <summary>
        /// Must hold one scroll view per dropdown option, in option order: owned, gifted, received.
        /// SetPingsPanel indexes this list directly with the dropdown value.
        /// </summary>
        [SerializeField] private List<ScrollRect> pingsScrollViews;

        [Header("Segues")]
        [SerializeField] private UISegue segueToPingDetailsView = null;
        [SerializeField] private UISegue segueToOrganizationPingDetailsView = null;

        private Menu.MenuType StateName => Menu.MenuType.MYPINGS;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Subscribed before PopulateBricks is called below, so the loaded pings reach
            // PopulatePings. It is removed again on disappear, so handlers do not pile up over
            // several visits.
            BricksModel.OnLoadedBricks += PopulatePings;
            // Switches panels with the selected index. RemoveAllListeners on disappear clears it,
            // so each appearance adds exactly one listener.
            pingsDropdown.onValueChanged.AddListener((a) => {
                SetPingsPanel(pingsDropdown.value);
            });
            // The options are built in the stats callback, and the first panel is shown there
            // rather than here.
            PopulatePingsOptions();
            BricksController.PopulateBricks();
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            BricksModel.OnLoadedBricks -= PopulatePings;
            pingsDropdown.onValueChanged.RemoveAllListeners();
        }

        public void PopulatePings(Dictionary<string, List<Brick>> pings)
        {
            // Each of the three keys must be present, because the dictionary indexer throws on a
            // missing key. An empty list shows the placeholder text instead of rows.
            ownedPingText.gameObject.SetActive(pings["owned"].Count <= 0);
            ownedPingList.Populate(new System.Collections.ArrayList(pings["owned"]));
            // Owned cells are wired to OnSendPing, gifted cells to OnViewPing, and received cells
            // to both OnOpenPing and OnViewPing.
            for (int i = 0; i < ownedPingList.Cells.Count; i++)
            {
                ownedPingList.Cells[i].GetComponent<UIPingCell>().OnSendPing += OnSendPing;
            }
            
            giftedPingText.gameObject.SetActive(pings["gifted"].Count <= 0);
            giftedPingList.Populate(new System.Collections.ArrayList(pings["gifted"]));
            for (int i = 0; i < giftedPingList.Cells.Count; i++)
            {
                giftedPingList.Cells[i].GetComponent<UIPingCell>().OnViewPing += OnViewPing;
            }
            
            receivedPingText.gameObject.SetActive(pings["received"].Count <= 0);
            receivedPingList.Populate(new System.Collections.ArrayList(pings["received"]));
            Debug.Log(receivedPingList.Cells.Count);
            for (int i = 0; i < receivedPingList.Cells.Count; i++)
            {
                UIPingCell cell = receivedPingList.Cells[i].GetComponent<UIPingCell>();
                cell.OnOpenPing += OnOpenPing;
                cell.OnViewPing += OnViewPing;
            }
        }

        public void PopulatePingsOptions()
        {
            BricksController.GetBricksStats(
                (stats, isUnlimited) =>
                {
                    List<TMPro.TMP_Dropdown.OptionData> messages = new List<TMPro.TMP_Dropdown.OptionData>();
                    if (isUnlimited)
                    {
                        messages.Add(new TMPro.TMP_Dropdown.OptionData($"My Pings - Unlimited Pings"));
                    }
                    else
                    {
                        // With unlimited pings no owned count is shown. Otherwise OwnedPings 3,
                        // for example, gives "My Pings - 3 Pings".
                        messages.Add(new TMPro.TMP_Dropdown.OptionData($"My Pings - {stats.OwnedPings} Pings"));
                    }
                    messages.Add(new TMPro.TMP_Dropdown.OptionData($"Gifted - {stats.GiftedPings} Pings"));
                    messages.Add(new TMPro.TMP_Dropdown.OptionData($"Pings I Received - {stats.ReceivedPings} Pings"));
                    pingsDropdown.options = messages;
                    // The option order fixes the indexes: 0 owned, 1 gifted, 2 received, matching
                    // pingsScrollViews. The explicit SetPingsPanel call still shows a panel when
                    // the assigned value equals the current one and no change event fires.
                    pingsDropdown.value = Constant.MY_PING_INDEX;
                    SetPingsPanel(pingsDropdown.value);
                },
                (error) =>
                {
                    Debug.Log(error);
                }
            );
        }

        private void SetPingsPanel(int index)
        {
            // Hides every panel first so that only one stays visible. For example, index 1 leaves
            // only the gifted scroll view active. An index outside the list throws.
            pingsScrollViews.ForEach(x => x.gameObject.SetActive(false));
            pingsScrollViews[index].gameObject.SetActive(true);
        }

        public void OnSendPing(string id)
        {
            // The segue runs only from the success callback, after the send flow has been prepared
            // for this ping id.
            SendBrickController.InitSendPing(
                () =>
                {
                    segueToSendPingView.Perform();
                },
                id
            );
        }

        public void OnOpenPing(string id)
        {
            // Chains its steps, each inside the previous callback: open the ping, clear the wall
            // filter, reload the wall bricks, then go to the main view. A failed wall reload is
            // ignored, and the view stays where it is.
            BricksController.InitOpenBrick(
                id,
                () =>
                {
                    BricksController.RemoveFilter(
                        () =>
                        {
                            BricksController.GetWallBricks(
                                true,
                                () =>
                                {
                                    segueToMainView.Perform();
                                },
                                (error) => { }
                            );
                        }
                    );
                }
            );
        }

        public void OnViewPing(string id, string code, string labelId, string organizationId)
        {
            // An empty labelId marks a personal ping, which BricksController handles. Any other
            // value goes through the organization controller. That controller must select the
            // organization first, and only in its callback can the brick be selected.
            if (string.IsNullOrEmpty(labelId))
            {
                BricksController.InitSelectBrick(
                    id,
                    code,
                    () =>
                    {
                        segueToPingDetailsView.Perform();
                    },
                    (error) => { ModalView.Instance.ShowAlert("Error", error, new[] { "OK" }); }
                );
            }
            else
            {
                OrganizationBricksController.InitSelectOrganization(
                    organizationId,
                    string.Empty, 
                    ()=> {
                        OrganizationBricksController.InitSelectBrick(
                            id,
                            code,
                            () =>
                            {
                                segueToOrganizationPingDetailsView.Perform();
                            },
                            (error) => { ModalView.Instance.ShowAlert("Error", error, new[] { "OK" }); }
                        );
                    }
                );
            }
        }

        public void BackButtonTapped()
        {
            segueToMyPingsView.Perform();
        }
    }
}
