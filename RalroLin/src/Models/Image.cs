/*
 * Describes an image's file path, pixel size, aspect ratio and vote figures, with each property
 * bound to a snake-case JSON key; these auto-properties raise no change events.
 */
using Newtonsoft.Json;
using Prism.Mvvm;

namespace RalroLin.Models
{
    public class Image : BindableBase
    {
        /// <summary>
        /// Stored on its own, so nothing here keeps it equal to Width divided by Height; for
        /// example, 1280 by 720 gives about 1.78.
        /// </summary>
        [JsonProperty(PropertyName = "aspect_ratio")]
        public float AspectRatio { get; set; }

        [JsonProperty(PropertyName = "file_path")]
        public string FilePath { get; set; }

        [JsonProperty(PropertyName = "height")]
        public int Height { get; set; }

        [JsonProperty(PropertyName = "vote_average")]
        public float VoteAverage { get; set; }

        [JsonProperty(PropertyName = "vote_count")]
        public int VoteCount { get; set; }

        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }
    }
}
