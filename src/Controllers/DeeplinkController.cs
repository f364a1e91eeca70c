using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class DeeplinkController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned in the Inspector. CheckDeepLink calls it without a null check.
        /// </summary>
        public DeeplinkModel DeeplinkModel;

        #region API

        /// <summary>
        /// Initiates the process to check for deep links.
        /// </summary>
        public void CheckDeepLink()
        {
            DeeplinkModel.CheckDeepLink();

        }

        #endregion
    }
}
