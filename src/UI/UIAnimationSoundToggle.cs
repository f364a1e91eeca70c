/*
 * A two-state image toggle that swaps between on and off sprites and reports each user flip
 * through OnToggleChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    public class UIAnimationSoundToggle: MonoBehaviour
    {
        public Sprite onSprite;
        public Sprite offSprite;
        public Image spriteImage;
        public bool IsOn;
        public Action<bool> OnToggleChanged;

        public void Init(bool isActive)
        {
            // Init sets the state without raising OnToggleChanged. Only ToggleSprite notifies
            // listeners.
            IsOn = isActive;
            UpdateSprite();
        }

        public void ToggleSprite()
        {
            IsOn = !IsOn;
            UpdateSprite();
            OnToggleChanged?.Invoke(IsOn);
        }

        private void UpdateSprite()
        {
            if (spriteImage != null)
            {
                spriteImage.sprite = IsOn ? onSprite : offSprite;
            }
        }
    }
}
