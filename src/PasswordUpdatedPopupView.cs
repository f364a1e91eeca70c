/*
 * A popup whose done button logs the tap and performs the segue assigned in the inspector.
 */
using UIToolkit.UI;
using UnityEngine;
using  UnityEngine.UI;

public class PasswordUpdatedPopupView : UIView
{
    [Header("Segues")]
    [SerializeField]
    private UISegue segueToMyProfileView;


    public void DoneButtonTapped()
    {
        Debug.Log("DoneButtonTapped");
        segueToMyProfileView.Perform();
    }
}
