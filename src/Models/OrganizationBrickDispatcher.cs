/*
 * Pages through an organization's wall bricks, either as a plain listing or as search results, and
 * accumulates every page in WallBricksData. Init stores the organization, clears the cache and
 * paging, and stores the search text. GetWallPings then chooses the request type by whether that
 * text is empty. Results go out with a type flag (0 for a listing, 1 for a search), the search
 * text and the server's total count.
 */
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class OrganizationBrickDispatcher : MonoBehaviour
    {
        #region private Variables

        private List<BrickData> WallBricksData = new List<BrickData>();
        private Pagination Pagination = new Pagination();

        private string OrganizationId;
        private string SearchPing;

        #endregion

        #region Main Functions

        public string BusinessId => OrganizationId;

        public void Init(string organizationId, string search, System.Action OnSuccess)
        {
            OrganizationId = organizationId;

            // Reset runs before the search is stored because Reset blanks SearchPing; in the other
            // order the search text would be lost.
            Reset();

            SearchPing = search;

            OnSuccess?.Invoke();
        }

        public void GetWallPings(APIModel APIModel, System.Action<List<BrickData>, int, string, int> OnSuccess, System.Action<string> OnFailed)
        {
            if (Pagination.Page <= Pagination.TotalPages)
            {
                // A null or empty search falls back to the plain listing request.
                if (string.IsNullOrEmpty(SearchPing))
                {
                    APIModel.GetOrganizationPingsRequest request = new APIModel.GetOrganizationPingsRequest
                    {
                        Page = Pagination.Page,
                        Limit = Pagination.Limit,
                        OrganizationId = OrganizationId,
                    };

                    APIModel.GetOrganizationPings(request, (response) =>
                    {
                        WallBricksData.AddRange(response.ResponseData.Bricks);

                        // The server's pagination replaces the local one and Page moves one ahead,
                        // so repeated calls walk through the pages until Page passes TotalPages.
                        Pagination = response.Pagination;
                        Pagination.Page++;

                        OnSuccess?.Invoke(WallBricksData, 0, string.Empty, Pagination.Total);
                    },
                    (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                }

                else
                {
                    APIModel.GetOrganizationFindPingsRequest request = new APIModel.GetOrganizationFindPingsRequest
                    {
                        Type = 1,
                        Search = SearchPing,
                        Page = Pagination.Page,
                        Limit = Pagination.Limit,
                        OrganizationId = OrganizationId,
                    };

                    // The search request object goes to the same GetOrganizationPings name, and
                    // its response is handled the same way as the plain listing.
                    APIModel.GetOrganizationPings(request, (response) =>
                    {
                        WallBricksData.AddRange(response.ResponseData.Bricks);

                        Pagination = response.Pagination;
                        Pagination.Page++;

                        // Type 1 and the search text mark these as search results; the plain
                        // branch sends 0 and an empty string.
                        OnSuccess?.Invoke(WallBricksData, 1, SearchPing, Pagination.Total);
                    },
                    (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                }
            }
            else
            {
                OnFailed?.Invoke("Page is completed");
            }
        }

        public void PopulateWallBricks(System.Action<List<BrickData>, int, string, int> OnSuccess)
        {
            // Replays the cache as a plain listing (type 0, empty search), whichever request
            // filled it.
            OnSuccess?.Invoke(WallBricksData, 0, string.Empty, Pagination.Total);
        }

        public void Reset()
        {
            WallBricksData.Clear();
            Pagination.Reset();

            SearchPing = "";
        }

        #endregion
    }
}
