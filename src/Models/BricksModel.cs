/*
 * Keeps the client-side state for bricks and hands it to the UI through callbacks and events.
 * LoadAllBricksData fills it in a fixed chain: the owned, received and gifted lists, the first
 * wall page, then occasions, animations and time zones, each step starting only after the previous
 * one succeeds. Wall paging and filtering go through BrickDispatcher and detail paging through
 * BrickDetailsDispatcher, while the server requests made here go through APIModel. The selected
 * brick and the open brick id are shared state: the reaction, report, visibility and find calls
 * read selectedBrick, so a selection must exist first, and the open-brick calls read the id stored
 * by InitOpenBrick.
 */
using System;
using UnityEngine;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using WOK.Data;
using WOK.UI;
using WOK.Controllers;

namespace WOK.Models
{
    public class BricksModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public BrickDispatcher BrickDispatcher;
        public BrickDetailsDispatcher BrickDetailsDispatcher;
        /// <summary>
        /// Set only from the "owned" list response in GetBrickByType and handed out with the stats
        /// by GetBricksStats.
        /// </summary>
        public bool IsUnlimited;
        public Action OnInitialized { set; get; }
        public Action OnUpdated { set; get; }
        public Action OnCompleted { set; get; }
        /// <summary>
        /// Arguments are the page data, filter type, search value, whether the page was reset, the
        /// total count, and a flag that is true only when the page came from GetFilterWallPings.
        /// </summary>
        public Action<List<BrickData>, int, string, bool, int, bool> OnLoadedWallBricks;
        public Action<List<BrickData>, bool> OnLoadedBrickDetails;
        public Action<Dictionary<string, List<Brick>>> OnLoadedBricks;
        public Action OnUpdatedBricks;

        List<Occasion> Occasions = new List<Occasion>();
        List<Animations> Animations = new List<Animations>();
        List<TimeZonesData> TimeZones = new List<TimeZonesData>();

        /// <summary>
        /// Holds the lists under the keys "owned", "received" and "gifted"; the members that index
        /// it expect GetBricks to have stored the key first.
        /// </summary>
        Dictionary<string, List<Brick>> Bricks = new Dictionary<string, List<Brick>>();
        /// <summary>
        /// Each list response replaces it, so after GetBricks it holds the stats from the last
        /// request, the "gifted" one.
        /// </summary>
        BrickStats BrickStats = new BrickStats();

        BrickData selectedBrick;
        /// <summary>
        /// Empty means no brick is waiting to be opened; InitOpenBrick sets it and ResetOpenBrick
        /// or a successful CompleteOpenBrick clears it.
        /// </summary>
        string openBrickId = string.Empty;

        public bool IsOwnedPingAvailable
        {
            // Indexes the "owned" key directly, so it needs GetBricks to have stored that list
            // since the last Reset.
            get { return Bricks["owned"].Count > 0; }
        }

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        public void LoadAllBricksData(Action OnSuccess, Action<string> OnFailed)
        {
            // Because the lists are cleared first, a failure partway leaves only the lists that
            // loaded before it.
            Reset();

            // Each step starts inside the previous step's success callback; the first error is
            // forwarded to OnFailed and the later steps never run.
            StartCoroutine(GetBricks(() =>
            {
                GetWallBricks(true, () =>
                {
                    GetOccasionsType(() =>
                    {
                        GetAnimationsType(() =>
                        {
                            GetTimeZones(() => { OnSuccess?.Invoke(); }, (error) => { OnFailed?.Invoke(error); });
                        }, (error) => { OnFailed?.Invoke(error); });
                    }, (error) => { OnFailed?.Invoke(error); });
                }, (error) => { OnFailed?.Invoke(error); });
            }, (error) => { OnFailed?.Invoke(error); }));

        }

        void Reset()
        {
            selectedBrick = null;
            Bricks.Clear();
            // A null callback means nothing is invoked once the filter is removed.
            BrickDispatcher.RemoveFilter(null);

        }

