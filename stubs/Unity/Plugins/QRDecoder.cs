// Stand-in for the QR code decoder plug-in (QRCodeDecodeController): there is no camera; while it works, the text the
// console or a test feeds through QRCodeDecodeController.Scan is decoded once, then it stops until started again.
// Not the vendor's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QRCodeDecodeController : MonoBehaviour
{
    static readonly List<QRCodeDecodeController> all = new();
    public event Action<string> OnQRScanSuccess;

    public bool IsWorking { get; private set; }
    public bool TorchOn { get; private set; }
    public RawImage PreviewImage { get; private set; }

    public QRCodeDecodeController() { lock (all) all.Add(this); }

    public void SetScannerPreviewImage(RawImage previewImage, AspectRatioFitter aspectRatioFitter) => PreviewImage = previewImage;
    public void BarcodeReaderSet() { }
    public void Reset() { }
    public void StartWork() => IsWorking = true;
    public void StopWork() => IsWorking = false;
    public void ToggleTorch(bool on) => TorchOn = on;

    /// <summary>Console/test hook: a QR code holding text comes before the camera. Each working decoder reads it,
    /// stops and raises OnQRScanSuccess; returns how many did.</summary>
    public static int Scan(string text)
    {
        QRCodeDecodeController[] working;
        lock (all) { all.RemoveAll(c => c == null); working = all.Where(c => c.IsWorking && c.isActiveAndEnabled).ToArray(); }
        foreach (var decoder in working)
        {
            decoder.IsWorking = false;
            decoder.OnQRScanSuccess?.Invoke(text);
        }
        return working.Length;
    }
}
