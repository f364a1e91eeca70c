using UnityEngine;
using WOK.Models;

namespace WOK.Controllers
{
    // Controlls the GiftAnimations Prefab
    public class GiftAnimationsController: MonoBehaviour
    {
        /// <summary>
        /// Unity serializes this public field, so it can be set in the Inspector. Every method
        /// dereferences it, so leaving it unset throws a NullReferenceException on the first call.
        /// </summary>
        public GiftAnimationsModel GiftAnimationsModel;

        // To show the Gift Animation with the given name, with or without sound
        public void ShowAnimation(string animatioName, bool isSoundActive, System.Action OnCompleted)
        {
            // Name, sound flag and callback go to the model unchanged. Any check on them happens
            // in the model, not here.
            GiftAnimationsModel.ShowAnimation(animatioName, isSoundActive, OnCompleted);
        }

        // to destroy the instantiated Gift Animation of the GiftAnimations Prefab
        public void DestroyAnimation()
        {
            GiftAnimationsModel.DestroyAnimation();
        }

        public void SkipGiftAnimation()
        {
            GiftAnimationsModel.SkipGiftAnimation();
        }

        public void StopGiftAnimation()
        {
            GiftAnimationsModel.StopGiftAnimation();
        }

        // To update sound state
        public void UpdateSoundState(bool isActive)
        {
            GiftAnimationsModel.UpdateSoundState(isActive);
        }
    }

    
}
