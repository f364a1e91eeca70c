/*
 * Serves the organization wall screens: nearby businesses, the paged brick wall of a chosen
 * organization, and the details page of a chosen brick. The last two are handled through the two
 * dispatcher components. Results reach listeners through the OnLoaded and OnPopulate events. The
 * calls expect an order: InitSelectOrganization before GetWallBricks and InitSelectBrick, and a
 * selected brick before reactions, visibility changes and reports, since all three read
 * selectedBrick.Id.
 */
using System.Collections.Generic;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;

namespace WOK.Models
{
    public class OrganizationBricksModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public OrganizationBrickDispatcher OrganizationBrickDispatcher;
        public OrganizationBrickDetailsDispatcher OrganizationBrickDetailsDispatcher;

        /// <summary>
        /// Raised, in turn, after a brick's details page first loads, after the selected brick is
        /// reloaded, and after the details page is left.
        /// </summary>
        public System.Action OnInitialized { get; set; }
        public System.Action OnUpdated { get; set; }
        public System.Action OnCompleted { get; set; }

        public System.Action<List<BusinessData>> OnPopulateBusinessData;
        /// <summary>
        /// The arguments are the accumulated bricks, the 0/1 search flag, the search text, the
        /// page-reset flag, the server total, and a last flag that every call in this class passes
        /// as false.
        /// </summary>
        public System.Action<List<BrickData>, int, string, bool, int, bool> OnLoadedWallBricks;
        public System.Action<List<BrickData>, bool> OnLoadedBrickDetails;

        private List<BusinessData> Businesses = new List<BusinessData>();
        private List<Occasion> Occasions = new List<Occasion>();
        private BrickData selectedBrick;

        /// <summary>
        /// Sent with each nearby-business request; SetFilter changes it for the next
        /// GetNearByBusinessDetails call but does not refetch.
        /// </summary>
        private string filter = "all";

        public string Filter
        {
            get
            {
                return filter;
            }
        }

        #region Main Functions

        public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        public void SetFilter(string filter, System.Action OnSuccess)
        {
            this.filter = filter;
            OnSuccess?.Invoke();
        }

