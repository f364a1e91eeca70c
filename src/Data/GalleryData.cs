/*
 * Models a gallery response: one Category, a list of SubCategory entries with icon and default
 * image URLs, and a list of Images ordered by display_order. GalleryImage is a separate flat
 * record with no JSON attributes. Its Category is a plain string rather than the Category type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace WOK.Data
{
    public class GalleryData
    {
        [JsonProperty("category")]
        public Category Category;
        [JsonProperty("categories")]
        public List<SubCategory> Categories;
        [JsonProperty("images")]
        public List<Images> Images;
    }

    public class Category
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("name")]
        public string Name;
    }

    public class SubCategory
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("icon_url")]
        public string IconUrl;
        [JsonProperty("default_image")]
        public string DefaultImage;
    }

    /// <summary>
    /// One image in the gallery response. DisplayOrder comes from "display_order".
    /// </summary>
    public class Images
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("image_url")]
        public string ImageUrl;
        [JsonProperty("display_order")]
        public int DisplayOrder;
    }

    /// <summary>
    /// Has no JsonProperty attributes, so Json.NET would match its fields by their own names.
    /// Category here is a string, not the Category class above.
    /// </summary>
    public class GalleryImage
    {
        public string Id;
        public string ImageUrl;
        public string Category;
    }
}
