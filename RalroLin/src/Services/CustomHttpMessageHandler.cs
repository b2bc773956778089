/*
 * Supplies an HttpClientHandler as the inner handler, with automatic decompression taken from the
 * service options.
 */
using System.Net.Http;
using RalroLin.Protocols;

namespace RalroLin.Services
{
    public class CustomHttpMessageHandler : DelegatingHandler, ICustomHttpMessageHandler
    {
        public CustomHttpMessageHandler(IServiceOptions options)
        {
            InnerHandler = new HttpClientHandler
            {
                AutomaticDecompression = options.Compression
            };
        }
    }
}
