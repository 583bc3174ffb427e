/*
 * Error kinds named after WeChat Pay error code strings, numbered locally as NONE (-1) and 0–23. A
 * returned code string therefore has to be matched by name, not by number. The default value 0 is
 * SYSTEMERROR, not NONE.
 */
using DALLALIN.RENRIRA.Android.Common.Attributes;

namespace DALLALIN.RENRIRA.Android.Model;

public enum WxPayErrCode
{
    NONE = -1,
    SYSTEMERROR = 0,
    PARAM_ERROR = 1,
    ORDERPAID = 2,
    NOAUTH = 3,
    AUTHCODEEXPIRE = 4,
    NOTENOUGH = 5,
    NOTSUPORTCARD = 6,
    ORDERCLOSED = 7,
    ORDERREVERSED = 8,
    BANKERROR = 9,
    USERPAYING = 10,
    AUTH_CODE_ERROR = 11,
    AUTH_CODE_INVALID = 12,
    XML_FORMAT_ERROR = 13,
    REQUIRE_POST_METHOD = 14,
    SIGNERROR = 15,
    LACK_PARAMS = 16,
    NOT_UTF8 = 17,
    BUYER_MISMATCH = 18,
    APPID_NOT_EXIST = 19,
    MCHID_NOT_EXIST = 20,
    OUT_TRADE_NO_USED = 21,
    APPID_MCHID_NOT_MATCH = 22,
    INVALID_REQUEST = 23
}
