/*
 * Describes the backend's HTTP endpoints for login, password change, password reset, and listing
 * or fetching PDFs, videos or any keyed collection. Refit builds the implementation from these
 * attributes. Every call sends an Accept: application/json header, returns the raw
 * HttpResponseMessage for the caller to inspect, and takes a CancellationToken. Authenticated
 * calls take the whole Authorization header value as a plain string.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace RalroLin.Services
{
    [Headers("Accept: application/json")]
    public interface IUserService
    {
        /// <summary>
        /// Login sends no Authorization header; the dictionary is serialized as the request body.
        /// </summary>
        [Post("/api/v2/v2auth/login")]
        Task<HttpResponseMessage> SignIn(
            [Body] Dictionary<string, object> data,
            CancellationToken cancellationToken
        );

        [Post("/api/accounts/changepassword")]
        Task<HttpResponseMessage> ChangePassword(
            [Body] Dictionary<string, object> data,
            [Header("Authorization")] string token,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// The single string is serialized as the body, so it goes out as a quoted JSON string
        /// value rather than an object.
        /// </summary>
        [Post("/api/accounts/resetpassword")]
        [Headers("Content-Type: application/json")]
        Task<HttpResponseMessage> ResetPassword(
            [Body(BodySerializationMethod.Serialized)] string data,
            CancellationToken cancellationToken
        );

        [Get("/api/pdf")]
        Task<HttpResponseMessage> GetPdfs(
            [Header("Authorization")] string token,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// The id argument fills the {id} route segment.
        /// </summary>
        [Get("/api/pdf/{id}")]
        Task<HttpResponseMessage> GetPdf(
            string id,
            [Header("Authorization")] string token,
            CancellationToken cancellationToken
        );

        [Get("/api/video")]
        Task<HttpResponseMessage> GetVideos(
            [Header("Authorization")] string token,
            CancellationToken cancellationToken
        );

        [Get("/api/video/{id}")]
        Task<HttpResponseMessage> GetVideo(
            string id,
            [Header("Authorization")] string token,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// The key fills the segment right after /api, so key "pdf" reaches the same path as
        /// GetPdfs.
        /// </summary>
        [Get("/api/{key}")]
        Task<HttpResponseMessage> GetAll(
            string key,
            [Header("Authorization")] string token,
            CancellationToken cancellationToken
        );
    }
}
