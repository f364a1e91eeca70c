// Stand-in for the NativeGallery and NativeCamera plug-ins: there is no camera or photo library; a picture is a file
// chosen through the file panel's Chooser (SFB.StandaloneFileBrowser.Chooser), and LoadImageAtPath decodes the real
// file. Not the vendor's code.
using System;
using System.IO;
using UnityEngine;

public static class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public enum PreferredCamera { Default = -1, Rear = 0, Front = 1 }
    public delegate void CameraCallback(string path);

    /// <summary>Asks the Chooser for an image file; the callback gets its path (null when cancelled) at the next frame.</summary>
    public static Permission TakePicture(CameraCallback callback, int maxSize = -1, bool saveAsJPEG = true, PreferredCamera preferredCamera = PreferredCamera.Default)
    {
        var path = PickImage("Take a picture");
        Player.Post(() => callback?.Invoke(path));
        return Permission.Granted;
    }

    /// <summary>Decodes the image file into a texture no larger than maxSize on either side; null if it cannot be read.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath)) return null;
        var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(imagePath) };
        if (!texture.LoadImage(File.ReadAllBytes(imagePath))) return null;
        if (maxSize <= 0 || Math.Max(texture.width, texture.height) <= maxSize) return texture;
        float scale = (float)maxSize / Math.Max(texture.width, texture.height);
        var smaller = new Texture2D(Math.Max(1, (int)(texture.width * scale)), Math.Max(1, (int)(texture.height * scale))) { name = texture.name };
        smaller.ResizeFrom(texture);
        return smaller;
    }

    internal static string PickImage(string title)
    {
        var paths = SFB.StandaloneFileBrowser.OpenFilePanel(title, "", new[] { new SFB.ExtensionFilter("Image Files", "png", "jpg", "jpeg") }, false);
        return paths.Length > 0 ? paths[0] : null;
    }
}

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void MediaPickCallback(string path);

    /// <summary>Asks the Chooser for an image file; the callback gets its path (null when cancelled) at the next frame.</summary>
    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        var path = NativeCamera.PickImage(string.IsNullOrEmpty(title) ? "Choose a picture" : title);
        Player.Post(() => callback?.Invoke(path));
        return Permission.Granted;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false) =>
        NativeCamera.LoadImageAtPath(imagePath, maxSize, markTextureNonReadable, generateMipmaps, linearColorSpace);
}
