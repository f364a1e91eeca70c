/*
 * Default gift animation that animates nothing: init and start call their callbacks at once,
 * complete and skip both raise OnCompleted, and stop and sound updates do nothing, so each
 * subclass overrides the steps it animates.
 */
using DG.Tweening;
using System;
using UnityEngine;
using WOK.Models;

namespace WOK.Animation
{
    public class GiftAnimations : MonoBehaviour, IGiftAnimationModel
    {
        /// <summary>
        /// Raised on finish or skip; a null value means no listener is told.
        /// </summary>
        public Action OnCompleted { get; set; }

        public virtual void InitAnimation(RenderTexture renderTexture, bool isSoundActive, System.Action OnInitialized)
        {
            OnInitialized?.Invoke();
        }

        public virtual void StartAnimation(Action OnStarted)
        {
            OnStarted?.Invoke();
        }

        public virtual void CompleteAnimation()
        {
            // Invoke the OnCompleted callback if provided
            OnCompleted?.Invoke();
        }

        public virtual void SkipAnimation()
        {
            // Invoke the OnCompleted callback if provided
            OnCompleted?.Invoke();
        }

        public virtual void StopAnimation()
        {

        }
        public virtual void UpdateSoundState(bool isActive)
        {

        }
    }
}
