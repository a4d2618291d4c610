/*
 * Sends a body by HTTP POST in UTF-8 and returns the response text. The private Post does the
 * work. DoPostJson turns a WebException into the NetworkError string, PostHttp lets exceptions
 * escape, and PostHttpReturnCode wraps the call so that failures come back as Code -100.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace COSystemLib.Base
{
    /// <summary>
    /// 以 HTTP POST 发送 JSON
    /// </summary>
    public class DoHttpPost
    {
        /// <summary>
        /// 网络异常时 DoPostJson 的返回值
        /// </summary>
        public const string NetworkError = "-10001";

        private static string Post(string url, string body, string contentType, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            request.Timeout = timeout;
            // A null body is sent as zero bytes, and ContentLength is the UTF-8 byte count, not
            // the character count.
            byte[] data = Encoding.UTF8.GetBytes(body ?? string.Empty);
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // The response is decoded as UTF-8 whatever charset the server declares.
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 发送 JSON，返回应答内容；网络异常返回 -10001
        /// </summary>
        public static string DoPostJson(string json, string url)
        {
            try
            {
                // The timeout is 100000 ms, which is 100 seconds.
                return Post(url, json, "application/json;charset=utf-8", 100000);
            }
            catch (WebException)
            {
                // Only WebException is caught; other errors, such as a malformed URL, still throw.
                return NetworkError;
            }
        }

        /// <summary>
        /// 发送内容，返回应答内容；失败时抛出异常
        /// </summary>
        public string PostHttp(string url, string body, string contentType)
        {
            return Post(url, body, contentType, 100000);
        }

        /// <summary>
        /// 发送内容：成功 Code 为 100，ReturnData 为应答内容；失败 Code 为 -100，Summary 为原因
        /// </summary>
        public ReturnCode PostHttpReturnCode(string url, string body, string contentType, int timeout)
        {
            return ReturnCode.Of(() => Post(url, body, contentType, timeout));
        }
    }
}
