/*
 * Full-screen gallery that lists a business's images and hands the picked one to the
 * GalleryController. It hides itself in Awake and opens when the GalleryModel raises its
 * open-gallery event. ShowGallery requests the images and shows the view at once, and
 * PopulateImages fills the list when the images arrive. Selecting an image passes its texture to
 * the controller and hides the view.
 */
using System.Collections;
using System.Collections.Generic;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
   public class BusinessGalleryView : UIView
   {
      [Header("Classes")]
      public GalleryController GalleryController;
      public GalleryModel GalleryModel;

      [Header("UI References")]
      [SerializeField] private UIList galleryImageList;
      [SerializeField] private GameObject noImageText;
      [SerializeField] private Scrollbar scrollbar;

      public override void Awake()
      {
         base.Awake();

         // Raises this view's camera by two depth steps, so it draws above cameras with lower
         // depth.
         camera.depth += 2;

         GalleryModel.OnOpenOrganizationGallery += ShowGallery;

         ViewWillDissappear();
         SetVisible(false);
         ViewDisappeared();
      }

      public void ShowGallery()
      {
         GalleryController.PopulateImages(
            images => { PopulateImages(images); },
            () => { });

         ViewWillAppear();
         SetVisible(true);
         ViewAppeared();
      }

      private void PopulateImages(List<BusinessGalleryData> images)
      {
         noImageText.SetActive(images.Count == 0);

         galleryImageList.Populate(new ArrayList(images));

         // Cells are paired with images by index, which relies on Populate creating one cell per
         // image in order.
         for (var i = 0; i < images.Count; i++)
         {
            galleryImageList.Cells[i].GetComponent<UIBusinessGalleryImageCell>().OnImageSelected += OnImageSelected;
         }

         scrollbar.value = 1f;
      }

      private void OnImageSelected(Texture2D image)
      {
         GalleryController.PickGalleryImage(image);

         Hide();
      }

      public void BackButtonTapped()
      {
         Hide();
      }

      private void Hide()
      {
         ViewWillDissappear();
         SetVisible(false);
         ViewDisappeared();
      }

      public void OnDestroy()
      {
         GalleryModel.OnOpenOrganizationGallery -= ShowGallery;
      }
   }
}
