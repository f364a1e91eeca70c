/*
 * Shows a list of occasion categories and opens the chosen one. The view starts hidden and appears
 * when the gallery model raises its open event. It then asks the bricks controller for occasions,
 * fills the list when they arrive and wires each cell's selection back to this view. A selection
 * goes through the gallery controller, and only its success runs the segue to the category view; a
 * failure is logged and shown in a modal alert.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
	public class GalleryView : UIView
	{
        [Header("Classes")]
        public BricksController     BricksController;
        public GalleryController    GalleryController;
        public GalleryModel         GalleryModel;

        [Header("UI References")]
        [SerializeField] UIList     mainCategoryList = default;
        [SerializeField] GameObject noCategoryText   = default;
        [SerializeField] Scrollbar  scrollbar        = default;

        [Header("Segues")]
        [SerializeField] UISegue segueToGalleryCategoryView = default;

        public override void Awake()
        {
            base.Awake();

            // Raised by 2 so this view draws above views left at their base camera depth.
            this.camera.depth += 2;

            this.GalleryModel.OnOpenGallery += ShowGallery;
            this.ViewWillDissappear();
            this.SetVisible(false);
            this.ViewDisappeared();
        }

        public void ShowGallery()
        {
            // The occasions arrive through a callback, so the view below becomes visible first and
            // the list fills in afterwards.
            this.BricksController.PopulateOccasions(occasions =>
            { 
                this.PopulateCategory(occasions);
            });

            this.ViewWillAppear();
            this.SetVisible(true);
            this.ViewAppeared();
        }

        public void PopulateCategory(List<Occasion> occasionList)
        {
            // The "no category" text shows only when the list is empty.
            this.noCategoryText.SetActive(occasionList.Count == 0);
            this.mainCategoryList.Populate(new System.Collections.ArrayList(occasionList));
            for (int i = 0; i < this.mainCategoryList.Cells.Count; i++)
            {
                this.mainCategoryList.Cells[i].GetComponent<UiCategoryItemCell>().OnCategorySelected += this.OnCategorySelected;
            }
            // Resets the scroll position to the same value on every fill.
            this.scrollbar.value = 1f;
        }

        public void OnCategorySelected(Occasion selectedCategory)
        {
            this.GalleryController.SelectCategory(selectedCategory.Id,
            ()=> 
            {
                this.segueToGalleryCategoryView.Perform();
            },
            (error) =>
            {
                Debug.Log(error);
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
            });
        }

        public void BackButtonTapped()
        {
            this.Hide();
        }

        void Hide()
        {
            this.ViewWillDissappear();
            this.SetVisible(false);
            this.ViewDisappeared();
        }

        public void OnDestroy()
		{
            // Removes the handler added in Awake so the model no longer calls into a destroyed
            // view.
            this.GalleryModel.OnOpenGallery -= ShowGallery;
        }
	}
}
