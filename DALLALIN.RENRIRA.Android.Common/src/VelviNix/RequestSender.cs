/*
 * Posts gateway requests and turns the JSON replies into typed ApiResponse objects. Send signs the
 * sorted parameters, appends the signature and posts a form body; SendNoSign posts a prepared body
 * unchanged. Both pass the reply to Parse. Parse throws VelviNixException on a blank, malformed or
 * null reply, and also on business failure when the constructor flag is set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace VelviNix
{
    /// <summary>
    /// 发送网关请求：参数（含 sign = 商户私钥 SHA256withRSA 签名）以表单形式 POST，应答为 JSON
    /// </summary>
    public class RequestSender
    {
        private readonly bool _forceErrorOnBusinessFailed;

        public RequestSender(bool forceErrorOnBusinessFailed)
        {
            _forceErrorOnBusinessFailed = forceErrorOnBusinessFailed;
        }

        public async Task<T> Send<T>(string url, string privateKey, string aesKey, ApiParam param) where T : ApiResponse
        {
            var dic = param.ToSortedDictionaryForSign();
            // The signature covers only non-empty values and is computed before sign is added; Add
            // throws if the parameters already hold a sign key.
            dic.Add("sign", DALLALIN.RENRIRA.Android.Common.RSAFromPkcs8.sign(Signer.GetSignContent(dic), privateKey, "utf-8"));
            // Values are escaped in the body but signed unescaped, and empty values are sent even
            // though they are not signed.
            var body = string.Join("&", dic.Select(o => $"{o.Key}={Uri.EscapeDataString(o.Value)}"));
            return Parse<T>(await NetUtil.Post(url, body));
        }

        public async Task<T> SendNoSign<T>(string url, string privateKey, string aesKey, string body, List<HttpStatusCode> ignoreHttpStatusCodes) where T : ApiResponse, new()
        {
            var response = await NetUtil.PostReturnStatusCode(url, body);
            // An empty reply with a listed status code becomes a synthetic result with both codes
            // "0" and is never parsed; a null list disables this.
            if (string.IsNullOrWhiteSpace(response.Item1) && ignoreHttpStatusCodes != null && ignoreHttpStatusCodes.Contains(response.Item2))
            {
                return new T { resp_code = "0", result_code = "0" };
            }
            return Parse<T>(response.Item1);
        }

        private T Parse<T>(string response) where T : ApiResponse
        {
            if (string.IsNullOrWhiteSpace(response))
            {
                throw new VelviNixException("支付网关无应答");
            }
            T result;
            try
            {
                result = JsonConvert.DeserializeObject<T>(response);
            }
            catch (JsonException ex)
            {
                throw new VelviNixException($"支付网关应答格式错误:{ex.Message}");
            }
            if (result == null)
            {
                throw new VelviNixException("支付网关应答为空");
            }
            if (_forceErrorOnBusinessFailed && !result.BusinessSuccessful)
            {
                throw new VelviNixException(result.Msg);
            }
            return result;
        }
    }
}
