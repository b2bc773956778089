/*
 * Carries the fields of a login result. Json.NET attributes map the JSON keys id, auth_token,
 * level, userName and expires_in onto these property names, and properties without attributes bind
 * by their own names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalroLin.Models
{
    public class AuthenticationTicket
    {
        [JsonProperty("id")]
        public string UserId { get; set; }

        [JsonProperty("auth_token")]
        public string AccessToken { get; set; }

        [JsonProperty("level")]
        public string UserLevel { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        public Package Package { get; set; }

        /// <summary>
        /// Stays false unless a setter or a matching JSON key changes it.
        /// </summary>
        public bool IsPrincipalUser { get; set; } = false;

        /// <summary>
        /// Because this is a DateTimeOffset, the value is held as a point in time rather than as a
        /// count of seconds.
        /// </summary>
        [JsonProperty("expires_in")]
        public DateTimeOffset ExpiresIn { get; set; }

        public List<AppUserDeviceInfo> Devices { get; set; }
    }
}
