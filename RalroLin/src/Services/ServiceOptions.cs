/*
 * Holds a base URL and a DecompressionMethods flags value, which can combine GZip and Deflate.
 */
using System.Net;

namespace RalroLin.Services
{
    public class ServiceOptions : IServiceOptions
    {
        public string BaseUrl { get; set; }
        public DecompressionMethods Compression { get; set; }
    }
}