        public void GetWallBricks(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            BrickDispatcher.GetWallPings(APIModel, (data, type, search, totalPings) =>
            {
                // For type 3 the search value is looked up as an occasion id and replaced by that
                // occasion's name; for example a search of "7" matching an occasion with Id "7" is
                // reported as that occasion's Name, and no match reports null.
                if (type == 3)
                {
                    Occasion occasion = Occasions.Find(x => x.Id == search);
                    search = occasion != null ? occasion.Name : null;
                }

                // The last argument is false, marking this page as an unfiltered load.
                OnLoadedWallBricks?.Invoke(data, type, search, pageReset, totalPings, false);
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        public void GetFilterWallPings(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            BrickDispatcher.GetFilterWallPings(APIModel, (data, type, search, totalPings) =>
            {
                if (type == 3)
                {
                    Occasion occasion = Occasions.Find(x => x.Id == search);
                    search = occasion != null ? occasion.Name : null;
                }

                // Same lookup as GetWallBricks, but the last argument is true so listeners can
                // tell the page came from a filter.
                OnLoadedWallBricks?.Invoke(data, type, search, pageReset, totalPings, true);
                OnSuccess?.Invoke();
            }, OnFailed);
        }

        public void RefreshBricks(bool pageReset, Action OnSuccess)
        {
            // Unlike GetWallBricks, the search value is passed on without the occasion lookup, and
            // there is no failure path.
            BrickDispatcher.RefreshWallPings((data, type, search, totalPings) =>
            {
                OnLoadedWallBricks?.Invoke(data, type, search, pageReset, totalPings, false);
                OnSuccess?.Invoke();
            });
        }

        public void PopulateWallBricks(Action OnSuccess)
        {
            BrickDispatcher.PopulateWallBricks((data, type, search, totalPings) =>
            {
                // Always reports a page reset, whatever page the dispatcher returns.
                OnLoadedWallBricks?.Invoke(data, type, search, true, totalPings, false);
                OnSuccess?.Invoke();
            });
        }

        public void OpenBrick(string id, bool isPrivate, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.UnboxBrickRequest unboxRequest = new APIModel.UnboxBrickRequest { IsPrivate = isPrivate };

            // Unboxes the brick, then filters the wall by the unboxed brick's code, reloads that
            // filtered wall from its first page, and finally reloads the three brick lists; an
            // error at any step goes to OnFailed.
            APIModel.UnboxBrick(id, unboxRequest, response =>
            {
                SetFilter(1, response.ResponseData.brick.Code, () =>
                {
                    GetFilterWallPings(true, () =>
                    {
                        UpdateBricksData(OnSuccess, OnFailed);

                    }, (error) =>
                    {
                        OnFailed?.Invoke(error);
                    });
                });
            }, error => { OnFailed?.Invoke(error); });
        }

        public void UpdateBricksData(Action OnSuccess, Action<string> OnFailed)
        {
            // OnUpdatedBricks fires before the caller's OnSuccess, so listeners see the new lists
            // first.
            StartCoroutine(GetBricks(() =>
            {
                OnUpdatedBricks?.Invoke();
                OnSuccess?.Invoke();
            }, OnFailed));
        }

        /// <summary>
        /// Requests the three lists one at a time; the WaitWhile holds the loop until the current
        /// callback clears the flag, so the requests never overlap. The first error stops the loop,
        /// so a caller gets either OnFailed or OnSuccess.
        /// </summary>
        IEnumerator GetBricks(Action OnSuccess, Action<string> OnFailed)
        {
            string[] brickKeys = new string[] { "owned", "received", "gifted" };

            bool loadingBricks = false;
            bool failed = false;
            foreach (string key in brickKeys)
            {
                loadingBricks = true;
                GetBrickByType(key, response =>
                {
                    // The lambda captures the current loop key, so each response is stored under
                    // its own list.
                    Bricks[key] = response.ResponseData.Bricks;
                    BrickStats = response.ResponseData.Stats;
                    loadingBricks = false;
                }, error =>
                {
                    failed = true;
                    // Reported from inside the callback, so OnFailed gets the error of the list
                    // that failed and OnSuccess is not called.
                    OnFailed?.Invoke(error);
                    loadingBricks = false;
                });

                yield return new WaitWhile(() => loadingBricks);
                if (failed)
                    yield break;
            }

            OnSuccess?.Invoke();
        }

        void GetBrickByType(string type, Action<APIModel.GetBricksResponse> OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetBricks(type, response =>
            {
                // Only the "owned" response carries the unlimited flag that is kept here.
                if (type == "owned")
                {
                    IsUnlimited = response.ResponseData.IsUnlimited;
                }
                OnSuccess?.Invoke(response);
            }, error => { OnFailed?.Invoke(error); });
        }

        public void GetBricksStats(Action<BrickStats, bool> OnSuccess, Action<string> OnFailed)
        {
            // BrickStats starts as an empty object, so this reports the failure constant only
            // after a response has set it to null.
            if (BrickStats != null)
            {
                OnSuccess?.Invoke(BrickStats, IsUnlimited);
            }
            else
            {
                OnFailed?.Invoke(Constant.NO_BRICK_STATS);
            }
        }


        public void GetBrickDetails(string id, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetBrickDetailsRequest getBrickRequest = new APIModel.GetBrickDetailsRequest { Id = id };
            APIModel.GetBrickDetails(getBrickRequest,
                response =>
                {
                    // Replaces the selection with the server copy, so the reaction, report and
                    // visibility calls use the fetched brick.
                    selectedBrick = response.ResponseData.Brick;

                    // The thumbnail is requested separately; OnSuccess below does not depend on
                    // this callback having run.
                    ThumbnailsController.Instance.GetThumbnailImage(selectedBrick.IconUrl, image =>
                    {
                        // The rectangle covers the whole texture, and Vector2.zero puts the pivot
                        // at the bottom-left corner.
                        var uiSprite = Sprite.Create(image, new Rect(0f, 0.0f, image.width, image.height),
                            Vector2.zero);

                        // The image goes to the item it was fetched for, which may no longer be
                        // the selected one when it arrives.
                        response.ResponseData.Brick.OccasionImage = uiSprite;
                    });

                    OnSuccess?.Invoke();
                }, error =>
                {
                    // Logged here, then forwarded so the caller can react.
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
        }

        public void PopulatePingDetails(Action<List<BrickData>, bool> OnSuccess)
        {
            BrickDetailsDispatcher.PopulatePingDetails(OnSuccess);
        }

        public void GetFirstPingDetails(Action OnSuccess, Action<string> OnFailed)
        {
            BrickDetailsDispatcher.GetFirstPingDetails(APIModel,
                () => { OnSuccess?.Invoke(); }, OnFailed);
        }

        public void GetBrickDetailsV2(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            BrickDetailsDispatcher.GetPingDetails(pageReset, APIModel, (data, isPageReset) =>
            {
                // The caller's OnSuccess runs before OnLoadedBrickDetails is raised with the page.
                OnSuccess?.Invoke();
                OnLoadedBrickDetails?.Invoke(data, isPageReset);
            }, OnFailed);
        }

        public void SetSelectedBrick(string id, Action<BrickData> OnSuccess)
        {
            // The selection comes from the details the dispatcher has loaded; if it returns null,
            // GetSelectedBrickData reports "No Data Found".
            selectedBrick = BrickDetailsDispatcher.GetSelectedBrickData(id);
            OnSuccess?.Invoke(selectedBrick);
        }

        public void GetSelectedBrickData(Action<BrickData> OnSuccess, Action<string> OnFailed)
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

        public void UpdateBrickVisibilityStatus(bool isPrivate, Action<string> OnSuccess, Action<string> OnFailed)
        {
            APIModel.UpdateBrickVisibilityStatusRequest updateBrickVisibilityStatusRequest = new APIModel.UpdateBrickVisibilityStatusRequest { IsPrivate = isPrivate };

            // Reads selectedBrick.Id, so a brick must be selected through GetBrickDetails or
            // SetSelectedBrick beforehand.
            APIModel.UpdateBrickVisibilityStatus(selectedBrick.Id, updateBrickVisibilityStatusRequest,
                (response) =>
                {
                    // Re-fetches the selected brick so listeners get its new state; this starts
                    // before OnSuccess and finishes on its own.
                    UpdateSelectBrick();
                    OnSuccess?.Invoke(response.Message);
                }, (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
        }

        public void SendBrickReaction(int reaction, Action OnSuccess, Action<string> OnFailed)
        {
            // Same selection requirement as the visibility call; the reaction value is sent as
            // given.
            APIModel.SendBrickReactionRequest sendBrickReactionRequest = new APIModel.SendBrickReactionRequest { Id = selectedBrick.Id, Reaction = reaction };

            APIModel.SendBrickReaction(sendBrickReactionRequest,
                (response) =>
                {
                    UpdateSelectBrick();
                    OnSuccess?.Invoke();
                }, (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
        }

        public void ReportBrick(Action OnSuccess, Action<string> OnFailed)
        {
            // Unlike the reaction and visibility calls, a report does not refresh the selected
            // brick.
            APIModel.ReportBrickRequest reportBrickRequest = new APIModel.ReportBrickRequest { Id = selectedBrick.Id };

            APIModel.ReportBrick(reportBrickRequest,
                (response) =>
                {
                    OnSuccess?.Invoke();
                }, (error) =>
                {
                    OnFailed?.Invoke(error);
                });
        }

        public void FindBrick(int type, Action OnSuccess)
        {
            // Filters the wall by the selected brick's code, so it needs a selection.
            BrickDispatcher.SetFilter(type, selectedBrick.Code, OnSuccess);
        }

        public void SetFilter(int type, string search, Action OnSuccess)
        {
            BrickDispatcher.SetFilter(type, search, OnSuccess);
        }

        public void RemoveFilter(Action OnSuccess)
        {
            BrickDispatcher.RemoveFilter(OnSuccess);
        }

        public void CheckAnyFilterApply(Action<int> OnSuccess)
        {
            BrickDispatcher.CheckAnyFilterApply(OnSuccess);
        }

        public void PopulateBricks()
        {
            // Listeners receive the dictionary itself, not a copy, so changes they make show up in
            // the model.
            OnLoadedBricks?.Invoke(Bricks);
        }

        public void GetOccasionsType(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetOccasionsType(
                (response) =>
                {
                    // Replaces the whole list; earlier Occasion objects are no longer referenced
                    // here.
                    Occasions = response.ResponseData.Occasions;

                    for (int i = 0; i < Occasions.Count; i++)
                    {
                        // Each occasion asks for its icon and its default image, and each result
                        // goes to that occasion's own setter; OnSuccess below is invoked without
                        // regard to whether these callbacks have run.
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

        public void PopulateOccasions(Action<List<Occasion>> OnSuccess)
        {
            OnSuccess?.Invoke(Occasions);
        }

        public void PopulateGalleryImages(Action<List<Occasion>> OnSuccess)
        {
            // Hands over the same list as PopulateOccasions.
            OnSuccess?.Invoke(Occasions);
        }

        public void GetAnimationsType(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetAnimationsType(
                (response) =>
                {
                    Animations = response.ResponseData.Animations;
                    OnSuccess?.Invoke();
                },
                (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
        }

        public void PopulateAnimations(Action<List<Animations>> OnSuccess)
        {
            OnSuccess?.Invoke(Animations);
        }

        public void GetTimeZones(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetTimeZones(
                (response) =>
                {
                    TimeZones = response.ResponseData.Timezones;
                    // The date picker popup gets the list before OnSuccess, so it is filled by the
                    // time the load chain finishes.
                    DateTimePickerPopupView.Instance.SetTimeZones(TimeZones);
                    OnSuccess?.Invoke();
                },
                (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
        }

        public void PopulateTimeZones(Action<List<TimeZonesData>> OnSuccess)
        {
            OnSuccess?.Invoke(TimeZones);
        }

        public Brick GetSendBrickData(string id)
        {
            Brick brick = null;

            // A null or empty id picks the first owned brick, or null when the owned list is
            // empty; any other id returns the owned brick with that Id, or null if none matches.
            if (string.IsNullOrEmpty(id))
            {
                if (Bricks["owned"].Count > 0)
                {
                    brick = Bricks["owned"][0];
                }
            }
            else
            {
                brick = Bricks["owned"].Find(x => x.Id == id);
            }

            return brick;
        }

        public string GetAnimationId(string value)
        {
            // Maps a Name to its Id; the first match wins and no match returns null.
            Animations exists = Animations.Find(x => x.Name == value);
            Debug.Log(exists?.Id);

            return exists == null ? null : exists.Id;
        }

        public string GetAnimationName(string value)
        {
            // Maps an Id to its TagName, not its Name.
            Animations exists = Animations.Find(x => x.Id == value);
            Debug.Log(exists?.TagName);

            return exists == null ? null : exists.TagName;
        }

        public string GetOccasionsId(string value)
        {
            Occasion exists = Occasions.Find(x => x.Name == value);
            Debug.Log(exists?.Id);

            return exists == null ? null : exists.Id;
        }

        public string GetTimeZoneName(string value)
        {
            // An empty input returns string.Empty, while a display name with no match returns
            // null; a match returns its InputValue.
            if (!string.IsNullOrEmpty(value))
            {
                TimeZonesData exists = TimeZones.Find(x => x.DisplayName == value);
                Debug.Log(exists?.InputValue);

                return exists == null ? null : exists.InputValue;
            }
            else
            {
                return string.Empty;
            }
        }

        public void InitSelectBrick(string id, string code, Action OnSuccess, Action<string> OnFailed)
        {
            // The dispatcher is initialised before the first details request, which reads that
            // state.
            BrickDetailsDispatcher.Init(id, code);

            // Loads the first details entry, then the first page with a page reset; OnSuccess runs
            // before OnInitialized, and either error goes to OnFailed.
            GetFirstPingDetails(() =>
            {
                GetBrickDetailsV2(true, () =>
                {
                    OnSuccess?.Invoke();
                    OnInitialized?.Invoke();
                }, (error) =>
                {
                    OnFailed?.Invoke(error);
                });
            }, (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void UpdateSelectBrick()
        {
            // Needs a selection; on failure the error is only logged, and neither
            // OnLoadedBrickDetails nor OnUpdated is raised.
            GetBrickDetails(selectedBrick.Id, () =>
            {
                // Runs after GetBrickDetails has replaced selectedBrick, so the dispatcher gets
                // the fetched copy.
                BrickDetailsDispatcher.UpdatePingDetails(selectedBrick, (data) =>
                {
                    OnLoadedBrickDetails?.Invoke(data, false);
                    OnUpdated?.Invoke();
                });
            }, (error) =>
            {
                Debug.Log(error);
            });
        }

        public void CompleteSelectBrick()
        {
            // Clears the dispatcher and the selection before OnCompleted, so listeners see no
            // selection.
            BrickDetailsDispatcher.Reset();
            selectedBrick = null;
            OnCompleted?.Invoke();
        }

        public void InitOpenBrick(string id, Action OnSucces)
        {
            openBrickId = id;
            OnSucces?.Invoke();
        }

        public string GetOpenBrickId()
        {
            return openBrickId;
        }

        public string GetOpenBrickAnimation()
        {
            // Looks only in the "received" list; null means the open id is empty or not among the
            // received bricks.
            Brick data = Bricks["received"].Find(x => x.Id == openBrickId);

            if (data != null)
            {
                // The result is the animation's TagName, since GetAnimationName returns that
                // field.
                return GetAnimationName(data.AnimationId);
            }

            return null;
        }

        public string GetBrickAnimationTag(string animationName)
        {
            // Maps an animation Name to its TagName.
            Animations anim = Animations.Find(x => x.Name == animationName);
            return anim.TagName;
        }

        public void ResetOpenBrick(Action OnCompleted)
        {
            openBrickId = string.Empty;
            OnCompleted?.Invoke();
        }

        public void CompleteOpenBrick(bool isPrivate, Action OnCompleted, Action<string> OnFailed)
        {
            // The open id is cleared only on success, so after a failure it is still set for
            // another attempt.
            OpenBrick(openBrickId, isPrivate, () =>
            {
                openBrickId = string.Empty;
                OnCompleted?.Invoke();
            }, OnFailed);
        }
    }
}
