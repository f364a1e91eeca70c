using System;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    /// <summary>
    /// Two-state switch showing onSprite or offSprite.
    /// </summary>
    public class UINotificationToggle : MonoBehaviour
    {
        public Sprite onSprite; // Sprite for the ON state
        public Sprite offSprite; // Sprite for the OFF state
        public Image spriteImage; // Image component to switch between onSprite and offSprite
        public bool IsOn;
        
        public Action<bool> OnToggleChanged;
        
        public void Init(bool isActive)
        {
            // Init sets the state without raising OnToggleChanged; only ToggleSprite notifies.
            IsOn = isActive;
            UpdateSprite();
        }

        public void ToggleSprite()
        {
            IsOn = !IsOn;
            
            // Switch the sprite based on the state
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
