/*
 * Wraps one WebService created in the constructor and passes GET and POST calls straight through
 * to it, so every call made through this class uses that same instance and its Host. Reading Host
 * returns the wrapped service's value, and setting Host writes to it.
 */
using System;
using System.Threading.Tasks;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;

namespace EasiCamera.Business
{
    public class EasiCameraWebService : IEasiCameraWebService
    {
        private readonly WebService _webService;

        public EasiCameraWebService()
        {
            _webService = new WebService();
        }

        public string Host
        {
            get { return _webService.Host; }
            set
            {
                // The host is written only when it differs from the current one, so setting the
                // same value again leaves the wrapped service unchanged.
                if (_webService != null && value != _webService.Host)
                {
                    _webService.Host = value;
                }
            }
        }

        public async Task<TResponse> GetAsync<TResponse>(HttpRequest request) where TResponse : HttpResponse, new()
        {
            return await _webService.GetAsync<TResponse>(request);
        }

        public async Task<TResponse> PostAsync<TResponse>(HttpRequest request) where TResponse : HttpResponse, new()
        {
            return await _webService.PostAsync<TResponse>(request);
        }
    }
}
