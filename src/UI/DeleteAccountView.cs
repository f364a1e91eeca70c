/*
 * Shows the first account-deletion step, where Continue asks PlayerController to send a deletion
 * code and opens the code-entry view on success. Back and Cancel both return to whichever view
 * this one chose as its back target when it appeared.
 */
using UIToolkit.UI;

using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
  public class DeleteAccountView : BaseView
  {
    #region Classes
    [UnityEngine.Header(Constant.CLASSES)]
    public PlayerController PlayerController;
    public PlayerModel PlayerModel;
    #endregion

    #region Segues
    [UnityEngine.Header(Constant.SEGUES)]
    [UnityEngine.SerializeField]
    private UISegue segueToDeleteAccountOtpView;
    [UnityEngine.SerializeField]
    private UISegue segueToBackView;
    #endregion

    #region ViewEvents
    private Menu.MenuType StateName => Menu.MenuType.MYPROFILE;
    public override void ViewWillAppear(UIView sourceView = null)
    {
      base.ViewWillAppear(sourceView);

      // The back target is the source view only when that view's GameObject is named
      // "SettingView". Otherwise it falls back to the my-profile segue's target, and sourceView
      // has to be non-null for this check.
      segueToBackView.targetView = sourceView.name == "SettingView" ? sourceView : segueToMyProfileView.targetView;
      currentMenu = StateName;
    }
    public override void ViewWillDissappear()
    {
      base.ViewWillDissappear();

    }
    #endregion

    #region ButtonEvents

    public void BackButtonTapped()
    {
      segueToBackView.Perform();
    }
    public void ContinueButtonTapped()
    {
      LoadingView.Instance.Show();
      PlayerController.DeleteAccountSendOTP(
      OnSuccess: () =>
      {
        LoadingView.Instance.Hide();
        segueToDeleteAccountOtpView.Perform();
      },
      OnFailed: (error) =>
      {
        // On failure only the loading overlay is hidden; no message is shown and the view stays
        // open.
        LoadingView.Instance.Hide();
      });
    }
    public void CancelButtonTapped()
    {
      segueToBackView.Perform();
    }

    #endregion
  }
}
