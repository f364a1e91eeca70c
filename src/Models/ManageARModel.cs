/*
 * Switches between the storyboard view and an additively loaded AR scene, and publishes the
 * current instance and AR state through static fields.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WOK.Models
{
    public class ManageARModel : MonoBehaviour, IModel
    {
        public static ManageARModel Instance;
        public GameObject storyBoard;

        public static bool isARActive;

        /// <summary>
        /// Remembers the scene EnableAR loaded so DisableAR unloads the same one; the default is
        /// AR.
        /// </summary>
        private string sceneToLoad = "AR";
        #region MODEL SPECIFIC
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            Instance = this;
            OnInitCompleted?.Invoke(this);
        }

        /// <summary>
        /// Additive loading keeps the current scene loaded beneath the AR scene.
        /// </summary>
        public void EnableAR(string sceneToLoad)
        {
            this.sceneToLoad = sceneToLoad;
            isARActive = true;
            storyBoard.SetActive(false);
            SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Additive);

        }

        public void DisableAR()
        {
            isARActive = false;
            storyBoard.SetActive(true);
            // Unloads whichever scene EnableAR loaded last; the storyboard is shown again before
            // the unload.
            SceneManager.UnloadScene(sceneToLoad);
        }

        #endregion

    }
}
