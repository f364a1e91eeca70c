/*
 * Fetches thumbnail textures by URL through the assigned ThumbnailsModel, and callers reach it
 * through a static Instance.
 */
using System;
using UnityEngine;
using WOK.Models;

namespace WOK.Controllers
{
    public class ThumbnailsController : MonoBehaviour
    {
        /// <summary>
        /// Null until this component's Start has run.
        /// </summary>
        public static ThumbnailsController Instance;

        public ThumbnailsModel ThumbnailsCacheModel;

        public void Start()
        {
            Instance = this;
        }

        public void GetThumbnailImage(string url, Action<Texture2D> OnSuccess)
        {
            ThumbnailsCacheModel.GetThumbnailImage(url, OnSuccess);
        }

        /// <summary>
        /// Private, and it clears the model's cache.
        /// </summary>
        private void OnGameStarted()
        {
            ThumbnailsCacheModel.ClearCache();
        }
    }
}
