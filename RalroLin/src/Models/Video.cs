/*
 * Describes a video entry with its Url, images, release date, rating, Group and VideoNumber; Id
 * comes from BaseEntity, and these auto-properties raise no change events.
 */
using System;

namespace RalroLin.Models
{
    public class Video : BaseEntity
    {
        public string Title { get; set; }

        public string Url { get; set; }

        public string PosterPath { get; set; }

        public string OriginalTitle { get; set; }

        public string BackdropPath { get; set; }

        public DateTimeOffset ReleaseDate { get; set; }

        public float VoteAverage { get; set; }
                
        public string Group { get; set; }

        public int VideoNumber { get; set; }
    }
}
