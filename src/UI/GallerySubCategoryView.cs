/*
 * Shows the images of the selected gallery sub-category, loaded through GalleryController. Like
 * the category view, it starts hidden with a raised camera depth. Picking an image hands it to the
 * controller and hides this view, and Back returns to the category view.
 */
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{

  public class GallerySubCategoryView : UIView
  {
    #region Classes

    [Header("Classes")]
    public GalleryController GalleryController;

    #endregion


    #region UI References

    [Header("UI References")]
    [SerializeField]
    private UIList galleryImageList;
    [SerializeField]
    private GameObject noImageText;
    [SerializeField]
    private Scrollbar scrollbar;

    #endregion

    #region Segues

    [Header(Constant.SEGUES)]
    [SerializeField]
    private UISegue segueToGalleryCategoryView;
    #endregion

    public override void Awake()
    {
      base.Awake();
      camera.depth += 2;
      ViewWillDissappear();
      SetVisible(false);
      ViewDisappeared();
    }

    #region UI View LifeCycle

    public override void ViewWillAppear(UIView sourceView = null)
    {
      base.ViewWillAppear(sourceView);

      GalleryController.PopulateSubCategoryImages((subCategories, images) =>
      {
        PopulateImages(subCategories, images);
      }, () =>
      {

      });
    }

    public override void ViewDisappeared()
    {
      base.ViewDisappeared();
    }
    #endregion

    /// <summary>
    /// Only images are shown; the subCategories argument is not read. The no-image text follows the
    /// image count alone.
    /// </summary>
    private void PopulateImages(System.Collections.Generic.List<SubCategory> subCategories, System.Collections.Generic.List<Images> images)
    {
      noImageText.SetActive(images.Count == 0);

      galleryImageList.Populate(new System.Collections.ArrayList(images), false);
      for (int i = 0; i < images.Count; i++)
      {
        galleryImageList.Cells[i].GetComponent<UiCategoryImageCell>().OnImageSelected += OnImageSelected;
      }

      scrollbar.value = 1;
    }


    private void OnImageSelected(Texture2D image)
    {
      GalleryController.PickGalleryImage(image);

      Hide();
    }
    #region ButtonActions

    public void BackButtonTapped()
    {
      segueToGalleryCategoryView.Perform();
    }
    #endregion


    /// <summary>
    /// Hides itself with the lifecycle steps directly instead of a segue.
    /// </summary>
    public void Hide()
    {
      ViewWillDissappear();
      SetVisible(false);
      ViewDisappeared();
    }
  }
}
