/*
 * Full-screen wrapper that hosts a single native UniWebView. Awake registers the static Instance,
 * raises the camera depth and runs the hide lifecycle, so the view starts closed. ShowWebView
 * creates the native view on first use and reuses it after that. CloseWebView hides the native
 * view without destroying it.
 */
using UnityEngine;
using UIToolkit.UI;

namespace WOK.UI
{
    public class WebView : UIView
    {
        public static WebView Instance;

        private UniWebView webView;        

        public RectTransform viewRect;

        public override void Awake() {
            base.Awake();
            Instance = this;
            // Adds 2 to this view's camera depth, so it renders after cameras whose depth is
            // lower.
            camera.depth += 2;//On top
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();//Hide
        }

        public void ShowWebView(string url)
        {
            if (webView == null)
            {
                GameObject webObj = new GameObject("UniWebView");         
                webView = webObj.AddComponent<UniWebView>();
                webView.ReferenceRectTransform = viewRect;
                webView.SetBouncesEnabled(false);
                webView.SetAcceptThirdPartyCookies(true); // For cookie-based auth like YouTube                
                // This handler is subscribed once, when the native view is created, so showing the
                // view again does not add more handlers.
                webView.OnPageFinished += WebView_OnPageFinished;
            }
            // The native view appears only after the page finishes loading, if the wrapper is
            // still open then.
            webView.Load(url);
            ViewWillAppear();
            SetVisible(true);//Show
            ViewAppeared();
        }

        void WebView_OnPageFinished(UniWebView webView, int statusCode, string url)
        {
            if (IsVisible)
                webView.Show();
        }

        public void CloseWebView()
        {
            // Only the native view is hidden; it is kept, so the next ShowWebView loads its URL
            // into the same instance.
            if (webView != null)
                webView.Hide();
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }
    }
}
