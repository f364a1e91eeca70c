/*
 * Unity component that passes each gallery request unchanged to an assigned GalleryModel, whose
 * results and errors come back through the callbacks given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Models;
using WOK.Data;

namespace WOK.Controllers
{
    public class GalleryController : MonoBehaviour
    {

        /// <summary>
        /// Must be assigned, for example in the Inspector, before any method is called; every
        /// method dereferences it directly, so an unset model throws NullReferenceException.
        /// </summary>
        public GalleryModel GalleryModel;
    
        public void SelectCategory(string id, Action OnSuccess, Action<string> OnFailed)
        {
            GalleryModel.SelectCategory(id, OnSuccess, OnFailed);
        }

        public void SelectSubCategory(string id, Action OnSuccess, Action<string> OnFailed)
        {
            GalleryModel.SelectSubCategory(id, OnSuccess, OnFailed);
        }

        /// <summary>
        /// The compiler picks this overload or the next one by the success callback's type. Its
        /// failure callback, unlike the selection methods', receives no message.
        /// </summary>
        public void PopulateImages(Action<List<SubCategory>, List<Images>> OnSuccess, Action OnFailed)
        {
            GalleryModel.PopulateImages(OnSuccess, OnFailed);
        }

        public void PopulateImages(Action<List<BusinessGalleryData>> OnSuccess, Action OnFailed)
        {
            GalleryModel.PopulateImages(OnSuccess, OnFailed);
        }

        public void PopulateSubCategoryImages(Action<List<SubCategory>, List<Images>> OnSuccess, Action OnFailed)
        {
            GalleryModel.PopulateSubCategoryImages(OnSuccess, OnFailed);
        }

        public void PickGalleryImage(Texture2D image)
        {
            GalleryModel.PickGalleryImage(image);
        }
    }
}
