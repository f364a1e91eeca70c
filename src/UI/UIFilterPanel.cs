/*
 * Shows or hides a bar that describes the active filter, and forwards its cancel button to
 * OnFilterCancelTapped.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    public class UIFilterPanel : MonoBehaviour
    {
        [Header("UI")] 
        [SerializeField] private TMP_Text filterText;
        
        public Action OnFilterCancelTapped;

        public void SetFilter(int type, string search, bool isForceHideFilterPanel)
        {
            // The force flag wins over any filter type.
            if (isForceHideFilterPanel)
            {
                gameObject.SetActive(false);
                return;
            }
            
            // Types 1, 2 and 3 choose the ID, email and occasion prefixes; e.g. type 1 with "42"
            // shows "ID: #42".
            if (type == 1)
            {
                filterText.text = "ID: #"+search;
            }
            else if (type == 2)
            {
                filterText.text = "Email: "+search;
            }
            else if (type == 3)
            {
                filterText.text = "Occasion : " + search;
            }

            // Any nonzero type shows the panel, including a type outside 1-3, which keeps the text
            // from before.
            if (type != 0)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void ButtonCancelTapped()
        {
            OnFilterCancelTapped?.Invoke();
        }
    }
}
