using System;
using System.Collections.Concurrent;
using System.Net.Http;
using Fusillade;
using RalroLin.Protocols;
using Refit;

namespace RalroLin.Services
{
    /// <summary>
    /// Builds one Refit client of T per priority, each over the shared message handler and the
    /// configured base address.
    /// </summary>
    public class ApiService<T> : IApiService<T>
    {
        private readonly ConcurrentDictionary<Priority, T> _clients = new ConcurrentDictionary<Priority, T>();
        private readonly IServiceOptions _options;
        private readonly HttpMessageHandler _handler;

        public ApiService(IServiceOptions options, ICustomHttpMessageHandler handler)
        {
            _options = options;
            _handler = (HttpMessageHandler)handler;
        }

        public T GetApi(Priority priority)
        {
            return _clients.GetOrAdd(priority, _ =>
                RestService.For<T>(new HttpClient(_handler, false) { BaseAddress = new Uri(_options.BaseUrl) }));
        }
    }
}
