/*
 * Contract for fetching videos, PDFs or any keyed collection, and for sign-in, password change and
 * password reset. Each call returns the raw HTTP response and takes a Fusillade request priority.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Fusillade;

namespace RalroLin.Services
{
    public interface IApiManager
    {
        Task<HttpResponseMessage> GetVideos(Priority priority = Priority.UserInitiated);

        /// <summary>
        /// Unlike most calls here, GetPdfs and ChangePassword give no default priority, so callers
        /// must pass one.
        /// </summary>
        Task<HttpResponseMessage> GetPdfs(Priority priority);

        Task<HttpResponseMessage> GetAll(string key, Priority priority = Priority.UserInitiated);

        Task<HttpResponseMessage> SignIn(Dictionary<string, object> data, Priority priority = Priority.UserInitiated);

        Task<HttpResponseMessage> ChangePassword(Dictionary<string, object> data, Priority priority);

        Task<HttpResponseMessage> ResetPassword(string email, Priority priority = Priority.UserInitiated);
    }
}
