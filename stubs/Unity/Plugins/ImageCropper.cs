// Stand-in for the Image Cropper plug-in (class ImageCropper): crops nothing; Show calls back at the next frame with
// result true and a copy of the whole image. Not the vendor's code.
using UnityEngine;

public class ImageCropper
{
    public delegate void ImageCropResult(bool result, Texture originalImage, Texture2D croppedImage);
    public delegate void ImageResizePolicy(ref int width, ref int height);

    public class Settings
    {
        public bool ovalSelection, autoZoomEnabled, markTextureNonReadable = true;
        public Color imageBackground = Color.black;
        public float selectionMinAspectRatio, selectionMaxAspectRatio;
    }

    static ImageCropper instance;
    public static ImageCropper Instance => instance ??= new ImageCropper();
    public bool IsOpen { get; private set; }

    public void Show(Texture image, ImageCropResult onCrop, Settings settings = null, ImageResizePolicy croppedImageResizePolicy = null)
    {
        IsOpen = true;
        Player.Post(() =>
        {
            IsOpen = false;
            var source = image as Texture2D;
            if (source == null) { onCrop?.Invoke(false, image, null); return; }
            int width = source.width, height = source.height;
            croppedImageResizePolicy?.Invoke(ref width, ref height);
            var copy = new Texture2D(width, height) { name = source.name };
            if (width == source.width && height == source.height) copy.pixels = (byte[])source.pixels.Clone();
            else copy.ResizeFrom(source);
            onCrop?.Invoke(true, image, copy);
        });
    }
}
