/*
 * Builds the wall of bricks page by page from APIModel, either as a latest-first listing or as a
 * search by type and text. The Filter set by SetFilter or RemoveFilter picks the request: search
 * is used only when Type is nonzero and Search is non-empty. Each successful page is appended to
 * one shared list, and the pagination object is replaced by the server's and advanced to the next
 * page. For searches, the returned last brick codes are sent with the next request. Changing the
 * filter resets the list and paging, so set it before fetching.
 */
using System;
using System.Collections.Generic;
using WOK.Data;

namespace WOK.Models
{
    public class BrickDispatcher : UnityEngine.MonoBehaviour
    {
        private List<BrickData> WallBricksData = new List<BrickData>();
        private Pagination Pagination = new Pagination();
        private Filter Filter = new Filter();
        /// <summary>
        /// Codes returned by the previous search page, sent back with the next search request;
        /// cleared by Reset.
        /// </summary>
        private List<string> LastBrickCodes = new List<string>();

        public void SetFilter(int type, string search, Action OnSuccess)
        {
            // Resetting first drops the bricks and paging of the old filter, so the next fetch
            // starts again from the beginning.
            this.Reset(); 
            this.Filter.Type = type;
            this.Filter.Search = search;
            OnSuccess?.Invoke(); 
        }

        public void RemoveFilter(Action OnSuccess)
        {
            this.Reset(); 
            this.Filter.Type = 0;
            this.Filter.Search = string.Empty; 
            OnSuccess?.Invoke(); 
        }

        /// <summary>
        /// Callback arguments are the whole accumulated list, the filter type and search text in
        /// effect (0 and empty for the plain listing) and the server's total count.
        /// </summary>
        public void GetWallPings(APIModel APIModel , System.Action<List<BrickData>, int, string, int> OnSuccess, Action<string> OnFailed)
        {
            if (Pagination.Page <= Pagination.TotalPages)
            {
                // A type without search text, or text with type 0, falls through to the plain
                // listing.
                if (Filter != null && Filter.Type != 0 && !string.IsNullOrEmpty(Filter.Search))
                {
                    var request = new APIModel.GetFindPingsRequest();
                    request.Type = Filter.Type;
                    request.Search = Filter.Search;
                    request.Page = Pagination.Page;
                    request.Limit = Pagination.Limit;
                    request.LastBrickCodes = LastBrickCodes; 

                    APIModel.GetWallPings(request,
                        (response) =>
                        {
                            WallBricksData.AddRange(response.ResponseData.Bricks);
                            this.Pagination = response.Pagination;
                            this.Pagination.Page += 1;
                            // Replaced with the server's codes for the next search page.
                            LastBrickCodes = response.ResponseData.LastBrickCodes; 
                            OnSuccess?.Invoke(WallBricksData, Filter.Type, Filter.Search, Pagination.Total);
                        }, (error) =>
                        {
                            OnFailed?.Invoke(error);
                        }); ;
                }
                else
                {
                    var request = new APIModel.GetWallPingsRequest();
                    request.Page = Pagination.Page;
                    request.Limit = Pagination.Limit;
                    // The plain listing asks for the newest bricks first.
                    request.SortBy = "created_at";
                    request.SortOrder = "desc";

                    APIModel.GetWallPings(request,
                        (response) =>
                        {
                            WallBricksData.AddRange(response.ResponseData.Bricks);
                            this.Pagination = response.Pagination;
                            this.Pagination.Page += 1;                            

                            OnSuccess?.Invoke(WallBricksData, 0, string.Empty, Pagination.Total);
                        }, (error) =>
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

        /// <summary>
        /// Same paging and request choice as GetWallPings, but search results are reordered before
        /// being appended.
        /// </summary>
        public void GetFilterWallPings(APIModel APIModel, System.Action<List<BrickData>, int, string, int> OnSuccess, Action<string> OnFailed)
        {
            if (Pagination.Page <= Pagination.TotalPages)
            {
                if (Filter != null && Filter.Type != 0 && !string.IsNullOrEmpty(Filter.Search))
                {
                    var request = new APIModel.GetFindPingsRequest();
                    request.Type = Filter.Type;
                    request.Search = Filter.Search;
                    request.Page = Pagination.Page;
                    request.Limit = Pagination.Limit;
                    request.LastBrickCodes = LastBrickCodes;
                     
                    APIModel.GetWallPings(request,
                        (response) =>
                        {
                            // This is the response's own list, reordered in place.
                            System.Collections.Generic.List<BrickData> bricks = response.ResponseData.Bricks;

                            // The first brick is flagged for animation and moved. Random.Range
                            // with ints excludes 28, so the insert index k is 23 to 27. Removing
                            // index 0 afterwards shifts the brick to k - 1. Example: 40 bricks and
                            // k = 25 leave the brick at index 24.
                            if (bricks.Count > 30)
                            {
                                bricks[0].BrickAnimation = true;
                                bricks.Insert(UnityEngine.Random.Range(23, 28), bricks[0]);
                                bricks.RemoveAt(0);
                            }
                            else if (bricks.Count > 0)
                            {
                                // With 1 to 30 bricks the flagged first brick moves to the end of
                                // the page; a single brick stays in place.
                                bricks[0].BrickAnimation = true;
                                bricks.Insert(bricks.Count, bricks[0]);
                                bricks.RemoveAt(0);
                            }

                            WallBricksData.AddRange(bricks);
                            this.Pagination = response.Pagination;
                            this.Pagination.Page += 1;
                            LastBrickCodes = response.ResponseData.LastBrickCodes;
                            OnSuccess?.Invoke(WallBricksData, Filter.Type, Filter.Search, Pagination.Total);
                        }, (error) =>
                        {
                            OnFailed?.Invoke(error);
                        }); ;
                }
                else
                {
                    var request = new APIModel.GetWallPingsRequest();
                    request.Page = Pagination.Page;
                    request.Limit = Pagination.Limit;
                    request.SortBy = "created_at";
                    request.SortOrder = "desc";

                    APIModel.GetWallPings(request,
                        (response) =>
                        {
                            WallBricksData.AddRange(response.ResponseData.Bricks);
                            this.Pagination = response.Pagination;
                            this.Pagination.Page += 1;

                            OnSuccess?.Invoke(WallBricksData, 0, string.Empty, Pagination.Total);
                        }, (error) =>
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

        /// <summary>
        /// Clears highlights and the filter but keeps the loaded bricks, paging and last brick
        /// codes, so later fetches continue from the current page.
        /// </summary>
        public void RefreshWallPings(Action<List<BrickData>, int, string, int> OnSuccess)
        {
            WallBricksData.ForEach(x => { x.IsHighlighted = false; });
            Filter.Type = 0;
            Filter.Search = string.Empty;
            OnSuccess?.Invoke(WallBricksData, Filter.Type, Filter.Search, Pagination.Total);
        }

        /// <summary>
        /// Type 0 means no filter is active.
        /// </summary>
        public void CheckAnyFilterApply(Action<int> OnSuccess)
        {
            OnSuccess?.Invoke(Filter.Type); 
        }

        public void PopulateWallBricks(Action<List<BrickData>, int, string, int> OnSuccess)
        {
            // Always reports type 0 and empty search text, whatever Filter holds.
            OnSuccess?.Invoke(WallBricksData, 0, string.Empty, Pagination.Total);
        }

        /// <summary>
        /// Filter is left as it is; SetFilter and RemoveFilter call this before changing it.
        /// </summary>
        public void Reset()
        {
            WallBricksData.Clear();
            Pagination.Reset();
            LastBrickCodes.Clear(); 
        }
    } 
}
