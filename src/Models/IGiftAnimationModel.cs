namespace WOK.Models
{
    /// <summary>
    /// Marks a gift animation (WOK.Animation.GiftAnimations and its subclasses).
    /// </summary>
    public interface IGiftAnimationModel
    {
    }
}
