/*
 * Serves thumbnail textures from three tiers in order: an in-memory list keyed by file name
 * without extension, then a file in persistentDataPath named after the URL's file name, then a
 * download. A downloaded image is written to disk as PNG, and every loaded image is added to the
 * memory list. A memory hit calls back at once, and the other tiers call back once loading
 * finishes. ClearCache empties only the memory tier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class ThumbnailsModel : MonoBehaviour, IModel
    {
        /// <summary>
        /// When false, the disk lookup is skipped, but downloads are still written to disk.
        /// </summary>
        [HideInInspector]
        public bool UsePersistentCache = true;
        
        private List<ThumbnailData> Thumbnails = new List<Data.ThumbnailData>();

        private int maxSize = 512;

        #region DefaultFunctions
        
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        #endregion
        public void GetThumbnailImage(string url, Action<Texture2D> OnSuccess)
        {
            // The key drops the folder and extension: ".../a/cat.jpg" and ".../b/cat.png" both map
            // to "cat" and share one entry.
            var fileNameOnly = Path.GetFileNameWithoutExtension(url);
            var fileData = this.GetThumbailFromCache(fileNameOnly);
            if (fileData != null)
            {
                OnSuccess?.Invoke(fileData.Image);
                return;
            }

            // The leading slash is needed because the name is appended directly to
            // persistentDataPath.
            string filename = "/" + Path.GetFileName(url);
            
            var assetFound = false;
            if (this.IsThumbnailAvailableInLocal(filename))
            {
                assetFound = true;
            }

            if (assetFound)
            {
                this.GetThumbnailFromLocal(url,fileNameOnly, (image) =>
                {
                    OnSuccess?.Invoke(image);
                });
            }
            else
            {
                this.GetThumbnailFromRemote(url,fileNameOnly, (image) =>
                {
                    OnSuccess?.Invoke(image);
                });
            }
        }

        private ThumbnailData GetThumbailFromCache(string fileName)
        {
            return this.Thumbnails.Find(x => x.Name == fileName);
        }

        /// <summary>
        /// An existing entry gets its texture replaced and a new name is appended, so names stay
        /// unique in the list.
        /// </summary>
        private void StoreThumbnailToCache(string filename, Texture2D image, Action OnSuccess)
        {
            if (this.Thumbnails.Exists(x => x.Name == filename))
            {
               var thumbnail = this.Thumbnails.Find(x => x.Name == filename);
               thumbnail.Image = image;
            }
            else
            {
                var thumbnail = new ThumbnailData();
                thumbnail.Name = filename;
                thumbnail.Image = image;
                this.Thumbnails.Add(thumbnail);
            }
            
            OnSuccess?.Invoke();
        }
        
        /// <summary>
        /// When the download yields null, no callback fires.
        /// </summary>
        private void GetThumbnailFromRemote(string url,string fileName, Action<Texture2D> OnSuccess)
        {
            this.LoadRemoteThumbnailImage(url,(texture) =>
            {
                if (texture != null)
                {
                    // The bytes are PNG whatever the URL's extension says.
                    this.StoreThumbnailToLocalStorage(url,texture);
                    this.StoreThumbnailToCache(fileName, texture, () =>
                    {
                        OnSuccess?.Invoke(texture);
                    });
                }
            });
        }

        private void LoadRemoteThumbnailImage(string path, Action<Texture2D> OnSuccess)
        {
            StartCoroutine(path.GetRemoteTexture((image) =>
            {
                OnSuccess?.Invoke(image);
            }));
        }

        private bool IsThumbnailAvailableInLocal(string imageFile)
        {
            return (this.UsePersistentCache && File.Exists(Application.persistentDataPath + imageFile));
        }

        /// <summary>
        /// A failed disk load falls back to downloading, which also rewrites the file.
        /// </summary>
        private void GetThumbnailFromLocal(string url,string fileName, Action<Texture2D> OnSuccess)
        {
            this.LoadLocalThumbnailImage(url,(texture) =>
            {
                if (texture != null)
                {
                    this.StoreThumbnailToCache(fileName, texture, () =>
                    {
                        OnSuccess?.Invoke(texture);
                    });
                }
                else
                {
                    this.GetThumbnailFromRemote(url,fileName, (image) =>
                    {
                        OnSuccess?.Invoke(image);
                    });
                }
            });
        }
        
        private void LoadLocalThumbnailImage(string url, Action<Texture2D> OnSuccess)
        {
            Path.GetFileName(url).GetLocalTexture((image) =>
            {
                OnSuccess?.Invoke(image);
            });
        }
        
        private void StoreThumbnailToLocalStorage(string url, Texture2D image)
        {
            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName(url), image.EncodeToPNG());
        }
        
        /// <summary>
        /// Destroys every cached texture, including ones already handed to callers. Files on disk
        /// remain, so later requests reload them from there.
        /// </summary>
        public void ClearCache()
        {
            foreach (var thumbnail in this.Thumbnails)
            {
               Destroy(thumbnail.Image);
            }
            this.Thumbnails.Clear();
        }
    }
}
