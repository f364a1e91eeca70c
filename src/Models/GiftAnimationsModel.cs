/*
 * Loads a gift animation prefab by Addressables key, has it render into the shared RenderTexture,
 * and keeps the instance so later calls can skip, stop, change sound on or release it. Only one
 * instance is tracked; a new ShowAnimation overwrites the stored references.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using WOK.Animation;

namespace WOK.Models
{
    public class GiftAnimationsModel : MonoBehaviour, IModel
    {
        public RenderTexture renderTexture;

        private GameObject animationObject;

        private GiftAnimations GiftAnimations;

        #region MODEL SPECIFIC
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        /// <summary>
        /// The last argument turns on handle tracking, which lets DestroyAnimation release the
        /// instance by its GameObject alone.
        /// </summary>
        public void ShowAnimation(string animatioName, bool isSoundActive, Action OnCompleted)
        {
            Addressables.InstantiateAsync(animatioName, null, false, true).Completed += (AsyncOperationHandle<GameObject> handle) =>
            {
                if (handle.Result != null)
                {
                    animationObject = handle.Result;
                    animationObject.transform.position = Vector3.zero;

                    GiftAnimations = animationObject.GetComponent<GiftAnimations>();
                    // The caller's completion callback goes to the animation component itself; the
                    // empty callback given to StartAnimation does nothing.
                    GiftAnimations.OnCompleted = OnCompleted;
                    GiftAnimations.InitAnimation(renderTexture, isSoundActive, () =>
                    {
                        GiftAnimations.StartAnimation(() =>
                        {
                        });
                    });
                }
                else
                {
                    // If the key yields no object, it retries with the Birthday animation and the
                    // same sound and completion settings.
                    ShowAnimation("Birthday", isSoundActive, OnCompleted);
                }
            };
        }

        /// <summary>
        /// Releases the Addressables instance and clears the reference, so a second call does
        /// nothing.
        /// </summary>
        public void DestroyAnimation()
        {
            if (animationObject != null)
            {
                Addressables.ReleaseInstance(animationObject);
                animationObject = null;
            }
        }

        public void SkipGiftAnimation()
        {
            GiftAnimations.SkipAnimation();
        }

        public void StopGiftAnimation()
        {
            // Null-conditional, so calling it before any animation has loaded does nothing.
            GiftAnimations?.StopAnimation();
        }

        public void UpdateSoundState(bool isActive)
        {
            GiftAnimations.UpdateSoundState(isActive);
        }
        #endregion
    }
}
