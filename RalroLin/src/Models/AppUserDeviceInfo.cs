/*
 * Holds descriptive fields for one device linked to a user, and stamps UpdatedAt with the current
 * UTC time when an instance is created.
 */
using System;

namespace RalroLin.Models
{
    public class AppUserDeviceInfo
    {
        public AppUserDeviceInfo()
        {
            // This is only a default: an object initializer or a deserializer that sets UpdatedAt
            // afterwards replaces it.
            this.UpdatedAt = DateTimeOffset.UtcNow;
        }

        public string AppUserId { get; set; }
        public bool IsPrincipalUser { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string Name { get; set; }
        public string VersionString { get; set; }
        public string Platform { get; set; }
        public string Idiom { get; set; }
        public string Color { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
    }
}
