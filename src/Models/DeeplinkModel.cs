using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using WOK.UI;
using WOK.Controllers;
using WOK.Data;
using TMPro;

namespace WOK.Models
{
    /// <summary>
    /// Stores query values from the latest incoming link until CheckDeepLink consumes them.
    /// </summary>
    public class DeeplinkModel : MonoBehaviour, IModel
    {
        Dictionary<string, string> queries = new Dictionary<string, string>();
        public BricksModel BricksModel;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        void Start()
        {
            Application.deepLinkActivated += OnDeepLinkActivated;
            // A link that launched the app is not raised through deepLinkActivated, so it is
            // handled here by hand.
            if (!string.IsNullOrEmpty(Application.absoluteURL))
            {
                // Cold start and Application.absoluteURL not null so process Deep Link.
                OnDeepLinkActivated(Application.absoluteURL);
            }

        }

        private void OnDeepLinkActivated(string url)
        {
            Debug.Log("Universal/App Link: " + url);

            // Throws UriFormatException for a URL that is not absolute.
            Uri uri = new Uri(url);

            string path = uri.AbsolutePath;
            string query = uri.Query;

            HandleDeepLink(path, query);
        }

        private void HandleDeepLink(string path, string query)
        {
            Debug.Log("Handle Deep Link Path : " + path + " Query :" + query);

            // Each new link replaces all earlier query values; the path is only logged.
            queries = ParseManualQuery(query);
        }

        Dictionary<string, string> ParseManualQuery(string queryString)
        {
            Dictionary<string, string> queryDictionary = new Dictionary<string, string>();

            // Remove the "?" at the beginning of the query string
            if (queryString.StartsWith("?"))
            {
                queryString = queryString.Substring(1);
            }

            // Split by "&" into key-value pairs
            var pairs = queryString.Split('&');

            foreach (var pair in pairs)
            {
                // Further split each pair by "=" into key and value
                var keyValue = pair.Split('=');

                // Pairs without exactly one "=" are skipped, so "a=b=c" and a bare "a" are
                // dropped.
                if (keyValue.Length == 2)
                {
                    string key = Uri.UnescapeDataString(keyValue[0]);
                    string val = Uri.UnescapeDataString(keyValue[1]);

                    // A repeated key, for example "?x=1&x=2", keeps its last value.
                    queryDictionary[key] = val;

                    Debug.Log("Key: " + key + ", Value: " + val);
                }
            }

            return queryDictionary;
        }

        public void CheckDeepLink()
        {
            // Type 1 filters on the link's code, the same filter OpenBrick uses for item codes.
            if (queries.ContainsKey("pingcode"))
            {
                string pingCode = queries["pingcode"];
                LoadingView.Instance.Show();

                BricksModel.SetFilter(1, pingCode, () =>
                {
                    BricksModel.GetWallBricks(true, () =>
                    {
                        LoadingView.Instance.Hide();
                        // The code is removed on success and on failure alike, so a link is acted
                        // on at most once.
                        queries.Remove("pingcode");
                    }, (error) =>
                    {
                        LoadingView.Instance.Hide();
                        queries.Remove("pingcode");
                    });
                });
            }
        }

        void OnDestroy()
        {
            // Unregister deepLink callback
            // Must be unregistered explicitly to prevent getting a callback on URL click when app has been already closed.
            Application.deepLinkActivated -= OnDeepLinkActivated;
        }
    }
}
