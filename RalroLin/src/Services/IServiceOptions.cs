/*
 * Supplies the base URL and the HTTP decompression methods a client is configured with.
 */
using System.Net;

namespace RalroLin.Services
{
    public interface IServiceOptions
    {
        string BaseUrl { get; }

        DecompressionMethods Compression { get; }
    }
}
