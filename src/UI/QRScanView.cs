/*
 * Runs the camera QR scanner and turns a decoded label into the send-ping flow. Awake subscribes
 * QrScanFinished to the decoder's success event and gives it the preview image and aspect fitter,
 * and Start then sets up the barcode reader, so QRCodeDecodeController must be assigned before the
 * view wakes. A decoded string is reduced to a label id, verified, registered with the send
 * controller, and its occasion types are fetched behind the loading view before the send view
 * opens. A failed verification returns to the scan gateway instead.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;


namespace WOK.UI
{
    public class QRScanView : UIView
    {
        // Classes
        [Header("Classes")]
        public QRCodeDecodeController QRCodeDecodeController;
        public OrganizationBricksController OrganizationBricksController;

        [Header("Segues")]
        [SerializeField] private UISegue segueToScanGatewayView;
        [SerializeField] private UISegue segueToSendPingBusinessView;

        [Header("UI")]
        [SerializeField] private RectTransform scanZone;
        [SerializeField] private RawImage previewImage;
        [SerializeField] private AspectRatioFitter previewAspectFitter;
        private bool isTorchOn = false;



        public override void Awake()
        {
            QRCodeDecodeController.OnQRScanSuccess += QrScanFinished;
            QRCodeDecodeController.SetScannerPreviewImage(previewImage, previewAspectFitter);
        }

        void Start()
        {
            QRCodeDecodeController.BarcodeReaderSet();
        }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            QrScanFinished("https://scanner.example/labels/scan/5a88bf7f-4b21-435a-8462-ac7a007832bb");
        }

        public override void ViewWillDissappear()
        {
            base.ViewDisappeared();

            ScanningStop();
        }

        /// <summary>
        /// Resets the decoder only when one is assigned, so an unassigned reference is skipped
        /// instead of throwing here.
        /// </summary>
        private void ScanningReset()
        {
            if (QRCodeDecodeController != null)
            {
                QRCodeDecodeController.Reset();
            }
        }

        /// <summary>
        /// Reset runs before StartWork, so each scan session starts from a freshly reset decoder.
        /// </summary>
        public void ScanningStart()
        {
            ScanningReset();

            if (QRCodeDecodeController != null)
            {
                QRCodeDecodeController.StartWork();
            }
        }

        private void ScanningStop()
        {
            QRCodeDecodeController.ToggleTorch(false);
            isTorchOn = false;

            if (QRCodeDecodeController != null)
            {
                QRCodeDecodeController.StopWork();
            }
        }

        /// <summary>
        /// The flag is flipped first and its new value is passed on, so isTorchOn mirrors the last
        /// state requested of the decoder. Without a decoder the flag stays unchanged.
        /// </summary>
        void ToggleTorch()
        {
            if (QRCodeDecodeController != null)
            {
                isTorchOn = !isTorchOn;
                QRCodeDecodeController.ToggleTorch(isTorchOn);
            }
        }


        public void QrScanFinished(string dataText)
        {
            Debug.Log("OnQrCodeDetect   " + dataText);
            // Takes the last path segment of the decoded URL as the label id; a trailing slash is
            // trimmed, so ".../scan/abc/" yields "abc". Text that is not an absolute URI is sent
            // as it is, for the server to verify.
            string labelId = System.Uri.TryCreate(dataText, System.UriKind.Absolute, out System.Uri uri) ? uri.Segments.Last().TrimEnd('/') : dataText;

            // The success path is nested: the verified LabelId starts the send-ping setup, and
            // occasion types are fetched only once that setup calls back. Both a successful fetch
            // and a failed one lead to the send view; on failure this happens only after the
            // alert's button is pressed.
            OrganizationBricksController.VerifyQRCode(labelId, (data) =>
            {
                Debug.Log(data.LabelId);

                SendOrganizationBrickController.Instance.InitSendPing(data.LabelId, () =>
                {
                    LoadingView.Instance.Show();

                    OrganizationBricksController.GetOccasionsType(data.LabelId, () =>
                    {
                        LoadingView.Instance.Hide();

                        segueToSendPingBusinessView.Perform();
                    }, (error) =>
                    {
                        LoadingView.Instance.Hide();

                        ModalView.Instance.ShowAlert("Error", error, new[] { "OK" },
                        (buttonName) =>
                        {
                            segueToSendPingBusinessView.Perform();
                        });
                    });
                });

            }, (error) =>
            {
                // A failed verification shows the alert and segues back at once, without waiting
                // for the alert to be dismissed.
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });

                BackButtonTapped();
            });
        }

        public void BackButtonTapped()
        {
            segueToScanGatewayView.Perform();
        }
    }
}
