/*
 * Fetches app settings, publishes the terms and privacy URLs into Constant, keeps the version
 * gates, and reports whether this build is older than the gate for its device type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class SettingsModel : MonoBehaviour, IModel
    {
        /// <summary>
        /// Empty until GetSettings succeeds, so an earlier NeedForcedUpdate returns null.
        /// </summary>
        private List<VersionGate> VersionGate = new List<Data.VersionGate>();
        
        public APIModel APIModel;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }
        
        public void GetSettings(Action<Data.VersionGate> OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetSettings(
                delegate(APIModel.GetSettingsResponse response)
                {
                    Debug.Log("Response: " + response.Message);
                    Constant.TermsAndConditionsURL = response.ResponseData.TermsURL; 
                    Constant.PrivacyPolicyURL = response.ResponseData.PrivacyPolicyURL;
                    this.VersionGate = response.ResponseData.VersionGate;
                    // A null result means no forced update is needed.
                    OnSuccess?.Invoke(NeedForcedUpdate());
                }, delegate(string error)
                {
                    Debug.Log(error);
                    OnFailed?.Invoke(error);
                }
            );
        }

        /// <summary>
        /// The device type is fixed to "desktop", so only that gate is checked. System.Version
        /// compares component by component: 1.2.9 is below 1.10.0, so the gate is returned, while
        /// an equal or newer build gets null. A malformed version string makes the constructor
        /// throw.
        /// </summary>
        public Data.VersionGate NeedForcedUpdate()
        {
            // compare versions
            var device = "";
            device = "desktop";
            if (!string.IsNullOrEmpty(device))
            {
                var versionGate = this.VersionGate.Find(v => v.DeviceType == device);
                if (versionGate != null)
                {
                    var currentVersion = new System.Version(Constant.CurrentVersion);
                    var electedVersion = new System.Version(versionGate.Version);

                    if (currentVersion < electedVersion)
                    {
                        return versionGate;
                    }
                }
            }
            return null;
        }
    }
}
