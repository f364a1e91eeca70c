/*
 * Calls Init on the IModel component of each GameObject in Models when this component starts. It
 * raises OnModelsInitializationComplete when the number of models that reported success reaches
 * the size of that list. Failures are only logged, so a model that reports only failure keeps the
 * count short and the event does not fire.
 */
using System.Collections.Generic;
using UnityEngine;
using WOK.Controllers;

namespace WOK.Models
{
    public class ModelsInitializer : MonoBehaviour
    {
        public System.Action OnModelsInitializationComplete;

        public List<GameObject> Models;

        private List<IModel> InitializedModels;
        private bool allModelsInitialized = false;

        // Public property to check if all models are initialized
        public bool AllModelsInitialized => allModelsInitialized;
        public void Start()
        {
            InitializeModels();
        }

        public void InitializeModels()
        {
            InitializedModels = new List<IModel>();

            // Initialize every model
            foreach (var model in Models)
            {
                model.GetComponent<IModel>().Init(OnInitCompleted, OnInitFailed);
            }
        }

        private void OnInitFailed(IModel model, string reason)
        {
            Debug.LogError("Model failed to initialize: " + model.GetType() + ", Reason: " + reason);
        }

        private void OnInitCompleted(IModel model)
        {
            InitializedModels.Add(model);

            if (InitializedModels.Count == Models.Count)
            {
                OnModelsInitializationComplete?.Invoke();
                // The flag is set after the event is raised, so handlers of
                // OnModelsInitializationComplete still see AllModelsInitialized as false.
                allModelsInitialized = true;
            }
        }
    }
}
