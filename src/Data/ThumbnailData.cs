/*
 * Pairs a name with a Texture2D thumbnail.
 */
using UnityEngine;

namespace WOK.Data
{
    public class ThumbnailData
    {
        public string Name;
        public Texture2D Image;
    }
}
