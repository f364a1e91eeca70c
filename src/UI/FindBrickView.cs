/*
 * Search screen for pings with three modes picked from a dropdown, each with its own panel: by
 * brick id, by email, or by occasion category. Each search passes a mode number (1 for brick id, 2
 * for email, 3 for occasion) and a value to BricksController.SetFilter. It then reloads the wall
 * bricks and returns to the main view, or shows an alert on failure. Input and dropdown listeners
 * are attached in ViewWillAppear and removed in ViewWillDissappear, which also clears the occasion
 * options and resets the fields.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;
using static WOK.Data.Menu;

namespace WOK.UI
{
  public class FindBrickView : BaseView
  {

    #region Classes

    [Header(Constant.CLASSES)]
    [SerializeField]
    private BricksController BricksController;

    #endregion

    #region UI

    [Header(Constant.UI)]
    [SerializeField]
    private Button brickIdSearchButton;
    [SerializeField]
    private Button emailSearchButton;
    [SerializeField]
    private UIInputField brickIdInputField;
    [SerializeField]
    private UIInputField emailInputField;
    [SerializeField]
    private TMP_Dropdown findBrickDropdown;
    [SerializeField]
    private TMP_Dropdown occasionDropdown;
    [SerializeField]
    private List<GameObject> findBrickPanels;

    #endregion

    #region ViewEvents

    private MenuType StateName => MenuType.FINDPING;

    public override void ViewWillAppear(UIView sourceView = null)
    {
      base.ViewWillAppear(sourceView);

      OnMenuChanged += OnMenuChanged;

      brickIdInputField.OnSetInputFieldText += SetBrickId;
      emailInputField.OnSetInputFieldText += SetEmailAddress;

      findBrickDropdown.onValueChanged.AddListener(a =>
      {
        SetFindBrickPanel(findBrickDropdown.value);
      });
      occasionDropdown.onValueChanged.AddListener(a =>
      {
        SetOccasion();
      });

      // Rebuilds the occasion dropdown options from the list the controller supplies.
      BricksController.PopulateOccasions((List<Occasion> occasions) =>
      {
        PopulateOccasions(occasions);
      });

      SetOccasion();

      // Setting the value to 0 raises onValueChanged only if the value was different, so the panel
      // is also set by the explicit call below.
      findBrickDropdown.value = 0;
      SetFindBrickPanel(findBrickDropdown.value);

      brickIdInputField.Init(string.Empty, UIInputField.State.Normal);
      emailInputField.Init(string.Empty, UIInputField.State.Normal);

      // Both search buttons start disabled until valid text is entered.
      emailSearchButton.interactable = false;
      brickIdSearchButton.interactable = false;

      currentMenu = StateName;
    }
    public override void ViewWillDissappear()
    {
      base.ViewWillDissappear();

      OnMenuChanged -= OnMenuChanged;

      findBrickDropdown.onValueChanged.RemoveAllListeners();
      occasionDropdown.onValueChanged.RemoveAllListeners();
      brickIdInputField.OnSetInputFieldText -= SetBrickId;
      emailInputField.OnSetInputFieldText -= SetEmailAddress;
      occasionDropdown.ClearOptions();

      Reset();
    }
    #endregion

    #region EventListeners
    private void SetBrickId(string text)
    {
      LogErrorMessage(Constant.BLANK);

      // Blank or whitespace-only text disables the brick-id search; any other text enables it.
      if (string.IsNullOrWhiteSpace(text))
      {
        LogErrorMessage(Constant.CHECK_EMPTY_FIELD_EMAIL);
        brickIdSearchButton.interactable = false;
        return;
      }

      brickIdSearchButton.interactable = true;
    }
    private void SetEmailAddress(string text)
    {
      LogErrorMessage(Constant.BLANK);
      // Disabled first, so only a well-formed email turns it back on. Non-empty text that is not a
      // valid email leaves the field in the normal state with search off.
      emailSearchButton.interactable = false;

      if (string.IsNullOrWhiteSpace(text))
      {
        LogErrorMessage(Constant.CHECK_EMPTY_FIELD_EMAIL);
        emailInputField.SetState(UIInputField.State.Error);
        return;
      }

      if (Utilities.IsValidEmail(text))
      {
        emailSearchButton.interactable = true;
        emailInputField.SetState(UIInputField.State.Validated);
      }
      else
      {
        emailInputField.SetState(UIInputField.State.Normal);
      }
    }

    private void PopulateOccasions(List<Occasion> occasions)
    {
      var options = new List<TMP_Dropdown.OptionData>();
      foreach (var occasion in occasions)
      {
        // Each option shows the occasion name and icon; the name is used later to look up the
        // occasion id.
        options.Add(new TMP_Dropdown.OptionData(occasion.Name, occasion.IconImage, Color.white));
      }

      occasionDropdown.options = options;
    }

    private void SetOccasion()
    {
      var occasion = occasionDropdown.options[occasionDropdown.value].text;
    }

    /// <summary>
    /// Switching mode clears both text fields and sets the occasion back to its first option, then
    /// shows only the panel at index. index must be a valid position in findBrickPanels.
    /// </summary>
    private void SetFindBrickPanel(int index)
    {
      brickIdInputField.SetText(string.Empty, UIInputField.State.Normal, false);
      emailInputField.SetText(string.Empty, UIInputField.State.Normal, false);
      occasionDropdown.value = 0;

      findBrickPanels.ForEach(x => x.gameObject.SetActive(false));
      findBrickPanels[index].gameObject.SetActive(true);
    }

    private void OnSearchByEmailUpdated()
    {
      var isEmailAddress = !emailInputField.IsEmptied;
      emailSearchButton.interactable = isEmailAddress;
    }

    private void OnSearchByPingCodeUpdated()
    {
      var isBrickId = !brickIdInputField.IsEmptied;
      brickIdSearchButton.interactable = isBrickId;
    }
    #endregion

    #region ButtonEvents
    public void SearchByEmailButtonTapped()
    {
      LoadingView.Instance.Show();
      BricksController.SetFilter(2, emailInputField.GetText(), OnSuccess: () =>
      {
        BricksController.GetWallBricks(true,
        OnSuccess: () =>
       {
         LoadingView.Instance.Hide();
         segueToMainView.Perform();
       },
        OnFailed: (error) =>
        {
          LoadingView.Instance.Hide();
          ModalView.Instance.ShowAlert("Find Ping", error, new string[] { "Ok" }, delegate (string buttonName) { }, null);
        });
      });
    }
    public void SearchByPingCodeButtonTapped()
    {
      LoadingView.Instance.Show();
      BricksController.SetFilter(1, brickIdInputField.GetText(), OnSuccess: () =>
      {
        BricksController.GetWallBricks(true,
         OnSuccess: () =>
        {
          LoadingView.Instance.Hide();
          segueToMainView.Perform();
        },
         OnFailed: (error) =>
         {
           LoadingView.Instance.Hide();
           ModalView.Instance.ShowAlert("Find Ping", error, new string[] { "Ok" }, delegate (string buttonName) { }, null);
         });
      });
    }

    public void SearchByCaetgoryButtonTapped()
    {
      LoadingView.Instance.Show();
      // The selected option's text is turned into an occasion id by the controller, so the option
      // text must match an occasion name.
      var occasionId = BricksController.GetOccasionsId(occasionDropdown.options[occasionDropdown.value].text);
      BricksController.SetFilter(3, occasionId, OnSuccess: () =>
      {
        BricksController.GetWallBricks(true,
        OnSuccess: () =>
       {
         LoadingView.Instance.Hide();
         segueToMainView.Perform();
       },
        OnFailed: (error) =>
        {
          LoadingView.Instance.Hide();
          ModalView.Instance.ShowAlert("Find Ping", error, new string[] { "Ok" }, delegate (string buttonName) { }, null);
        });
      });
    }

    public void BackButtonTapped()
    {
      segueToMainView.Perform();
    }
    #endregion

    #region UtilityFunctions
    /// <summary>
    /// Has an empty body, so the messages passed from SetBrickId and SetEmailAddress are not shown
    /// anywhere.
    /// </summary>
    private void LogErrorMessage(string message)
    { }

    private void Reset()
    {
      brickIdInputField.Reset();
      emailInputField.Reset();
      occasionDropdown.value = 0;
    }
    #endregion
  }
}
