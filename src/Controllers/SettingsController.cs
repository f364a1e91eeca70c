/*
 * Forwards a settings request to the assigned SettingsModel, which reports a VersionGate value on
 * success or a string on failure.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class SettingsController : MonoBehaviour
    {
        public SettingsModel SettingsModel;

        public void GetSettings(Action<VersionGate> OnSuccess, Action<string> OnFailed)
        {
            SettingsModel.GetSettings(OnSuccess, OnFailed);
        }
    }
}
