/*
 * Shows wall bricks in a scrollable grid and hands a tapped brick over to the AR detail panel.
 * Start subscribes PopulatePings to BricksModel.OnLoadedWallBricks, asks BricksController to
 * populate the wall, and listens to the scrollbar so that reaching its end requests more bricks;
 * every load, first or later, arrives through that same event. A tap selects the brick in the
 * controller and, on success, activates the detail object and hides this one.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using UnityEngine.Events;
using UnityEngine.Networking;
using WOK.Controllers;

using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    public class ARView : MonoBehaviour
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        public PlayerController PlayerController;


        [Header("UI")]
        [SerializeField] private UIGrid gridView;
        [SerializeField] private UnityEngine.UI.Extensions.Scroller scrollRect;
        [SerializeField] private RectTransform content;
        [SerializeField] private GameObject ARPingDetailsObject;


        public void Awake()
        {
            PlayerController = FindFirstObjectByType<PlayerController>();
            BricksController = FindFirstObjectByType<BricksController>();
            BricksModel = FindFirstObjectByType<BricksModel>();
        }

        public void Start()
        {
            BricksModel.OnLoadedWallBricks += PopulatePings;
            
            BricksController.PopulateWallBricks(() =>
            {
            });
            
            scrollRect.Scrollbar.onValueChanged.AddListener(OnHorizontalScrollChanged);
        }

        /// <summary>
        /// The click handler is registered again on every load. SetFilter receives true for any
        /// type above zero, so type 0 passes false and type 2 passes true.
        /// </summary>
        private void PopulatePings(List<BrickData> pings, int type, string search, bool pageReset, int totalPings,bool isForceHideFilterPanel=false)
        {
            gridView.OnCellClicked(OnPingTapped);
            
            gridView.SetFilter(type > 0);
            
            gridView.UpdateContents(pings);
        }
        
        /// <summary>
        /// A value of 1 is the scrollbar's far end, which is taken as the end of the loaded bricks.
        /// </summary>
        private void OnHorizontalScrollChanged(float value)
        {
            if (value >= 1)
            {
                OnPageCompleted();
            }
        }

        /// <summary>
        /// The fetched bricks come back through OnLoadedWallBricks into PopulatePings, so both
        /// callbacks here are left empty.
        /// </summary>
        private void OnPageCompleted()
        {
            BricksController.GetWallBricks(false, () =>
            {
                
            }, (string message) =>
            {
                
            });
        }

       
        
        /// <summary>
        /// The panel swap happens only in the success callback; on error, this view stays as it is.
        /// </summary>
        private void OnPingTapped(int index ,string id, string code)
        {
            BricksController.InitSelectBrick(id, code, () =>
            {
                ARPingDetailsObject.SetActive(true);
                this.gameObject.SetActive(false);
            }, (string error) =>
            {
                
            });
        }

        /// <summary>
        /// The null-conditional guards only scrollRect itself. RemoveAllListeners also drops any
        /// other listeners on that scrollbar event.
        /// </summary>
        public void OnDestroy()
        {
            BricksModel.OnLoadedWallBricks -= PopulatePings;
            scrollRect?.Scrollbar.onValueChanged.RemoveAllListeners();
        } 
    }
}