        public void GetNearByBusinessDetails(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            // The latitude and longitude are constants here; only the filter varies from call to
            // call.
            APIModel.GetNearByBusinessDetailsRequest request = new APIModel.GetNearByBusinessDetailsRequest
            {
                Latitude = 22.992123,
                Longitude = 72.49665475,
                Filter = filter,
            };

            APIModel.GetNearByBusinessDetails(request, (response) =>
            {
                Businesses = response.ResponseData.Businesses;
                OnSuccess?.Invoke();
            },
            (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void PopulateNearByBusiness()
        {
            OnPopulateBusinessData?.Invoke(Businesses);
        }

        public void VerifyQRCode(string qrCode, System.Action<QRLabelData> OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.VerifyQRCodeRequest request = new APIModel.VerifyQRCodeRequest
            {
                QRCodeValue = qrCode
            };

            APIModel.VerifyQRCode(request, (response) =>
            {
                // A response that arrives but marks the code invalid is turned into a failure with
                // the message "QR is not valid".
                if (response.ResponseData.IsValid)
                {
                    OnSuccess?.Invoke(response.ResponseData.QRLabelData);
                }
                else
                {
                    OnFailed?.Invoke("QR is not valid");
                }
            },
            (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Builds the request from selectedBrick.Id, so a brick must be selected first; on success
        /// the brick is reloaded before OnSuccess is called.
        /// </summary>
        public void SendBrickReaction(int reaction, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.SendBrickReactionRequest request = new APIModel.SendBrickReactionRequest
            {
                Id = selectedBrick.Id,
                Reaction = reaction
            };

            APIModel.SendBrickReaction(request, (response) =>
            {
                UpdateSelectBrick();
                OnSuccess?.Invoke();
            },
            (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void UpdateBrickVisibilityStatus(bool isPrivate, System.Action<string> OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.UpdateBrickVisibilityStatusRequest request = new APIModel.UpdateBrickVisibilityStatusRequest
            {
                IsPrivate = isPrivate
            };

            // The brick id is passed as a separate argument and the request body carries only the
            // new flag; OnSuccess receives the server's message text.
            APIModel.UpdateBrickVisibilityStatus(selectedBrick.Id, request, (response) =>
            {
                UpdateSelectBrick();
                OnSuccess?.Invoke(response.Message);
            },
            (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Reloads the selected brick and puts it in the details list, so the details show its new
        /// counts and visibility.
        /// </summary>
        public void UpdateSelectBrick()
        {
            APIModel.GetOrganizationBrickDetailsRequest request = new APIModel.GetOrganizationBrickDetailsRequest
            {
                Id = selectedBrick.Id
            };

            APIModel.GetOrganizationBrickDetails(request, (response) =>
            {
                // The reloaded brick replaces selectedBrick, its entry in the details list is
                // swapped by Id, and the whole list is sent again with pageReset false.
                selectedBrick = response.ResponseData.Brick;
                OrganizationBrickDetailsDispatcher.UpdatePingDetails(selectedBrick, (data) =>
                {
                    OnLoadedBrickDetails?.Invoke(data, false);
                    OnUpdated?.Invoke();
                });
            },
            (error) =>
            {
                // Failures are only logged; no callback reports them.
                Debug.Log(error);
            });
        }

        public void InitSelectOrganization(string organizationId, string search, System.Action OnSuccess)
        {
            OrganizationBrickDispatcher.Init(organizationId, search, OnSuccess);
        }

        public void GetOccasionsType(string labelId, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.GetBusinessOccasionsType(labelId, (response) =>
            {
                Occasions = response.ResponseData.Occasions;
                // For each occasion, image loading starts through ThumbnailsController.Instance,
                // which hands results to that occasion's SetIconImage and SetDefaultImage.
                for (int i = 0; i < Occasions.Count; i++) {
                    ThumbnailsController.Instance.GetThumbnailImage(Occasions[i].Icon, Occasions[i].SetIconImage);
                    ThumbnailsController.Instance.GetThumbnailImage(Occasions[i].Image, Occasions[i].SetDefaultImage);
                }

                OnSuccess?.Invoke();
            },
            (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void PopulateOccasions(System.Action<List<Occasion>> OnSuccess)
        {
            OnSuccess?.Invoke(Occasions);
        }

        public string GetOccasionsId(string value)
        {
            // Matches by Name and returns the first occasion's Id, or null when no name matches.
            Occasion occasion = Occasions.Find(x => x.Name == value);
            Debug.Log(occasion?.Id);
            if (occasion == null)
            {
                return null;
            }

            return occasion.Id;
        }

        public void GetBusinessDetails(System.Action<BusinessData> OnSuccess)
        {
            // Finds the business whose Id equals the organization set by InitSelectOrganization,
            // and passes null when it is not in the last nearby-business list.
            BusinessData business = Businesses.Find(x => x.Id == OrganizationBrickDispatcher.BusinessId);

            OnSuccess?.Invoke(business);
        }

        public void GetWallBricks(bool pageReset, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            OrganizationBrickDispatcher.GetWallPings(APIModel, (data, type, search, totalPings) =>
            {
                OnLoadedWallBricks?.Invoke(data, type, search, pageReset, totalPings, false);
                OnSuccess?.Invoke();
            },
            (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void InitSelectBrick(string id, string code, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            // The organization id comes from the wall dispatcher, so InitSelectOrganization must
            // already have run for this brick's organization.
            OrganizationBrickDetailsDispatcher.Init(id, OrganizationBrickDispatcher.BusinessId, code);

            GetFirstPingDetails(OnSuccess: () =>
            {
                // After the single brick loads, the first page of related bricks is requested with
                // pageReset true. No callbacks are passed, so its outcome shows only through
                // OnLoadedBrickDetails, and OnSuccess and OnInitialized do not depend on that page
                // succeeding.
                GetBrickDetailsV2(pageReset: true);
                OnSuccess?.Invoke();
                OnInitialized?.Invoke();
            },
            (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void PopulatePingDetails(System.Action<List<BrickData>, bool> OnSuccess)
        {
            OrganizationBrickDetailsDispatcher.PopulatePingDetails(OnSuccess);
        }

        public void GetFirstPingDetails(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            OrganizationBrickDetailsDispatcher.GetFirstPingDetails(APIModel, () =>
            {
                OnSuccess?.Invoke();
            },
            OnFailed);
        }

        public void GetBrickDetailsV2(bool pageReset, System.Action OnSuccess = null, System.Action<string> OnFailed = null)
        {
            OrganizationBrickDetailsDispatcher.GetPingDetails(pageReset, APIModel, (data, isPageReset) =>
            {
                // OnSuccess is invoked before OnLoadedBrickDetails, so the caller's handler runs
                // before listeners receive the list.
                OnSuccess?.Invoke();
                OnLoadedBrickDetails?.Invoke(data, isPageReset);
            },
            (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void SetSelectedBrick(string id, System.Action<BrickData> OnSuccess)
        {
            // Null when the id is not in the details list; OnSuccess still receives it, and
            // GetSelectedBrickData then reports "No Data Found".
            selectedBrick = OrganizationBrickDetailsDispatcher.GetSelectedBrickData(id);
            OnSuccess?.Invoke(selectedBrick);
        }

        public void CompleteSelectBrick()
        {
            // Clears the details list and paging, so the next InitSelectBrick starts from an empty
            // list.
            OrganizationBrickDetailsDispatcher.Reset();
            selectedBrick = null;
            OnCompleted?.Invoke();
        }

        public void PopulateWallBricks(System.Action OnSuccess)
        {
            OrganizationBrickDispatcher.PopulateWallBricks((data, type, search, totalPings) =>
            {
                // Replayed with pageReset true, so receivers treat the cached list as a fresh set
                // rather than an appended page.
                OnLoadedWallBricks?.Invoke(data, type, search, true, totalPings, false);
                OnSuccess?.Invoke();
            });
        }

        public void GetSelectedBrickData(System.Action<BrickData> OnSuccess, System.Action<string> OnFailed)
        {
            if (selectedBrick != null)
            {
                OnSuccess?.Invoke(selectedBrick);
            }
            else
            {
                OnFailed?.Invoke("No Data Found");
            }
        }

        /// <summary>
        /// Needs a selected brick, since the request reads selectedBrick.Id; the server response is
        /// not inspected beyond success or failure.
        /// </summary>
        public void ReportBrick(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.ReportBrickRequest request = new APIModel.ReportBrickRequest
            {
                Id = selectedBrick.Id,
            };

            APIModel.ReportBrick(request, (response) =>
            {
                OnSuccess?.Invoke();
            },
            (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }

        #endregion
    }
}
