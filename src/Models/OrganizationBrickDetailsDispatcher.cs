/*
 * Holds the bricks shown on an organization brick details page: one brick fetched by id, followed
 * by pages of related bricks fetched by organization and code. Init must run first to store these
 * ids and reset paging; GetFirstPingDetails and then GetPingDetails append to the same
 * WallBricksData list. The list can also be replayed, patched in place by brick Id, or cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class OrganizationBrickDetailsDispatcher : MonoBehaviour
    {
        private string id;
        private string organizationId;
        private string code;
        /// <summary>
        /// Remembers the flag from the last GetPingDetails call so PopulatePingDetails can replay
        /// it along with the cached list.
        /// </summary>
        private bool pageReset;

        public List<BrickData> WallBricksData = new List<BrickData>();
        private Pagination Pagination = new Pagination();

        #region Main Functions

        public void Init(string id, string organizationId, string code)
        {
            this.id = id;
            this.organizationId = organizationId;
            this.code = code;
            WallBricksData.Clear();
            Pagination.Reset();
            // Set after Reset so the first page request asks for five bricks; later requests use
            // the limit from the server's pagination.
            Pagination.Limit = 5;
        }

        public void GetFirstPingDetails(APIModel APIModel, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.GetOrganizationBrickDetailsRequest request = new APIModel.GetOrganizationBrickDetailsRequest
            {
                Id = id
            };

            APIModel.GetOrganizationBrickDetails(request, (response) =>
            {
                // Appended rather than assigned, so after Init empties the list the first brick
                // fetched is item zero.
                WallBricksData.Add(response.ResponseData.Brick);
                OnSuccess?.Invoke();
            },
            (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void GetPingDetails(bool pageReset, APIModel APIModel, System.Action<List<BrickData>, bool> OnSuccess, System.Action<string> OnFailed)
        {
            this.pageReset = pageReset;

            // A request is sent only while Page has not passed TotalPages; past that, callers get
            // OnFailed with "Page is completed" and nothing is sent.
            if (Pagination.Page <= Pagination.TotalPages)
            {
                APIModel.GetOrganizationBrickDetailsV2Request request = new APIModel.GetOrganizationBrickDetailsV2Request
                {
                    Code = code,
                    OrgnizationId = organizationId,
                    Page = Pagination.Page,
                    Limit = Pagination.Limit,
                };

                APIModel.GetOrganizationBrickDetailsV2(request, (response) =>
                {
                    WallBricksData.AddRange(response.ResponseData.Bricks);

                    // The server's pagination replaces the local one, then Page moves ahead; for
                    // example, a response for page 2 of 3 makes the next request ask for page 3,
                    // and after page 3 the check above stops further requests.
                    Pagination = response.Pagination;
                    Pagination.Page++;

                    // The whole accumulated list is passed, not just the page that just arrived.
                    OnSuccess?.Invoke(WallBricksData, pageReset);
                },
                (error) =>
                {
                    OnFailed?.Invoke(error);
                });
            }
            else
            {
                OnFailed?.Invoke("Page is completed");
            }
        }

        public void PopulatePingDetails(System.Action<List<BrickData>, bool> OnSuccess)
        {
            OnSuccess?.Invoke(WallBricksData, pageReset);
        }

        public void UpdatePingDetails(BrickData brickData, System.Action<List<BrickData>> OnSuccess)
        {
            // Replaces the first brick with the same Id; when none matches, the list is left
            // unchanged, and OnSuccess is invoked either way.
            int index = WallBricksData.FindIndex(x => x.Id == brickData.Id);
            if (index != -1)
            {
                WallBricksData[index] = brickData;
            }
            OnSuccess?.Invoke(WallBricksData);
        }

        public BrickData GetSelectedBrickData(string id)
        {
            // Returns the first brick with that Id, or null when none has it.
            if (WallBricksData.Exists(x => x.Id == id))
            {
                return WallBricksData.Find(x => x.Id == id);
            }

            return null;
        }

        public void Reset()
        {
            WallBricksData.Clear();
            // Limit is not set here; Init sets it back to 5.
            Pagination.Reset();
        }

        #endregion
    }
}
