using UIToolkit.UI;
using UnityEngine;

/// <summary>
/// Every override only forwards to the base, so behaviour is the same as UIView's.
/// </summary>
public class OrganizationGuideView : UIView
{
    // Called when the view is about to appear on screen
    public override void ViewWillAppear(UIView sourceView = null)
    {
        base.ViewWillAppear(sourceView);
    }

    // Called when the view has completely appeared on screen
    public override void ViewAppeared()
    {
        base.ViewAppeared();
    }

    // Called when the view is about to dissappear off screen
    public override void ViewWillDissappear()
    {
        base.ViewWillDissappear();
    }

    // Called when the view has completely dissappeared off screen
    public override void ViewDisappeared()
    {
        base.ViewDisappeared();
    }
}
