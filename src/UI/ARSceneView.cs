/*
 * Routes the AR back action. If a details view of the type matching isBusinessAR is in the scene,
 * that view handles going back. Otherwise AR is switched off through the shared model, if an
 * instance exists.
 */
using UnityEngine;

namespace WOK.UI
{
    public class ARSceneView : MonoBehaviour
    {
        public bool isBusinessAR;

        public void BackButtonTapped()
        {
            BusinessARPingDetailsView businessDetailsView;
            ARPingDetailsView detailsView;
            // Each branch searches the scene on every tap.
            if(isBusinessAR)
            {

                businessDetailsView = GameObject.FindFirstObjectByType<BusinessARPingDetailsView>();
                if (businessDetailsView) businessDetailsView.BackButtonTapped();
                else Models.ManageARModel.Instance?.DisableAR();
            }
            else
            {

                detailsView = GameObject.FindFirstObjectByType<ARPingDetailsView>();
                if (detailsView) detailsView.BackButtonTapped();
                else Models.ManageARModel.Instance?.DisableAR();
            }
        }
    }
}
