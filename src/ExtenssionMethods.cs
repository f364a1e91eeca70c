/*
 * Extension helpers for Unity images and UI: downloading a texture from a URL inside a coroutine,
 * reading one from the persistent data folder, making a width-scaled copy and testing whether a
 * RectTransform appears on screen. Both texture loaders report through a callback instead of a
 * return value. The remote loader passes null for an empty path, a failed request or a missing
 * texture.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;


public static class ExtenssionMethods
{
    /// <summary>
    /// Returns an iterator, so it only does work when run as a coroutine, for example through
    /// StartCoroutine.
    /// </summary>
    public static IEnumerator GetRemoteTexture(this string path, Action<Texture2D> onResult)
    {
        if (!string.IsNullOrEmpty(path))
        {
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(path))
            {
                yield return www.SendWebRequest();
                if (www.result == UnityWebRequest.Result.Success)
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(www);
                    if (texture != null)
                    {
                        // The texture is named after its source URL.
                        texture.name = path;
                        onResult?.Invoke(texture);
                    }
                    else
                    {
                        onResult?.Invoke(null);
                    }

                }
                else
                {
                    onResult?.Invoke(null);
                }
                www.Dispose();
            }


        }
        else
        {
            onResult?.Invoke(null);
        }
    }

    public static void GetLocalTexture(this string fileName, Action<Texture2D> OnResult)
    {
        // File.ReadAllBytes throws when the file does not exist, so the callback is not reached in
        // that case.
        var bytes = File.ReadAllBytes(Application.persistentDataPath + "/" + fileName);

        // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image.
        var texture = new Texture2D(1, 1);
        texture.LoadImage(bytes);
        texture.name = "Loaded_From_Local_Image_" + fileName;

        OnResult?.Invoke(texture);
    }

    public static Texture2D ResizedCopy(this Texture2D texture, int targetWidth)
    {
        float ratio = (float)texture.width / texture.height;
        // Height keeps the aspect ratio: a 400x200 source has ratio 2, so a target width of 100
        // gives height 50.
        int targetHeight = Mathf.RoundToInt(targetWidth/ratio);
        Texture2D result =   new Texture2D(targetWidth, targetHeight);
              
        Graphics.ConvertTexture(texture, result);
        result.name = texture.name;

        return result;           
    }

    public static bool IsVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        // One corner inside the screen rectangle is enough to count as visible.
        return rectTransform.CountCornersVisibleFrom(camera) > 0;
    }

    static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        Rect screenBounds = new(0f, 0f, Screen.width, Screen.height); // Screen space bounds (assumes camera renders across the entire screen)
        Vector3[] objectCorners = new Vector3[4];
        rectTransform.GetWorldCorners(objectCorners);

        int visibleCorners = 0;
        Vector3 tempScreenSpaceCorner; // Cached
        for (int i = 0; i < objectCorners.Length; i++) // For each corner in rectTransform
        {
            tempScreenSpaceCorner = camera.WorldToScreenPoint(objectCorners[i]); // Transform world space position of corner to screen space
            if (screenBounds.Contains(tempScreenSpaceCorner)) // If the corner is inside the screen
            {
                visibleCorners++;
            }
        }
        return visibleCorners;
    }

}
