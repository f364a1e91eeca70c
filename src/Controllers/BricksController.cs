using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    /// <summary>
    /// Controller class for managing brick-related operations.
    /// </summary>
    public class BricksController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the Inspector. Every method forwards to it without a null check, so a
        /// missing model throws on the first call.
        /// </summary>
        public BricksModel BricksModel;
        #region API

        /// <summary>
        /// Loads all bricks data asynchronously.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked on successful data loading.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void LoadAllBricksData(Action OnSuccess, Action<string> OnFailed)
        {
            // The success callback carries no data.
            BricksModel.LoadAllBricksData(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Gets the bricks displayed on the wall.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked on successful retrieval of wall bricks.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void GetWallBricks(bool pageReset,Action OnSuccess, Action<string> OnFailed)
        {
            // pageReset passes straight through, and its effect on paging is decided in
            // BricksModel.
            BricksModel.GetWallBricks(pageReset,OnSuccess, OnFailed);
        }

        /// <summary>
        /// Opens a brick asynchronously.
        /// </summary>
        /// <param name="id">The ID of the brick to be opened.</param>
        /// <param name="isPrivate">Indicates whether the brick should be opened as private.</param>
        /// <param name="OnSuccess">Callback action to be invoked on successful opening of the brick.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void OpenBrick(string id, bool isPrivate, Action OnSuccess, Action<string> OnFailed)
        {
            // The id and isPrivate are forwarded together, and both callbacks come from the model.
            BricksModel.OpenBrick(id, isPrivate, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Updates bricks data asynchronously.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked on successful data update.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void UpdateBricksData(Action OnSuccess, Action<string> OnFailed)
        {
            BricksModel.UpdateBricksData(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Gets statistics related to bricks asynchronously.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked on successful retrieval of brick statistics.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void GetBricksStats(Action<BrickStats, bool> OnSuccess, Action<string> OnFailed)
        {
            // Success reports a BrickStats and a bool from the model.
            BricksModel.GetBricksStats(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Gets details of a brick by its ID asynchronously.
        /// </summary>
        /// <param name="id">The ID of the brick.</param>
        /// <param name="OnSuccess">Callback action to be invoked on successful retrieval of brick details.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void GetBrickDetails(string id, Action OnSuccess, Action<string> OnFailed)
        {
            BricksModel.GetBrickDetails(id, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Populates ping details asynchronously.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked on successful population of ping details.</param>
        public void PopulatePingDetails(Action<List<BrickData>, bool> OnSuccess)
        {
            // Takes no failure callback. Success receives the brick list and a bool.
            BricksModel.PopulatePingDetails(OnSuccess);
        }

        /// <summary>
        /// Gets details of all N bricks asynchronously.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked on successful retrieval of all N brick details.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void GetBrickDetailsV2(bool pageReset,Action OnSuccess, Action<string> OnFailed)
        {
            // Same pageReset pass-through as GetWallBricks.
            BricksModel.GetBrickDetailsV2(pageReset,OnSuccess, OnFailed);
        }

        /// <summary>
        /// Sets the selected brick based on the provided ID.
        /// </summary>
        /// <param name="id">The ID of the brick to be selected.</param>
        /// <param name="OnSuccess">Callback action to be invoked with the selected brick data on success.</param>
        public void SetSelectedBrick(string id, Action<BrickData> OnSuccess)
        {
            // Takes no failure callback. The selected BrickData is handed to OnSuccess.
            BricksModel.SetSelectedBrick(id, OnSuccess);
        }

        /// <summary>
        /// Gets the selected brick data asynchronously.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked with the selected brick data on success.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void GetSelectedBrickData(Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            BricksModel.GetSelectedBrickData(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Updates the visibility status of a brick.
        /// </summary>
        /// <param name="isPrivate">The desired visibility status.</param>
        /// <param name="OnSuccess">Callback action to be invoked with the updated visibility status.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void UpdateBrickVisibilityStatus(bool isPrivate, Action<string> OnSuccess, Action<string> OnFailed)
        {
            // Takes no brick id, so the target brick is chosen inside BricksModel. Success carries
            // a string.
            BricksModel.UpdateBrickVisibilityStatus(isPrivate, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Sends a reaction to a brick asynchronously.
        /// </summary>
        /// <param name="reaction">The type of reaction.</param>
        /// <param name="OnSuccess">Callback action to be invoked on successful reaction sending.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void SendBrickReaction(int reaction, Action OnSuccess, Action<string> OnFailed)
        {
            // id is the reaction type, not a brick id.
            BricksModel.SendBrickReaction(reaction, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Reports a brick asynchronously.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked on successful report submission.</param>
        /// <param name="OnFailed">Callback action to be invoked with error message on failure.</param>
        public void ReportBrick(Action OnSuccess, Action<string> OnFailed)
        {
            // Takes no brick id, so the model decides which brick is reported.
            BricksModel.ReportBrick(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Finds a brick based on the provided type.
        /// </summary>
        /// <param name="type">The type of brick to find.</param>
        /// <param name="OnSuccess">Callback action to be invoked when a brick is found.</param>
        public void FindBrick(int type, Action OnSuccess)
        {
            // Takes no failure callback.
            BricksModel.FindBrick(type, OnSuccess);
        }

        /// <summary>
        /// Refreshes the list of bricks displayed on the wall and ping.
        /// </summary>
        /// <param name="pageReset">Indicates whether to reset pagination.</param>
        /// <param name="OnSuccess">Callback action to be invoked after refreshing.</param>
        public void RefreshBricks(bool pageReset, Action OnSuccess)
        {
            // Takes no failure callback.
            BricksModel.RefreshBricks(pageReset, OnSuccess);
        }

        /// <summary>
        /// Populates bricks on the wall.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked after populating.</param>
        public void PopulateWallBricks(Action OnSuccess)
        {
            BricksModel.PopulateWallBricks(OnSuccess);
        }

        /// <summary>
        /// Sets the filter settings.
        /// </summary>
        /// <param name="type">The type of filter to set.</param>
        /// <param name="search">The search filter to set.</param>
        /// <param name="OnSuccess">Callback action to be invoked after setting the filter.</param>
        public void SetFilter(int type, string search, Action OnSuccess)
        {
            // type and search are forwarded together, and there is no failure callback.
            BricksModel.SetFilter(type, search, OnSuccess);
        }

        /// <summary>
        /// Removes the filter settings.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked after removing the filter.</param>
        public void RemoveFilter(Action OnSuccess)
        {
            BricksModel.RemoveFilter(OnSuccess);
        }

        /// <summary>
        /// Checks if any filter is applied.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked with the filter applied status.</param>
        public void CheckAnyFilterApply(Action<int> OnSuccess)
        {
            // The filter status arrives as an int, not a bool.
            BricksModel.CheckAnyFilterApply(OnSuccess);
        }

        /// <summary>
        /// Populates the bricks.
        /// </summary>
        public void PopulateBricks()
        {
            // Takes no callback and returns nothing, so callers get no signal when it finishes.
            BricksModel.PopulateBricks();
        }

        /// <summary>
        /// Populates the occasions.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked with a list of populated occasions.</param>
        public void PopulateOccasions(Action<List<Occasion>> OnSuccess)
        {
            BricksModel.PopulateOccasions(OnSuccess);
        }

        /// <summary>
        /// Populates the gallery images.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked with a list of populated occasions.</param>
        public void PopulateGalleryImages(Action<List<Occasion>> OnSuccess)
        {
            // Gallery images arrive as Occasion entries, the same type PopulateOccasions yields.
            BricksModel.PopulateGalleryImages(OnSuccess);
        }

        /// <summary>
        /// Populates the animations.
        /// </summary>
        /// <param name="OnSuccess">Callback action to be invoked with a list of populated animations.</param>
        public void PopulateAnimations(Action<List<Animations>> OnSuccess)
        {
            BricksModel.PopulateAnimations(OnSuccess);
        }

        /// <summary>
        /// Initiates the selection process of a brick.
        /// </summary>
        public void InitSelectBrick(string id, string code, Action OnSuccess, Action<string> OnFailed)
        {
            // Takes both an id and a code, with success and failure callbacks.
            BricksModel.InitSelectBrick(id, code, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Completes the selection process of a brick.
        /// </summary>
        public void CompleteSelectBrick()
        {
            // Takes no arguments or callbacks.
            BricksModel.CompleteSelectBrick();
        }

        /// <summary>
        /// Gets the index of an occasion based on its value.
        /// </summary>
        /// <param name="value">The value of the occasion to find the index for.</param>
        /// <returns>The index of the occasion if found; otherwise, null.</returns>
        public string GetOccasionsId(string value)
        {
            // Returns at once from current model state instead of through a callback.
            return BricksModel.GetOccasionsId(value);
        }

        /// <summary>
        /// Initiates the process to open a brick.
        /// </summary>
        public void InitOpenBrick(string id, Action OnSucces)
        {
            // Takes a success callback only.
            BricksModel.InitOpenBrick(id, OnSucces);
        }

        /// <summary>
        /// Retrieves the ID of the current open brick.
        /// </summary>
        /// <returns>The ID of the current open brick.</returns>
        public string GetOpenBrickId()
        {
            // Returns at once from current model state.
            return BricksModel.GetOpenBrickId();
        }

        /// <summary>
        /// Retrieves the animation type of the current open brick.
        /// </summary>
        /// <returns>The animation type of the current open brick.</returns>
        public string GetOpenBrickAnimation()
        {
            // Returns at once from current model state.
            return BricksModel.GetOpenBrickAnimation();
        }

        /// <summary>
        /// Gets the brick animation tag.
        /// </summary>
        /// <param name="animationName">The name of the animation.</param>
        /// <returns>Tag that represents a brick animation.</returns>
        public string GetBrickAnimationTag(string animationName)
        {
            // Returns at once, mapping the given animation name through the model.
            return BricksModel.GetBrickAnimationTag(animationName);
        }

        /// <summary>
        /// Resets the process of opening a brick.
        /// </summary>
        /// <param name="OnCompleted">Callback action to execute upon completion.</param>
        public void ResetOpenBrick(Action OnCompleted)
        {
            // Takes a completion callback only.
            BricksModel.ResetOpenBrick(OnCompleted);
        }

        /// <summary>
        /// Finalizes the process of opening a brick.
        /// </summary>
        /// <param name="isPrivate">Visibility status of bricks.</param>
        /// <param name="OnCompleted">Callback action to execute upon completion.</param>
        /// <param name="OnFailed">Callback action to execute upon failure.</param>
        public void CompleteOpenBrick(bool isPrivate, Action OnCompleted, Action<string> OnFailed)
        {
            // isPrivate is forwarded with both callbacks.
            BricksModel.CompleteOpenBrick(isPrivate, OnCompleted, OnFailed);
        }

        #endregion
    }
}
