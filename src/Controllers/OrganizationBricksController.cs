/*
 * Gives callers access to the organization wall, occasions, nearby businesses, QR verification and
 * brick selection, passing every argument and callback unchanged to the assigned
 * OrganizationBricksModel. The class holds no state, and Filter is read from the model on each
 * access. Results come back only through callbacks. Some callbacks are typed, such as
 * List<Occasion>, QRLabelData, BusinessData or BrickData, and others are bare success signals.
 * Several calls, such as ReportBrick, SendBrickReaction and UpdateBrickVisibilityStatus, take no
 * brick id, so which brick they affect depends on state the model keeps between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class OrganizationBricksController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before use, because each member dereferences it without a null check.
        /// </summary>
        public OrganizationBricksModel OrganizationBricksModel;

        /// <summary>
        /// Recomputed on each read, so a SetFilter call is reflected here as soon as the model
        /// updates its own value.
        /// </summary>
        public string Filter => OrganizationBricksModel.Filter;

        /// <summary>
        /// PopulateWallBricks and PopulateOccasions take only a success callback, with no failure
        /// path, unlike the Get calls that also take OnFailed.
        /// </summary>
        public void PopulateWallBricks(Action OnSuccess)
        {
            OrganizationBricksModel.PopulateWallBricks(OnSuccess);
        }

        public void PopulateOccasions(Action<List<Occasion>> OnSuccess)
        {
            OrganizationBricksModel.PopulateOccasions(OnSuccess);
        }

        public void SetFilter(string filter, Action OnSuccess)
        {
            OrganizationBricksModel.SetFilter(filter, OnSuccess);
        }

        public void GetNearByBusinessDetails(Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetNearByBusinessDetails(OnSuccess, OnFailed);
        }

        public void PopulateNearByBusiness()
        {
            OrganizationBricksModel.PopulateNearByBusiness();
        }

        /// <summary>
        /// The scanned string goes to the model as it is; a recognised code yields QRLabelData and
        /// any other case yields a failure string.
        /// </summary>
        public void VerifyQRCode(string qrCode, Action<QRLabelData> OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.VerifyQRCode(qrCode, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Both the organization id and the search text are passed through, so filtering by search
        /// happens in the model.
        /// </summary>
        public void InitSelectOrganization(string organizationId, string search, Action OnSuccess)
        {
            OrganizationBricksModel.InitSelectOrganization(organizationId, search, OnSuccess);
        }

        public void GetOccasionsType(string labelId, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetOccasionsType(labelId, OnSuccess, OnFailed);
        }

        public void GetBusinessDetails(Action<BusinessData> OnSuccess)
        {
            OrganizationBricksModel.GetBusinessDetails(OnSuccess);
        }

        /// <summary>
        /// pageReset is forwarded as it is; the model decides whether to restart paging or continue
        /// from its current page.
        /// </summary>
        public void GetWallBricks(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetWallBricks(pageReset, OnSuccess, OnFailed);
        }

        /// <summary>
        /// The brick is selected by both an id and a code, and both may fail through OnFailed.
        /// </summary>
        public void InitSelectBrick(string id, string code, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.InitSelectBrick(id, code, OnSuccess, OnFailed);
        }

        /// <summary>
        /// The callback gets a list of bricks together with a bool whose meaning is set by the
        /// model.
        /// </summary>
        public void PopulatePingDetails(Action<List<BrickData>, bool> OnSuccess)
        {
            OrganizationBricksModel.PopulatePingDetails(OnSuccess);
        }
        
        /// <summary>
        /// Paged in the same way as GetWallBricks through its pageReset flag.
        /// </summary>
        public void GetBrickDetailsV2(bool pageReset, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetBrickDetailsV2(pageReset, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Selects by id and returns the matching BrickData through the callback instead of a
        /// return value.
        /// </summary>
        public void SetSelectedBrick(string id, Action<BrickData> OnSuccess)
        {
            OrganizationBricksModel.SetSelectedBrick(id, OnSuccess);
        }

        public void CompleteSelectBrick()
        {
            OrganizationBricksModel.CompleteSelectBrick();
        }

        /// <summary>
        /// Unlike most calls here, success also carries a string.
        /// </summary>
        public void UpdateBrickVisibilityStatus(bool isPrivate, Action<string> OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.UpdateBrickVisibilityStatus(isPrivate, OnSuccess, OnFailed);
        }

        /// <summary>
        /// Takes the reaction as an int, unlike the string ids used elsewhere in this class.
        /// </summary>
        public void SendBrickReaction(int reaction, Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.SendBrickReaction(reaction, OnSuccess, OnFailed);
        }

        public void GetSelectedBrickData(Action<BrickData> OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.GetSelectedBrickData(OnSuccess, OnFailed);
        }

        public void ReportBrick(Action OnSuccess, Action<string> OnFailed)
        {
            OrganizationBricksModel.ReportBrick(OnSuccess, OnFailed);
        }
    }
}
