/*
 * Maps an occasion's id, name, icon URL and default image URL from JSON. It also holds two Sprites
 * built from downloaded textures by the two setters.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace WOK.Data
{
    public class Occasion
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("icon_url")]
        public string Icon;
        [JsonProperty("default_image")]
        public string Image;

        public Sprite IconImage;
        public Sprite DefaultImage;

        /// <summary>
        /// Wraps the whole texture in a Sprite with its pivot at Vector2.zero, the bottom-left
        /// corner. The image must not be null, because its width and height are read.
        /// </summary>
        public void SetIconImage(Texture2D image)
        {
            IconImage = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
        }
        
        /// <summary>
        /// Same construction as SetIconImage, but stores the result in DefaultImage.
        /// </summary>
        public void SetDefaultImage(Texture2D image)
        {
            DefaultImage = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
        }
    }
}
