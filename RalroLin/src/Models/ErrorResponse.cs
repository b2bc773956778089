/*
 * Maps a JSON login_failure string array onto LoginFailure.
 */
using Newtonsoft.Json;

namespace RalroLin.Models
{
    public class ErrorResponse
    {
        [JsonProperty("login_failure")]
        public string[] LoginFailure { get; set; }
    }
}
