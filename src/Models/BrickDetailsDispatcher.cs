/*
 * Holds the bricks shown for one entry, identified by an id and a code set in Init, and fetches
 * them from APIModel. GetFirstPingDetails appends one brick fetched by id. GetPingDetails appends
 * pages fetched by code and advances the page counter after each success. The other methods
 * replay, replace or look up entries in the accumulated list. Init must run before fetching, since
 * it supplies the id, code and page size.
 */
using System;
using System.Collections.Generic;
using WOK.Data;

namespace WOK.Models
{
    public class BrickDetailsDispatcher : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Accumulates across fetches; only Init and Reset clear it.
        /// </summary>
        public List<BrickData> WallBricksData = new List<BrickData>();
        private WOK.Data.Pagination Pagination = new WOK.Data.Pagination();
        private string id;
        private string code;
        private bool pageReset = false;

        public void Init(string id, string code)
        {
            this.id = id;
            this.code = code;

            WallBricksData.Clear();

            Pagination.Reset();
            // Five bricks per page for the first request. After a response the whole Pagination
            // object is replaced by the server's, so later limits come from there.
            Pagination.Limit = 5;
        }

        /// <summary>
        /// Appends a single post fetched by id.
        /// </summary>
        public void GetFirstPingDetails(APIModel APIModel, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetBrickDetailsRequest request = new APIModel.GetBrickDetailsRequest();
            request.Id = this.id;

            APIModel.GetBrickDetails(request, 
                (response) =>
                {
                    WallBricksData.Add(response.ResponseData.Brick);
                    OnSuccess?.Invoke();
                }, (error) =>
                {
                    UnityEngine.Debug.LogError(error); 
                    OnFailed?.Invoke(error);
                });
        }

        public void GetPingDetails(bool pageReset, APIModel APIModel, Action<List<BrickData>, bool> OnSuccess, Action<string> OnFailed)
        {
            // Remembered so PopulatePingDetails can replay the same flag later.
            this.pageReset = pageReset; 
            // Example: after page 3 of 3 succeeds, Page becomes 4, which exceeds TotalPages, so
            // the next call fails with "Page is completed" without a request.
            if (Pagination.Page <= Pagination.TotalPages)
            {  
                APIModel.GetBrickDetailsV2Request request = new APIModel.GetBrickDetailsV2Request();
                request.Code = code;
                request.Page = Pagination.Page;
                request.Limit = Pagination.Limit; 

                APIModel.GetBrickDetailsV2(request,
                    (response) =>
                    {
                        WallBricksData.AddRange(response.ResponseData.Bricks);
                        this.Pagination = response.Pagination;
                        // Pointing Page at the next page makes each successful call fetch the
                        // following one.
                        this.Pagination.Page += 1;

                        OnSuccess?.Invoke(WallBricksData, pageReset); 
                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
            }
            else
            {
                OnFailed?.Invoke("Page is completed");
            }
        }

        public void PopulatePingDetails(Action<List<BrickData>, bool> OnSuccess)
        {
            OnSuccess?.Invoke(WallBricksData, pageReset);
        }

        public void UpdatePingDetails(BrickData brickData, Action<List<BrickData>> OnSuccess)
        {
            // No match leaves the list unchanged, but the callback still receives it.
            int brickIndex = WallBricksData.FindIndex(x => x.Id == brickData.Id);
            if (brickIndex != -1)
            {
                WallBricksData[brickIndex] = brickData;
            }
            OnSuccess?.Invoke(WallBricksData);
        }

        public BrickData GetSelectedBrickData(string id)
        {
            if (WallBricksData.Exists(x => x.Id == id))
            {
                // Returns the first brick with that id, or null when none matches.
                return WallBricksData.Find(x => x.Id == id); 
            }
            return null; 
        }

        public void Reset()
        {
            WallBricksData.Clear();
            Pagination.Reset();
        }
    }
}
