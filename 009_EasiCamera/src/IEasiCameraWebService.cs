using System.Threading.Tasks;
using Sytazo.Net.Http;

namespace EasiCamera
{
    /// <summary>
    /// 易展摄像头所有对外 Web 请求服务
    /// </summary>
    public interface IEasiCameraWebService
    {
        /// <summary>
        /// 主机
        /// </summary>
        string Host { get; set; }

        /// <summary>
        /// 获取响应
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<TResponse> GetAsync<TResponse>(HttpRequest request)
            where TResponse : HttpResponse, new();

        /// <summary>
        /// 返回响应
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<TResponse> PostAsync<TResponse>(HttpRequest request)
            where TResponse : HttpResponse, new();
    }
}
