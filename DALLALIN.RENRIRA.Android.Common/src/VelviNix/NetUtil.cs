/*
 * Sends form-urlencoded POST bodies through Flurl and returns the response text, with a second
 * method that also returns the HTTP status code. Both methods build the request the same way:
 * fixed headers, a user agent taken from the shared user_agent field or else from
 * GetDefaultUserAgent, and a timeout read from ConfigHelper.LORRATECTimeOut. Every failure is
 * logged and then rethrown to the caller. A finally block then logs the url, the body, and either
 * the error text or the response text.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Flurl.Http;

namespace VelviNix
{
    static class NetUtil
    {
        /// <summary>
        /// Accepts a certificate only when there are no policy errors.
        /// </summary>
        static bool ValidateServerCertificate(Object sender, X509Certificate certificate,
            X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Global user agent set through VelviNixApi.SetUserAgent; blank means the default is
        /// tried.
        /// </summary>
        public static string user_agent = string.Empty;

        /// <summary>
        /// Posts the body and returns the raw response text; the elapsed time, the body and the
        /// response or error are always logged, even when it throws.
        /// </summary>
        public static async Task<string> Post(string url, string body)
        {
            var watch = Stopwatch.StartNew();
            string responseData = null;
            string errorDetail = null;
            // The setting is treated as seconds and turned into milliseconds, so 30 becomes 30000.
            // That value is both the request timeout and the figure written to the log.
            var timeOut = ConfigHelper.LORRATECTimeOut * 1000;
            try
            {
                // Calling WithHeader on the url string creates the Flurl request. The later
                // WithHeader and WithTimeout calls configure that same request object, which is
                // why their return values are not kept.
                var httpRequest = url
                    .WithHeader("ContentType", "application/x-www-form-urlencoded")
                    .WithHeader("Method", "POST");

                // Any non-whitespace shared user_agent wins. Otherwise the default is tried, and
                // when both are blank no user agent header is added.
                if (!string.IsNullOrWhiteSpace(user_agent))
                {
                    httpRequest.WithHeader("UserAgent", user_agent);
                }
                else
                {
                    var defaultUserAgent = GetDefaultUserAgent();
                    if (!string.IsNullOrWhiteSpace(defaultUserAgent))
                    {
                        httpRequest.WithHeader("UserAgent", defaultUserAgent);
                    }
                }
                httpRequest.WithTimeout(TimeSpan.FromMilliseconds(timeOut));
                // The body is sent unchanged as UTF-8, so the caller must already have
                // form-encoded it, for example "a=1&b=2".
                var postContent = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
                // A non-success status from Flurl is thrown as an exception and lands in the
                // generic catch.
                var httpResponse = await httpRequest.PostAsync(postContent);
                responseData = await httpResponse.ResponseMessage.Content.ReadAsStringAsync();

            }
            catch (WebException ex)
            {
                VelviNixApi.Log($"支付异常:{ex.ToString()}");
                // When the exception carries no response, responseData stays null and only the
                // exception text is kept for the log.
                using (var response = (HttpWebResponse)ex.Response)
                {
                    if (response != null)
                    {
                        using (var responseStream = response.GetResponseStream())
                        {
                            responseData = await new StreamReader(responseStream).ReadToEndAsync();
                        }
                    }
                    errorDetail = ex.ToString();
                }
                // The bare throw keeps the original stack trace. The finally block still runs
                // before the exception leaves, and the return below is reached only on success.
                throw;
            }
            catch (Exception ex)
            {
                VelviNixApi.Log($"支付异常:{ex.ToString()}");
                // Timeouts and HTTP errors raised by Flurl arrive here, so responseData stays null
                // and the log shows the full exception text.
                errorDetail = ex.ToString();
                throw;
            }
            finally
            {
                // When there was no error, the response text is logged in place of the error
                // detail.
                errorDetail = errorDetail ?? responseData;
                watch.Stop();
                // The elapsed time covers building the request, sending it and reading the body,
                // up to the moment the finally block runs.
                var span = watch.ElapsedMilliseconds;
                VelviNixApi.Log($"向示例支付发送请求[耗时:{span}ms,超时设置:{timeOut}ms]，url：{url}, " + " \r\n请求参数：" + $"{body}，\r\n响应：\r\n{errorDetail}");
            }
            return responseData;


        }


        /// <summary>
        /// Same as Post but also returns the HTTP status, which stays 0 if no response arrived;
        /// unlike Post, it logs no timing.
        /// </summary>
        public static async Task<Tuple<string,HttpStatusCode>> PostReturnStatusCode(string url, string body)
        {
            string responseData = null;
            string errorDetail = null;
            // The status is assigned only after a response arrives, and every failure path
            // rethrows, so the tuple is only built after this assignment.
            HttpStatusCode statusCode = 0;
            var timeOut = ConfigHelper.LORRATECTimeOut * 1000;
            try
            {
                var httpRequest = url
                    .WithHeader("ContentType", "application/x-www-form-urlencoded")
                    .WithHeader("Method", "POST");

                if (!string.IsNullOrWhiteSpace(user_agent))
                {
                    httpRequest.WithHeader("UserAgent", user_agent);
                }
                else
                {
                    var defaultUserAgent = GetDefaultUserAgent();
                    if (!string.IsNullOrWhiteSpace(defaultUserAgent))
                    {
                        httpRequest.WithHeader("UserAgent", defaultUserAgent);
                    }
                }
                httpRequest.WithTimeout(TimeSpan.FromMilliseconds(timeOut));
                var postContent = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
                var httpResponse = await httpRequest.PostAsync(postContent);
                var responseMessage = httpResponse.ResponseMessage;
                // The status is captured before the body is read, from the same response message.
                statusCode = responseMessage.StatusCode;
                responseData = await responseMessage.Content.ReadAsStringAsync();


            }
            catch (WebException ex)
            {
                VelviNixApi.Log($"支付异常:{ex.ToString()}");
                using (var response = (HttpWebResponse)ex.Response)
                {
                    if (response != null)
                    {
                        using (var responseStream = response.GetResponseStream())
                        {
                            responseData = await new StreamReader(responseStream).ReadToEndAsync();
                        }
                    }
                    errorDetail = ex.ToString();
                }
                throw;
            }
            catch (Exception ex)
            {
                VelviNixApi.Log($"支付异常:{ex.ToString()}");
                errorDetail = ex.ToString();
                throw;
            }
            finally
            {
                // As in Post, the response text is logged when no error detail was set.
                errorDetail = errorDetail ?? responseData;
                VelviNixApi.Log($"向示例支付发送请求，url：{url}, " + " \r\n请求参数：" + $"{body}，\r\n响应：\r\n{errorDetail}");
            }
            // The tuple pairs the body with its status, for example ("ok", HttpStatusCode.OK).
            return Tuple.Create(responseData, statusCode);


        }

        /// <summary>
        /// Both request methods call this only when user_agent is blank. Any text returned here
        /// would be sent as the user agent header on those requests.
        /// </summary>
        private static string GetDefaultUserAgent()
        {
            // Always empty, so no user agent header is sent unless one was set.
            return string.Empty;
        }
    }
}
