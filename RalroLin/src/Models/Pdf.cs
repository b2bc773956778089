/*
 * Describes a document entry with a remote Url and an optional LocalPath, plus poster, level,
 * category, release and rating data; Id comes from BaseEntity.
 */
using Newtonsoft.Json;
using System;

namespace RalroLin.Models
{
    public class Pdf:BaseEntity
    {
        public string Title { get; set; }

        public string Url { get; set; }

        public string OriginalTitle { get; set; }

        public string PosterPath { get; set; }

        public string BackdropPath { get; set; }

        public string Level { get; set; }

        public string Category { get; set; }

        public DateTimeOffset ReleaseDate { get; set; }

        public float VoteAverage { get; set; }

        /// <summary>
        /// Kept separate from Url, so a local file path can be stored beside the remote address.
        /// </summary>
        public string LocalPath { get; set; }
        
        public bool IsNewRelease { get; set; }
    }
}
