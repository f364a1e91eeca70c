/*
 * Shows one gallery category as two lists, its sub-categories and its images, loaded through
 * GalleryController. Picking an image hands it to the controller and hides this view directly.
 * Picking a sub-category asks the controller to select it and then opens the sub-category view.
 * The view raises its camera depth and runs its own disappear steps in Awake, so it starts hidden
 * and draws in front of lower-depth cameras.
 */
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{

  public class GalleryCategoryView : UIView
  {
    #region Classes

    [Header("Classes")]
    public GalleryController GalleryController;

    #endregion


    #region UI References

    [Header("UI References")]
    [SerializeField]
    private TMP_Text categoryNameTxt;
    [SerializeField]
    private RectTransform layoutGroup;
    [SerializeField]
    private UIList subCategoryList;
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
    private UISegue segueToGalleryView;
    [SerializeField]
    private UISegue segueToGallerySubCategoryView;
    #endregion

    public override void Awake()
    {
      base.Awake();
      // A higher camera depth is rendered later, so this view's camera draws on top of cameras
      // with lower depth.
      camera.depth += 2;
      ViewWillDissappear();
      SetVisible(false);
      ViewDisappeared();
    }

    #region UI View LifeCycle

    public override void ViewWillAppear(UIView sourceView = null)
    {
      base.ViewWillAppear(sourceView);

      GalleryController.PopulateImages((subCategories, images) =>
      {
        PopulateImages(subCategories, images);
      }, () =>
      {
        // If loading fails, empty lists are shown, which displays the no-image text.
        PopulateImages(new System.Collections.Generic.List<SubCategory>(), new System.Collections.Generic.List<Images>());
      });
    }

    public override void ViewDisappeared()
    {
      base.ViewDisappeared();
    }
    #endregion

    /// <summary>
    /// The no-image text appears only when both lists are empty. Handlers are attached by index, so
    /// each list must produce at least as many cells as there are items.
    /// </summary>
    private void PopulateImages(System.Collections.Generic.List<SubCategory> subCategories, System.Collections.Generic.List<Images> images)
    {
      noImageText.SetActive(images.Count == 0 && subCategories.Count == 0);

      subCategoryList.Populate(new System.Collections.ArrayList(subCategories), false);
      for (int i = 0; i < subCategories.Count; i++)
      {
        subCategoryList.Cells[i].GetComponent<UISubCategoryImageCell>().OnSubCategorySelected += OnSubCategorySelected;
      }

      galleryImageList.Populate(new System.Collections.ArrayList(images), false);
      for (int i = 0; i < images.Count; i++)
      {
        galleryImageList.Cells[i].GetComponent<UiCategoryImageCell>().OnImageSelected += OnImageSelected;
      }

      // The layout is rebuilt before the scrollbar is moved, so the new position applies to the
      // new content size.
      LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup);
      scrollbar.value = 1;
    }


    private void OnImageSelected(Texture2D image)
    {
      GalleryController.PickGalleryImage(image);

      Hide();
    }

    private void OnSubCategorySelected(SubCategory subCategory)
    {
      GalleryController.SelectSubCategory(subCategory.Id, () =>
      {
        segueToGallerySubCategoryView.Perform();
      }, (error) =>
      {
        Debug.Log(error);
      });
    }
    #region ButtonActions

    public void BackButtonTapped()
    {
      segueToGalleryView.Perform();
    }
    #endregion


    /// <summary>
    /// Runs the same three hide steps as Awake, without a segue, so no target view is opened.
    /// </summary>
    public void Hide()
    {
      ViewWillDissappear();
      SetVisible(false);
      ViewDisappeared();
    }
  }
}
