/*
 * Builds a dropdown in which a header button toggles a panel of option buttons, one per
 * DropdownData entry. Picking an option updates the header, raises OnOptionSelected with its label
 * and ping count, and closes the panel. InitDropdown replaces the options with three hard-coded
 * entries, shows the first one in the header, rewires the header button and instantiates the
 * option buttons. ResetDropdown empties the header and the options and destroys the option
 * buttons, so InitDropdown can build them again.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Data;
using Object = UnityEngine.Object;

namespace WOK.UI
{
    public class UIDropdown : MonoBehaviour
    {
        [Header("Header UI")]
        [SerializeField] private Button headerButton;
        [SerializeField] private TextMeshProUGUI headerLabelText;
        [SerializeField] private TextMeshProUGUI headerpingCountText;

        [Header("Dropdown")]
        [SerializeField] private GameObject dropdownPanel;
        [SerializeField] private Transform optionsContainer;
        [SerializeField] private GameObject optionButtonPrefab;
        [Header("Dropdown Data")]
        [SerializeField] private List<DropdownData> options = new List<DropdownData>();

        public Action<string, int> OnOptionSelected;

        /// <summary>
        /// Initializes the dropdown with dummy data.
        /// </summary>
        public void InitDropdown()
        {
            LoadDummyData();

            if (options.Count > 0)
            {
                SetHeader(options[0].label, options[0].pingCount);
            }
            
            // Clearing first keeps repeated InitDropdown calls from stacking several toggle
            // listeners.
            headerButton.onClick.RemoveAllListeners();
            headerButton.onClick.AddListener(ToggleDropdown);

            PopulateDropdown();
            // The panel starts hidden until the header button is pressed.
            dropdownPanel.SetActive(false);
        }

        /// <summary>
        /// Loads dummy data into the dropdown options.
        /// </summary>
        private void LoadDummyData()
        {
            // Overwrites any options assigned in the Inspector.
            options = new List<DropdownData>
            {
                new DropdownData { label = "Gifted", pingCount = 10 },
                new DropdownData { label = "Received", pingCount = 50 },
                new DropdownData { label = "Own To ping", pingCount = 0 },
            };
        }

        /// <summary>
        /// Toggles the visibility of the dropdown panel.
        /// </summary>
        private void ToggleDropdown()
        {
            dropdownPanel.SetActive(!dropdownPanel.activeSelf);
        }

        /// <summary>
        /// Populates the dropdown with option buttons based on the data provided.
        /// </summary>
        private void PopulateDropdown()
        {
            foreach (var option in options)
            {
                // Each prefab instance should hold a Button and children named LabelText and
                // pingCountText. Any part that is missing is skipped rather than raising an error.
                GameObject optionObj = Instantiate(optionButtonPrefab, optionsContainer);

                Button optionButton = optionObj.GetComponent<Button>();
                TextMeshProUGUI labelText = optionObj.transform.Find("LabelText")?.GetComponent<TextMeshProUGUI>();
                if (labelText != null)
                {
                    labelText.text = option.label;
                }
                
                TextMeshProUGUI pingCountText = optionObj.transform.Find("pingCountText")?.GetComponent<TextMeshProUGUI>();
                if (pingCountText != null)
                {
                    pingCountText.text = $"{option.pingCount} ping";
                }

                if (optionButton != null)
                {
                    // A local copy gives each click lambda its own option to report.
                    var selectedData = option;
                    optionButton.onClick.AddListener(() => OnOptionClicked(selectedData));
                }
            }
        }

        /// <summary>
        /// Handles option selection from the dropdown.
        /// </summary>
        private void OnOptionClicked(DropdownData data)
        {
            SetHeader(data.label, data.pingCount);
            OnOptionSelected?.Invoke(data.label, data.pingCount);

            CloseDropdown();
        }

        public void SetHeader(string label, int pingCount)
        {
            headerLabelText.text = label;
            // Formats the count as, for example, "10 ping".
            headerpingCountText.text = $"{pingCount} ping";
        }

        public void CloseDropdown()
        {
            dropdownPanel.SetActive(false);
        }

        public void ResetDropdown()
        {
            headerLabelText.text = "";
            headerpingCountText.text = "";
            options.Clear();

            // Object.Destroy takes effect at the end of the frame, so the old buttons stay
            // children of the container until then.
            foreach (Transform child in optionsContainer)
            {
                Object.Destroy(child.gameObject);
            }
            CloseDropdown();
        }
    }
}
