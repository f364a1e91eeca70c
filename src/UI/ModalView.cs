/*
 * Reusable alert dialog reached through a static instance. ShowAlert fills in the title and
 * message, optionally loads an image, clones one button per name from a hidden prototype and shows
 * the view. Tapping a button hides the dialog and passes that button's label to the stored
 * callback. Each alert destroys the buttons of the one before, so only the current set exists.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Models;


namespace WOK.UI
{
    public class ModalView : UIView
    {
        public delegate void AlertButtonTappedDelegate(string button);

        public static ModalView Instance;

        public AlertButtonTappedDelegate alertButtonDelegate;

        public TMP_Text title;
        public TMP_Text message;

        public Image image;

        public Button buttonPrototype;

        List<Button> buttons = new List<Button>();

        string imageURL;

        public override void Awake()
        {
            base.Awake();
            // The prototype stays hidden and only serves as the template for cloned buttons.
            this.buttonPrototype.gameObject.SetActive(false);
            Instance = this;
            this.camera.depth += 2;

            this.ViewWillDissappear();
            this.SetVisible(false);
            this.ViewDisappeared();
        }

        public void ShowAlert(string title, string message, string[] buttonNames, AlertButtonTappedDelegate alertButtonDelegate = null, string imageURL = null)
        {
            // While AR is active the call returns before anything is stored or shown, so its
            // callback never runs.
            if (ManageARModel.isARActive)
                return;
            
            this.alertButtonDelegate = alertButtonDelegate;

            this.Clean();

            this.title.text = title;
            this.message.text = message;
            this.image.gameObject.SetActive(false);
            this.imageURL = imageURL;

            if(!string.IsNullOrEmpty(imageURL))
            {
                // The image loads later and appears only if the download returns a texture and no
                // alert with another image (or none) has replaced this one; the text shows at once.
                ThumbnailsController.Instance.GetThumbnailImage(imageURL, (downloadedImage) =>
                {
                    if (downloadedImage != null && imageURL == this.imageURL)
                    {
                        // Uses the full texture, with the pivot at its bottom-left corner.
                        Sprite sprite = Sprite.Create(downloadedImage, new Rect(0, 0, downloadedImage.width, downloadedImage.height), Vector2.zero);
                        this.image.sprite = sprite;
                        this.image.gameObject.SetActive(true);
                    }
                });
            }

            // An empty name array shows the alert with no buttons.
            for (int i = 0; i < buttonNames.Length; i++)
            {
                Button button = Instantiate(buttonPrototype);
                // With worldPositionStays false, the clone keeps its local position, rotation and
                // scale relative to the prototype's parent.
                button.transform.SetParent(buttonPrototype.transform.parent, false);
                button.GetComponentInChildren<TMP_Text>().text = buttonNames[i];
                button.gameObject.SetActive(true);
                buttons.Add(button);
            }

            this.ViewWillAppear();
            this.SetVisible(true);
            this.ViewAppeared();
        }

        public void Hide(System.Action OnAnimationFinished = null)
        {
            this.ViewWillDissappear();
            this.SetVisible(false);
            this.ViewDisappeared();

            // The callback runs before the delegate is cleared below, and ButtonTapped depends on
            // that order to read the delegate.
            if (OnAnimationFinished != null)
                OnAnimationFinished();

            this.alertButtonDelegate = null;
        }

        void Clean()
        {
            foreach (Button button in this.buttons)
            {
                GameObject.Destroy(button.gameObject);
            }

            this.buttons = new List<Button>();
        }

        public void ButtonTapped(Button button)
        {
            // The label text is the value passed to the callback; for example, with buttons "YES"
            // and "NO", tapping the second passes "NO".
            string buttonText = button.GetComponentInChildren<TMP_Text>().text;

            this.Hide(() =>{
                if (this.alertButtonDelegate != null)
                    this.alertButtonDelegate(buttonText);
            });                           
        }
    }
}
