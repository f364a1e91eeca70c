/*
 * Holds the state of the image picker: a category's image list, a sub-category's list, an
 * organization's gallery, and the callback that receives the chosen image. OpenGallery or
 * OpenOrganizationGallery stores that callback and signals the view; the view then loads lists
 * through SelectCategory, SelectSubCategory and the PopulateImages overloads, and PickGalleryImage
 * hands the chosen texture to whichever callback was stored last.
 */
using System;
using UnityEngine;
using WOK.Data;
using System.Collections.Generic;
using WOK.Controllers;

namespace WOK.Models {

    public class GalleryModel : MonoBehaviour, IModel {
        
        public APIModel APIModel;
        public Action<Texture2D> OnGetGalleryImage;
        public Action OnOpenGallery;
        public Action OnOpenOrganizationGallery;

        GalleryData GalleryData;
        /// <summary>
        /// Kept apart from GalleryData so that loading a sub-category leaves the parent category's
        /// lists in place.
        /// </summary>
        GalleryData SubCategoryGalleryData;
        List<BusinessGalleryData> BusinessGalleryData;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        public void OpenGallery(Action<Texture2D> OnSuccess)
        {
            // Overwrites any earlier callback, so only the most recent opener receives the picked
            // image.
            OnGetGalleryImage = OnSuccess;
            OnOpenGallery?.Invoke();
        }

        public void SelectCategory(string id, Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetOccasionsTypeImages(id, (response) =>
            {
                GalleryData = response.ResponseData;
                OnSuccess?.Invoke();
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void SelectSubCategory(string id, Action OnSuccess, Action<string> OnFailed)
        {
            // Same request as SelectCategory, but the result is stored in the sub-category slot.
            APIModel.GetOccasionsTypeImages(id, (response) =>
            {
                SubCategoryGalleryData = response.ResponseData;
                OnSuccess?.Invoke();
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void PopulateImages(Action<List<SubCategory>, List<Images>> OnSuccess, Action OnFailed)
        {
            // Reads GalleryData, so SelectCategory must have succeeded first; a response without
            // images reports failure.
            if (GalleryData.Images != null)
            {
                OnSuccess?.Invoke(GalleryData.Categories, GalleryData.Images);
            } else
            {
                OnFailed?.Invoke();
            }
        }

        public void PopulateSubCategoryImages(Action<List<SubCategory>, List<Images>> OnSuccess, Action OnFailed)
        {
            if (SubCategoryGalleryData.Images != null)
            {
                OnSuccess?.Invoke(SubCategoryGalleryData.Categories, SubCategoryGalleryData.Images);
            }
            else
            {
                OnFailed?.Invoke();
            }
        }

        public void PickGalleryImage(Texture2D image)
        {
            OnGetGalleryImage?.Invoke(image);
        }

        public void OpenOrganizationGallery(string id, Action<Texture2D> OnSuccess)
        {
            OnGetGalleryImage = OnSuccess;
            // Cleared before the request, so the organization PopulateImages overload fails until
            // this response arrives.
            BusinessGalleryData = null;
            APIModel.GetOrganizationGallery(id, (response) =>
            {
                BusinessGalleryData = response.ResponseData;
                OnOpenOrganizationGallery?.Invoke();
            }, (error) =>
            {
                // An error is only logged; OnOpenOrganizationGallery is not raised.
                Debug.LogError(error);
            });
        }

        public void PopulateImages(Action<List<BusinessGalleryData>> OnSuccess, Action OnFailed)
        {
            if (BusinessGalleryData != null)
            {
                OnSuccess?.Invoke(BusinessGalleryData);
            }
            else
            {
                OnFailed?.Invoke();
            }
        }
    }
}
