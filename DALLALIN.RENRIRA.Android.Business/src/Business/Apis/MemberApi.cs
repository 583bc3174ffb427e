/*
 * Wraps the member, member-card, gift-card, coupon, point and recharge operations of a back-office
 * service, with one method per endpoint. Most methods build an anonymous object from their
 * arguments and add store number, POS number, worker number and terminal type read from the shared
 * BusinessDataCache.Cache.Authc and BusinessConsts state. They then pass that object and a dotted
 * endpoint name to the inherited Post and return its reply, typed as the requested model. The
 * class keeps no state of its own, so every call reads the cached authentication and worker data
 * at the moment it runs, and that data must be loaded before any call. Several operations come as
 * a check or query endpoint plus a matching endpoint that carries out the operation, and the pay
 * check variants send the very same body as the payment.
 */
using System;
using DALLALIN.RENRIRA.Android.Model;
using System.Threading.Tasks;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using Flurl.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using DALLALIN.RENRIRA.Android.Model.VModels;
using DALLALIN.RENRIRA.Android.Model.VModels.Api;
using DALLALIN.RENRIRA.Android.Common;
using System.Linq;

namespace DALLALIN.RENRIRA.Android.Business.Apis
{
    /// <summary>
    /// Has no fields, and every method reads the static caches afresh. Most methods are not async,
    /// so an exception raised while the request is built (for example a null Authc, Worker or
    /// argument) is thrown straight to the caller. The async methods (MemberTradeQuery,
    /// QueryMemberInfo and the two Plus methods) put such an exception into the returned task
    /// instead.
    /// </summary>
    public class MemberApi : BaseApi
    {
        #region 会员积分支付
        /// <summary>
        /// 会员积分支付
        /// </summary>
        /// <param name="tradeNo">唯一编号</param>
        /// <param name="memberId">会员ID</param>
        /// <param name="mobile">手机号</param>
        /// <param name="cardNo">卡号</param>
        /// <param name="isNoPwd">是否免密</param>
        /// <param name="passwd">支付密码</param>
        /// <param name="totalAmount">支付金额</param>
        /// <param name="pointValue">使用积分总额</param>
        /// <param name="exchangeRate">兑换金额比例</param> 
        /// <returns></returns>
        public Task<MemberPointPayResponse> MemberPointPay(string tradeNo,string memberId,string mobile,string cardNo,bool isNoPwd,string passwd,int totalAmount,int pointValue,decimal exchangeRate, bool isCheck = false)
        {
            // With isCheck set, the same body goes to "member.point.pay.check" instead of
            // "member.point.pay". The check can therefore be run first with exactly the payload
            // the real payment will send.
            var url = isCheck ? "member.point.pay.check":"member.point.pay";
            // isNoPwd goes out as the integer 1 or 0, not as a boolean. passwd is sent exactly as
            // passed, without the UrlEncode that MemberConsume applies. totalAmount, pointValue
            // and exchangeRate are forwarded independently, and the method does not derive any of
            // them from the others.
            var data = new
            {
                tradeNo = tradeNo,
                memberId = memberId,
                mobile = mobile,
                cardNo = cardNo,
                isNoPwd = isNoPwd ? 1 : 0,
                passwd = passwd,
                totalAmount = totalAmount,
                pointValue = pointValue,
                exchangeRate = exchangeRate,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // The task from Post is returned without being awaited, so a failed request only
            // surfaces when the caller awaits the result.
            return this.Post<MemberPointPayResponse>(url, data);
        }
        #endregion

        /// <summary>
        /// 电子券卡券查询(新接口会员销售单查询)
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="couponNo"></param>
        /// <param name="status">0全部 1未用</param>
        /// <returns></returns>
        public Task<ElecCouponResponse> ElecCouponList(string memberId, string couponNo, int status,int pageNumber,int pageSize)
        {
            // The coupon number is sent in the field named count, and a null couponNo becomes an
            // empty string. When memberId.IsNullOrEmpty() holds, the literal "0" is sent instead.
            // For example, couponNo null and memberId "" give count "" and memberId "0", together
            // with the given status and paging values.
            var request = new
            {
                status = status,
                pageSize = pageSize,
                pageNumber = pageNumber,
                count = couponNo ?? "",
                memberId = memberId.IsNullOrEmpty() ? "0" : memberId,
            };

            // The response is read as ElecCouponResponse. Paging is not done here: each page needs
            // its own call with the next pageNumber.
            return this.Post<ElecCouponResponse>("member.elecCoupon.newQuery",request);
        }

        
        /// <summary>
        /// Sends a list of coupon check details for one order. orderId goes out under the field
        /// name guid, next to orderNo.
        /// </summary>
        public Task<Dictionary<string, object>> ElecCouponChargeOff(string orderId,string orderNo,string memberId, string cardNo, List<ElecCouponCheckDetail> details)
        {
            // details is passed as the list object itself, so its items are sent as they are at
            // the moment Post reads them. storeNo here is filled from BusinessConsts.StoreId, not
            // from the Authc StoreNo that most other calls use.
            var request = new
            {
                guid = orderId,
                orderNo = orderNo,
                details = details,
                memberId=memberId,
                cardNo=cardNo,
                storeNo = BusinessConsts.StoreId,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                terminalType = BusinessConsts.CurrentTerminalType
            };

            // The reply is an untyped dictionary, so callers must look up result keys by name.
            return this.Post<Dictionary<string,object>>("order.elecCoupon.check.extend", request);
        }

        /// <summary>
        /// 会员卡类型列表
        /// </summary>
        /// <returns></returns>
        public Task<List<MemberCardType>> GetMemberCardList()
        {
            // The only filter is the store id, read from BusinessConsts.Store.Id, which throws if
            // Store is null.
            var request = new
            {
                storeId = BusinessConsts.Store.Id
            };
            // Returns the card types for the current store as a plain list, not a paged wrapper.
            return this.Post<List<MemberCardType>>("member.card.type", request);
        }

        /// <summary>
        /// 会员小额充值营销查询
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="receivableAmount"></param>
        /// <returns></returns>
        public Task<MemberSmallRechargeResponse> GetMemberSmallRecharge(string cardNo, decimal receivableAmount)
        {
            // status is always 0 here. receivableAmount is passed as a decimal so the endpoint can
            // choose marketing offers against the amount due.
            var request = new
            {
                cardNo = cardNo,
                status = 0,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType,
                receivableAmount = receivableAmount
            };
            return this.Post<MemberSmallRechargeResponse>("member.small.recharge.marketing.query", request);
        }

        /// <summary>
        /// 会员小额充值
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<MemberCardRechargeResponse> MemberCardSmallRecharge(MemberSmallRechargeRequest request)
        {
            // Copies the fields of the caller's MemberSmallRechargeRequest one by one and adds the
            // terminal context. A null request throws at the first property read. uploadFlag is
            // always 0.
            var req = new
            {
                tradeNo = request.TradeNo,
                cardNo = request.CardNo,
                rechargeAmount = request.RechargeAmount,
                actualAmount = request.ActualAmount,
                giftAmount = request.GiftAmount,
                payTypeNo = request.PayTypeNo,
                payTypeName = request.PayTypeName,
                schemeId = request.SchemeId,
                schemeDetailId = request.SchemeDetailId,
                uploadFlag = 0,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // SchemeId and SchemeDetailId come from the request object and are not looked up here,
            // so the caller fills them, typically from the GetMemberSmallRecharge result.
            return this.Post<MemberCardRechargeResponse>("member.small.recharge", req);
        }

        /// <summary>
        /// 会员购买记录（最近购买商品、常购商品、常购品牌）
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNumber"></param>
        /// <param name="purchaseTyhpe"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<Dictionary<string, object>>> GetMemberPurchasedProductList(string memberId, int pageSize, int pageNumber, MemberPurchaseType purchaseTyhpe)
        {
            // An enum value outside the three cases leaves url empty, and the post then goes to an
            // empty method name.
            var url = string.Empty;
            switch (purchaseTyhpe)
            {
                case MemberPurchaseType.最近购买商品记录:
                    url = "member.purchased.product.list";
                    break;
                case MemberPurchaseType.常购商品记录:
                    url = "member.purchased.product.sort.list";
                    break;
                case MemberPurchaseType.会员常购品牌记录:
                    url = "member.purchased.brand.sort.list";
                    break;
            }
            // The request body is the same for all three purchase types, and only the endpoint
            // chosen above differs. storeId comes from BusinessConsts.StoreId.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                memberId = memberId,
                pageSize = pageSize,
                pageNumber = pageNumber
            };
            // Each of the three endpoints is read into the same paged wrapper of dictionaries, so
            // callers read the row fields by key.
            return this.Post<BasePagerResponseData<Dictionary<string, object>>>(url, request);
        }

        /// <summary>
        /// 查询会员消费结果
        /// </summary>
        /// <param name="voucherNo"></param>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public async Task<MemberTradePayResponse> MemberTradeQuery(string voucherNo, string tradeNo)
        {
            // Looks up an earlier member payment by voucherNo and tradeNo, with the same store,
            // POS, worker and terminal fields that the payment request carried.
            var request = new
            {
                tradeNo = tradeNo,
                voucherNo = voucherNo,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // Because this method is async and awaits Post, a failure while building the request
            // (such as a null Authc) comes back as a faulted task rather than being thrown
            // synchronously.
            return await this.Post<MemberTradePayResponse>("member.trade.query", request);
        }

        /// <summary>
        /// 会员列表
        /// </summary>
        /// <returns></returns>
        public Task<BasePagerResponseData<MemberListResponse>> QueryMemberList(string levelId, string keyword, int pageNumber, int pageSize, int openStoreFlag, int status)
        {
            // Only the store number from Authc is added. No POS, worker or terminal type is sent,
            // unlike the payment calls. levelId, keyword, openStoreFlag and status are forwarded
            // unchanged as filters.
            var request = new
            {
                keyword = keyword,
                levelId = levelId,
                pageNumber = pageNumber,
                pageSize = pageSize,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                openStoreFlag = openStoreFlag,
                status = status
            };
            // Returns one page of MemberListResponse entries. The caller moves to the next page by
            // calling again with a larger pageNumber.
            return this.Post<BasePagerResponseData<MemberListResponse>>("member.list", request);
        }

        /// <summary>
        /// 会员消费
        /// </summary>
        /// <param name="pay"></param>
        /// <returns></returns>
        public Task<MemberTradePayResponse> MemberConsume(MemberCardPayEntity pay,bool isCheck=false)
        {
            // isCheck works as in MemberPointPay. "member.trade.pay.check" and "member.trade.pay"
            // receive identical bodies.
            var url = isCheck ? "member.trade.pay.check" : "member.trade.pay";
            // The password is URL-encoded before sending, so "12 3&" goes out as "12+3%26".
            // isNoPwd is turned into 1 or 0. A null pay object throws at the first property read.
            var data = new
            {
                tradeNo = pay.TradeNo,
                memberId = pay.MemberId,
                mobile = pay.Mobile,
                cardNo = pay.CardNo,
                isNoPwd = pay.IsNoPwd ? 1 : 0,
                passwd = System.Web.HttpUtility.UrlEncode(pay.Passwd),
                totalAmount = pay.TotalAmount,
                pointValue = pay.PointValue,
                storeNo= BusinessDataCache.Cache.Authc.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // Returns the Post task directly, so the check and the real payment are two separate
            // calls made by the caller.
            return this.Post<MemberTradePayResponse>(url, data);
        }

        /// <summary>
        /// 检测会员手机号码的验证码
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<string, string>> CheckMemberMessage(string memberMobile)
        {
            // Only the mobile number is sent, with no store, POS or worker context. The endpoint
            // name is the code-sending one, and the untyped string dictionary reply is returned as
            // is.
            return this.Post<Dictionary<string,string>>("member.verification.code.send", new
            {
                mobile = memberMobile
            }) ;
        }

        /// <summary>
        /// 会员-用券
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public Task<List<MemberGiftInfo>> QueryMemberGiftInfoList(string memberId="")
        {
            // memberId defaults to an empty string, so calling without an argument sends memberId
            // "" along with the store id.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                memberId = memberId
            };
            // The reply is a plain list of MemberGiftInfo, not a paged wrapper.
            return Post<List<MemberGiftInfo>>("member.gift.info.list",request);
        }

        /// <summary>
        /// 会员积分兑换商品
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="productList"></param>
        /// <returns></returns>
        public Task<MemberPointExchange> MemberGiftExchangeProduct(string memberId, string cardPwd, int isNoPwd, List<GiftExchangeProduct> productList)
        {
            // cardPwd is URL-encoded here, as in MemberConsume. isNoPwd is taken as an int from
            // the caller rather than converted from a bool, so the caller must pass 0 or 1 itself.
            // productList is sent as the list object.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                memberId = memberId,
                cardPwd = System.Web.HttpUtility.UrlEncode(cardPwd),
                isNoPwd=isNoPwd,//0://需要密码 1://免密 
                productList= productList,
            };
            // Returns a MemberPointExchange result, the same type that MemberGiftExchangeAmount
            // returns.
            return Post<MemberPointExchange>("member.gift.exchange.product", request);
        }

        /// <summary>
        /// 会员积分兑换电子券
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="cardPwd"></param>
        /// <param name="point"></param>
        /// <param name="exchangePointType"></param>
        /// <param name="description"></param>
        /// <param name="isNoPwd"></param>
        /// <returns></returns>
        public Task<MemberPointExchange> MemberGiftExchangeAmount(string cardNo,string cardPwd, decimal point,int exchangePointType,string description, int isNoPwd)
        {
            // Unlike MemberGiftExchangeProduct, cardPwd is sent without URL-encoding, and the card
            // is identified by cardNo instead of memberId. point is a decimal.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                cardNo = cardNo,
                cardPwd = cardPwd,
                isNoPwd=isNoPwd,//0://需要密码 1://免密 
                point =point,
                exchangePointType= exchangePointType,//0:会员积分 1:礼品卡积分
                description= description
            };
            // Shares its response type with the product exchange, so callers can treat both
            // exchange results the same way.
            return Post<MemberPointExchange>("member.gift.exchange.amount", request);
        }

        #region 会员操作

        /// <summary>
        /// Finds one member by a property name and keyword pair, both passed through unchanged.
        /// </summary>
        public async Task<Member> QueryMemberInfo(string property,string keyword,bool checkStatus = false)
        {
            // checkStatus is sent as the string "1" or "0", unlike the isNoPwd flags elsewhere,
            // which are sent as integers.
            var request = new
            {
                property = property,
                keyword = keyword,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType,
                checkStatus = checkStatus ? "1" : "0"
            };
            var mbr = await Post<Member>("member.query", request);
            // DefaultCard is the first card in CardList, or null when the list is null or empty.
            // Callers that read DefaultCard must handle null. Post is awaited here so that this
            // one field can be filled in before the member is returned. A null response from Post
            // would throw at this line.
            mbr.DefaultCard = mbr.CardList?.FirstOrDefault();
            return mbr;
        }



        /// <summary>
        /// 3根据手机号搜索会员
        /// </summary>
        /// <param name="property"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<Member>> QueryMemberInfoByMobile(string property, string keyword)
        {
            // This always asks for the first page of up to 10 members with status 0, so any
            // matches beyond ten are not returned.
            var request = new
            {
                property = property,
                keyword = keyword,
                pageNumber =1,
                status = 0,
                pageSize=10,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // The reply is a paged wrapper of Member. Unlike QueryMemberInfo, DefaultCard is not
            // filled in on these members, so code that reads DefaultCard must set it itself or use
            // QueryMemberInfo.
            return Post<BasePagerResponseData<Member>>("member.list.extend", request);
        }

        /// <summary>
        /// memberId is a long here, while most other methods take it as a string. tradeNo defaults
        /// to an empty string.
        /// </summary>
        public Task<BasePagerResponseData<MemberCardRechargeRecordInfo>> MemberRechargeRecordList(long memberId, int pageNumber, int pageSize,string tradeNo="")
        {
            // The request filters on memberId, tradeNo and status 1, and asks for the page given by
            // pageNumber and pageSize.
            var request = new
            {
                memberId = memberId,
                storeId = BusinessConsts.StoreId,
                terminalType= BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                status = 1,
                pageNumber= pageNumber,
                pageSize=pageSize,
                tradeNo=tradeNo,

            };
            // Returns one page of recharge records. The caller pages by repeating the call with
            // new pageNumber and pageSize values.
            return Post<BasePagerResponseData<MemberCardRechargeRecordInfo>>("member.recharge.list", request);
        }


        /// <summary>
        /// 修改会员密码
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<string, object>> MemberEditPassword(Member member,string oldPwd,string newPwd)
        {
            // verificationType is always the string "1". Both passwords are sent without encoding.
            // memberId is built from member.Id.ToString(), so a null member throws before any
            // request is made.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                verificationType="1",
                oldPassword=oldPwd,
                newPassword=newPwd,
                memberId=member.Id.ToString()
            };
            // The result is an untyped dictionary, and success or failure has to be read from its
            // keys or from the task's outcome.
            return Post<Dictionary<string, object>>("member.card.updatePwd", request);
        }

        /// <summary>
        /// 会员卡密码验证
        /// </summary>
        /// <returns></returns>
        public Task MemberVerificationPassword(string memberId, string password)
        {
            // memberId.ToString() on a string returns the same text, but a null memberId throws at
            // this point, synchronously, before Post runs.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                verificationType = "1",
                password = password,
                memberId = memberId.ToString()
            };
            // This request has no typed result. Whether the password passed is known only from
            // whether the Post task completes or faults.
            return Post("member.pwd.valid", request);
        }
        #endregion

        #region 礼品卡识别

        /// <summary>
        /// 礼品卡激活
        /// </summary>
        /// <param name="keyword"></param>
        public Task<Dictionary<string, object>> ActivateGiftCard(string keyword)
        {
            // Reading keyword.Length throws for a null keyword before any request is built.
            string keywordName = keyword;
            if (keyword.Length == 16)
            {
                // Only a 16-character keyword whose first six characters match
                // TenantId.Substring(2, 6) ends up as keywordName, and keywordName already starts
                // as the keyword itself. The request therefore always sends the keyword unchanged.
                // Substring(2, 6) throws if TenantId is shorter than 8 characters, but only once
                // the keyword has exactly 16 characters.
                if (keyword.StartsWith(BusinessDataCache.Cache.Authc.TenantId) || keyword.StartsWith(BusinessDataCache.Cache.Authc.TenantId.Substring(2, 6)))
                {
                    if (BusinessDataCache.Cache.Authc.TenantId.Substring(2, 6) == keyword.Substring(0, 6))
                    {
                        keywordName = keyword;
                    }
                }
            }

            // Unlike QueryGiftCardInfo, no paramName is sent, so the endpoint receives only the
            // keyword and the terminal context.
            var request = new
            {
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                keyword = keywordName,
            };
            // Activation returns an untyped dictionary rather than a GiftCard.
            return Post<Dictionary<string,object>>("giftcard.active", request);
        }
        
        /// <summary>
        /// 查询礼品卡
        /// </summary>
        /// <param name="keyword"></param>
        public Task<GiftCard> QueryGiftCardInfo(string keyword)
        {
            // The request always sends the scanned keyword as it was scanned. paramName tells the
            // back office whether that keyword is a printed surface number or a card number, and
            // "surfaceNo" is the default.
            string keywordName = "surfaceNo";
            // A null keyword throws here. Keywords of any length other than 16 skip the prefix
            // test and keep "surfaceNo".
            if (keyword.Length == 16)
            {
                // The keyword counts as a card number only if it has exactly 16 characters and its
                // first six characters equal TenantId.Substring(2, 6). Matching the full TenantId
                // prefix alone never switches paramName to "cardNo". Substring(2, 6) throws if
                // TenantId is shorter than 8 characters, but only for 16-character keywords.
                if (keyword.StartsWith(BusinessDataCache.Cache.Authc.TenantId) || keyword.StartsWith(BusinessDataCache.Cache.Authc.TenantId.Substring(2, 6)))
                {
                    if (BusinessDataCache.Cache.Authc.TenantId.Substring(2, 6) == keyword.Substring(0,6))
                    {
                        // For example, with a TenantId of "AB123456CD", Substring(2, 6) is
                        // "123456". A 16-character keyword "1234560000000001" is then sent with
                        // paramName "cardNo", while a 13-character keyword is sent with
                        // "surfaceNo".
                        keywordName = "cardNo";
                    }
                }
            }

            var request = new
            {
                keyword = keyword,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                paramName= keywordName
            };
            // The reply is read as a single GiftCard.
            return Post<GiftCard>("giftcard.query", request);
        }
        #endregion

        #region 礼品卡消费

        /// <summary>
        /// 礼品卡消费前检查
        /// </summary>
        /// <param name="pay"></param>
        public Task<Dictionary<string,string>> GiftCardConsumeCheck(GiftCardPayEntity pay)
        {
            // Carries the same fields that GiftCardConsume sends, with isNoPwd turned into 1 or 0.
            // The values given to both calls for one payment therefore need to match. storeNo
            // comes from BusinessConsts.StoreNo rather than from Authc.
            var request = new
            {
                tradeNo = pay.TradeNo,
                cardNo = pay.CardNo,
                isNoPwd = pay.IsNoPwd ? 1 : 0,
                passwd = pay.Passwd,
                totalAmount = pay.TotalAmount,
                storeNo = BusinessConsts.StoreNo,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
            };
            // The check returns only a string dictionary. Money moves only in GiftCardConsume.
            return Post<Dictionary<string, string>>("giftcard.trade.pay.check", request);
        }

        /// <summary>
        /// 礼品卡消费
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <param name="cardNo"></param>
        /// <param name="isNoPwd"></param>
        /// <param name="passwd"></param>
        /// <param name="totalAmount"></param>
        public Task<GiftCardPayResponse> GiftCardConsume(string tradeNo,string cardNo, bool isNoPwd, string passwd, int totalAmount)
        {
            // Takes separate arguments instead of a GiftCardPayEntity but builds the same body as
            // the check. passwd is sent without encoding.
            var request = new
            {
                tradeNo = tradeNo,
                cardNo = cardNo,
                isNoPwd = isNoPwd?1:0,
                passwd = passwd,
                totalAmount = totalAmount,
                storeNo = BusinessConsts.StoreNo,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
            };
            // The reply is GiftCardPayResponse, the same type that GiftCardTradeQuery returns for
            // looking up this payment later.
            return Post<GiftCardPayResponse>("giftcard.trade.pay", request);
        }

        /// <summary>
        /// 礼品卡销售
        /// </summary>
        /// <param name="request"></param>
        public Task<Dictionary<string, object>> GiftCardSale(GiftCardSaleOrder request)
        {
            // Only tenantId comes from the shared cache. Shop, POS, worker and shift fields are
            // all taken from the order object, so the caller must fill them. items and pays are
            // sent as the order's own collections.
            var req = new
            {
                tenantId = BusinessDataCache.Cache.Authc.TenantId,
                clientId = request.ClientId,
                tradeNo = request.TradeNo,
                groupId = request.GroupId,
                groupNo = request.GroupNo,
                quantity = request.Quantity,
                faceAmount = request.FaceAmount,
                adviceAmount = request.AdviceAmount,
                paidAmount = request.PaidAmount,
                paidDesc = request.PaidDesc,
                description = request.Description,
                workerNo = request.WorkerNo,
                shopId = request.ShopId,
                shopNo = request.ShopNo,
                shopName = request.ShopName,
                posNo = request.PosNo,
                sourceSign = request.SourceSign,
                finishDate = request.FinishDate,
                shiftId = request.ShiftId,
                shiftNo = request.ShiftNo,
                shiftName = request.ShiftName,
                items = request.Items,
                pays = request.Pays,
            };
            // The upload reply is an untyped dictionary.
            return Post<Dictionary<string, object>>("gift.card.sale.order.upload", req);
        }

        /// <summary>
        /// 查询充值结果
        /// </summary>
        /// <param name="voucherNo"></param>
        /// <param name="tradeNo"></param>
        public Task<GiftCardPayResponse> GiftCardTradeQuery(string voucherNo, string tradeNo)
        {
            // Looks up a gift card trade by voucherNo and tradeNo, using BusinessConsts.StoreNo
            // and the Authc POS number.
            var request = new
            {
                tradeNo = tradeNo,
                voucherNo=voucherNo,
                storeNo = BusinessConsts.StoreNo,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No
            };
            return Post<GiftCardPayResponse>("giftcard.trade.query", request);
        }
        #endregion

        /// <summary>
        /// 会员-储值找零：保存
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="changeAmount"></param>
        /// <param name="tradeNo"></param>
        /// <param name="mobile"></param>
        public Task<MemberSmallChangePayResponse> MemberChangeAmountSave(string memberId, decimal changeAmount, string tradeNo,string mobile="")
        {
            // Builds the same body as MemberChangeAmountPay. The two differ only in endpoint, and
            // mobile defaults to an empty string.
            var request = new 
            {
                worker= BusinessConsts.Worker.No,
                memberId = memberId,
                changeAmount = changeAmount,
                storeNo = BusinessConsts.StoreNo,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                tradeNo=tradeNo,
                mobile=mobile
            };

            // Both change-amount calls return MemberSmallChangePayResponse.
            return Post<MemberSmallChangePayResponse>("member.change.amount.save", request);
        }

        /// <summary>
        /// 会员-储值找零：支付
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="changeAmount"></param>
        /// <param name="tradeNo"></param>
        /// <param name="mobile"></param>
        public Task<MemberSmallChangePayResponse> MemberChangeAmountPay(string memberId, decimal changeAmount, string tradeNo, string mobile = "")
        {
            // Same fields and values as MemberChangeAmountSave. Only the endpoint differs.
            var request = new
            {
                worker = BusinessConsts.Worker.No,
                memberId = memberId,
                changeAmount = changeAmount,
                storeNo = BusinessConsts.StoreNo,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                tradeNo = tradeNo,
                mobile = mobile
            };

            return Post<MemberSmallChangePayResponse>("member.change.amount.pay", request);
        }

        /// <summary>
        /// 5.会员卡退卡查询
        /// </summary>
        /// <returns></returns>
        public Task<MemberCardCancelCheckResponse> QueryMemberCardRefund(string cardNo)
        {
            // Sends only the card number with the terminal context. No password is needed for this
            // check, unlike MemberCardRefund.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                cardNo = cardNo
            };
            // The check reply type differs from the refund reply, so callers inspect it before
            // calling MemberCardRefund.
            return Post<MemberCardCancelCheckResponse>("member.card.cancel.check", request);
        }

        /// <summary>
        /// 5.会员卡退卡提交
        /// </summary>
        /// <returns></returns>
        public Task<MemberCardCancelResponse> MemberCardRefund(string cardNo,string password)
        {
            // Same fields as the check plus the card password, which is sent without encoding.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                cardNo = cardNo,
                password = password
            };
            return Post<MemberCardCancelResponse>("member.card.cancel", request);
        }


        /// <summary>
        /// 8.会员卡换卡
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="password">密码</param>
        /// <param name="oldCardNo">原会员卡号</param>
        /// <param name="newCardNo">现会员卡号</param>
        /// <returns></returns>
        public Task<MemberCardExchangeResponse> MemberCardExchange(string memberId, string password, string oldCardNo, string newCardNo)
        {
            // Sends both the old and new card numbers with the member id and password. No check
            // endpoint is called first here.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                memberId=memberId,
                password = password,
                oldCardNo = oldCardNo,
                newCardNo = newCardNo
            };
            return Post<MemberCardExchangeResponse>("member.card.exchange", request);
        }

        /// <summary>
        /// 10.会员卡挂失与解挂 
        /// <param name="sign">标识：FROZE-挂失 UNFROZE-解挂</param>
        /// </summary>
        /// <param name="cardNo"></param>
        /// <param name="password"></param>
        /// <param name="sign"></param>
        /// <returns></returns>
        public Task<MemberCardManagerResponse> MemberCardManager(string cardNo,string password,string sign)
        {
            // The password argument is sent as memberCode and cardNo as memberCardCode, and sign
            // goes out as tag unchanged. The argument order (cardNo, password) differs from the
            // field order.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                memberCode = password,
                memberCardCode = cardNo,
                tag = sign
            };
            // Freezing and unfreezing share this one endpoint, chosen only by the tag value.
            return Post<MemberCardManagerResponse>("member.card.change", request);
        }

        /// <summary>
        /// 9.会员卡充值--方案查询
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public Task<MemberCardRechargeSchemeResponse> QueryMemberCardRechargeScheme(string cardNo)
        {
            // Both storeId and storeNo are sent, from BusinessConsts.StoreId and
            // BusinessConsts.StoreNo, and status is always 0.
            var request = new
            {
                storeId = BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                storeNo = BusinessConsts.StoreNo,
                cardNo = cardNo,
                status = 0
            };
            // Returns the recharge schemes for the card, which supply SchemeId for
            // MemberCardRecharge.
            return Post<MemberCardRechargeSchemeResponse>("member.card.recharge.scheme.query", request);
        }

        /// <summary>
        /// 9.会员卡充值
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public Task<MemberCardRechargeResponse> MemberCardRecharge(MemberCardRechargeRequest request)
        {
            // Copies the caller's MemberCardRechargeRequest field by field, including gift amount,
            // gift points, free flag and sales person. uploadFlag is always 0. A null request
            // throws here.
            var req = new
            {
                storeId = BusinessConsts.StoreId,
                tradeNo = request.TradeNo,
                cardNo = request.CardNo,
                rechargeAmount=request.RechargeAmount,
                actualAmount=request.ActualAmount,
                giftAmount=request.GiftAmount,
                giftPoint=request.GiftPoint,
                freeFlag=request.FreeFlag,
                payTypeNo = request.PayTypeNo,
                payTypeName = request.PayTypeName,
                schemeId=request.SchemeId,
                description=request.Description,
                uploadFlag=0,
                salesCode = request.SalesCode,
                salesName = request.SalesName,
                storeNo= BusinessConsts.StoreNo,
                terminalType = BusinessConsts.CurrentTerminalType,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No
            };
            // Shares MemberCardRechargeResponse with the small recharge and the reversal.
            return Post<MemberCardRechargeResponse>("member.card.recharge", req);
        }

        /// <summary>
        /// voucherNo identifies the recharge being reversed. actualAmount and giftAmount are the
        /// amounts to take back.
        /// </summary>
        public Task<MemberCardRechargeResponse> MemberCardRechargeReverse(string voucherNo,decimal actualAmount,decimal giftAmount,string payTypeNo,string payTypeName,string salesCode="",string salesName="",string description="")
        {
            // Only storeId is sent, with no storeNo. The sales fields and description default to
            // empty strings.
            var request = new
            {
                voucherNo = voucherNo,
                actualAmount= actualAmount,
                giftAmount= giftAmount,
                payTypeNo= payTypeNo,
                payTypeName= payTypeName,
                salesCode= salesCode,
                salesName= salesName,
                description= description,
                storeId = BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
            };
            // Returns the same response type as a recharge.
            return Post<MemberCardRechargeResponse>("member.card.recharge.reverse", request);
        }


        /// <summary>
        /// 查询次卡方案
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public Task<List<TimesCountScheme>> QueryTimesCountRechargeScheme(string memberId, string projectId)
        {
            // Finds the count-card schemes for one member and one project, using
            // BusinessConsts.StoreNo.
            var request = new
            {
                terminalType = BusinessConsts.CurrentTerminalType,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                storeNo = BusinessConsts.StoreNo,
                memberId = memberId,
                projectId = projectId
            };
            // The reply is a plain list of TimesCountScheme.
            return Post<List<TimesCountScheme>>("member.times.count.scheme.query", request);
        }

        /// <summary>
        /// 会员-次卡-项目充值
        /// </summary>
        /// <returns></returns>
        public Task<MemberRechargeTimesResponse> MemberTimesRecharge(MemberRechargeTimesRequest request)
        {
            // Copies quantity, price, gift quantity, validiteDays and payment fields from the
            // caller's request. Nothing is computed here, so actualAmount has to be set by the
            // caller.
            var req = new
            {
                tradeNo = request.TradeNo,
                memberId = request.MemberId,
                projectId = request.ProjectId,
                rechargeQuantity=request.RechargeQuantity,
                projectPrice=request.ProjectPrice,
                actualAmount=request.ActualAmount,
                giftQuantity=request.GiftQuantity,
                freeFlag=request.FreeFlag,
                payTypeNo=request.PayTypeNo,
                payTypeName=request.PayTypeName,
                schemeId=request.SchemeId,
                description=request.Description,
                salesCode= request.SalesCode,
                salesName= request.SalesName,
                validiteDays=request.ValiditeDays,
                storeNo = BusinessConsts.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // Returns MemberRechargeTimesResponse for the project recharge.
            return Post<MemberRechargeTimesResponse>("member.times.count.project.recharge", req);
        }

        /// <summary>
        /// 查询次卡剩余明细
        /// </summary>
        /// <returns></returns>
        public Task<List<MemberTimesCountProjectItemExtend>> MemberTimesCountQuery(string memberId)
        {
            // Asks for the remaining count-card items of one member, with the terminal context.
            var request = new
            {
                memberId= memberId,
                storeNo = BusinessConsts.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // The result list holds MemberTimesCountProjectItemExtend entries, one per item as the
            // endpoint returns them.
            return Post<List<MemberTimesCountProjectItemExtend>>("member.times.count.memberTimesQuery", request);
        }

        /// <summary>
        /// 次卡项目消费（扣减）
        /// </summary>
        /// <returns></returns>
        public Task<MemberConsumeTimesResponse> MemberTimesConsume(string tradeNo, string memberId,string description,List<MemberTimesConsumeItem> itemList)
        {
            // Both storeId and storeNo are filled from BusinessConsts.StoreNo. itemList is sent as
            // the caller's list object.
            var request = new
            {
                tradeNo= tradeNo,
                memberId= memberId,
                description= description,
                itemList= itemList,
                storeId= BusinessConsts.StoreNo,
                storeNo= BusinessConsts.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // Returns MemberConsumeTimesResponse for the deduction.
            return Post<MemberConsumeTimesResponse>("member.times.count.project.consume", request);
        }


        /// <summary>
        /// 会员积分调整
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="reason"></param>
        /// <param name="type"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public Task<MemberPointAdjustResponse> MemberPointAdjust(string memberId, string reason, int type, decimal point)
        {
            // point is a decimal and type is an int flag. Nothing here checks that point is
            // positive or that type is 0 or 1.
            var request = new
            {
                storeId= BusinessConsts.StoreId,
                terminalType = BusinessConsts.CurrentTerminalType,
                worker = BusinessConsts.Worker.No,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                memberId = memberId,
                reason = reason,
                type= type,//调整类型（1=增加积分,0=扣减积分，见PointAdjustDialog）
                point=point
            };
            // The adjustment goes to the member.point.change endpoint and returns
            // MemberPointAdjustResponse.
            return Post<MemberPointAdjustResponse>("member.point.change", request);
        }

        /// <summary>
        /// 查询会员或者礼品卡退款，退会员或礼品卡支付金额
        /// </summary>

        public Task<MemberTradeRefundResponse> MemberRefund(string refundTradeNo, string tradeNo, string reason, int totalAmount, int pointValue,string marketRefundNo)
        {
            // marketRefundNo is accepted but not included in the request. posNo comes from
            // BusinessConsts instead of the authentication cache that the payment calls use.
            var request = new
            {
                refundTradeNo = refundTradeNo,
                tradeNo = tradeNo,
                totalAmount = totalAmount,
                pointValue = pointValue,
                reason = reason,
                storeNo = BusinessConsts.StoreNo,
                posNo = BusinessConsts.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };

            // Returns the Post task untouched, so a refund failure appears only when it is
            // awaited.
            return this.Post<MemberTradeRefundResponse>("member.trade.refund", request);
        }

        /// <summary>
        /// Builds the same body as MemberRefund without pointValue. storeNo and posNo come from
        /// BusinessConsts.
        /// </summary>
        public Task<GiftCardTradeRefundResponse> GiftCardRefund(string refundTradeNo, string tradeNo, string reason, int totalAmount,string marketRefundNo)
        {
            var request = new
            {
                refundTradeNo = refundTradeNo,
                tradeNo = tradeNo,
                totalAmount = totalAmount,
                reason = reason,
                storeNo = BusinessConsts.StoreNo,
                posNo = BusinessConsts.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
           
            // The result is typed as GiftCardTradeRefundResponse.
            return this.Post<GiftCardTradeRefundResponse>("giftcard.trade.refund",request);
        }

        /// <summary>
        /// 会员积分支付退款，退会员金额
        /// </summary>

        public Task<MemberPointPayRefundResponse> MemberPointPayRefund(string refundTradeNo, string tradeNo, string reason, int totalAmount, int pointValue,string memberId,string voucherNo)
        {
            // memberId and marketRefundNo-style extra arguments are not sent. voucherNo identifies
            // the original point payment being refunded.
            var request = new
            {
                refundTradeNo = refundTradeNo,
                tradeNo = tradeNo,
                totalAmount = totalAmount,
                reason = reason,
                pointValue = pointValue,
                voucherNo=voucherNo,
                storeNo = BusinessConsts.StoreNo,
                posNo = BusinessConsts.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };

            // The point refund is posted to member.point.pay.refund, separate from
            // member.trade.refund.
            return this.Post<MemberPointPayRefundResponse>("member.point.pay.refund", request);
        }

        /// <summary>
        /// 会员储值找零退款
        /// </summary>
        /// <param name="refundPayNo">唯一编号</param>
        /// <param name="reason">退款原因</param>
        /// <param name="refundChangeAmount">扣减金额</param>
        /// <param name="memberId">会员ID</param>
        /// <param name="voucherNo"></param>
        /// <returns></returns>
        public Task<MemberSmallChangeRefundResponse> MemberChangeSmallAmountRefund(string refundPayNo, string reason, decimal refundChangeAmount, string memberId, string voucherNo)
        {
            // Uses refundPayNo and refundChangeAmount in place of the refundTradeNo and
            // totalAmount fields of the other refunds. The amount is a decimal.
            var request = new
            {
                refundPayNo= refundPayNo,
                refundChangeAmount= refundChangeAmount,
                reason= reason,
                memberId= memberId,
                voucherNo= voucherNo,
                storeNo = BusinessConsts.StoreNo,
                posNo = BusinessConsts.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };

            // Returns MemberSmallChangeRefundResponse.
            return this.Post<MemberSmallChangeRefundResponse>("member.change.amount.refund", request);
        }

        /// <summary>
        /// 充值取数据
        /// </summary>
        /// <param name="storeId"></param>
        /// <param name="keyword"></param>
        /// <param name="validiteDays"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public Task<BasePagerResponseData<ReportPayFlowRechargePlusData>> PayFlowRechargePlus(string storeId,string keyword, string validiteDays, string startDate, string endDate,int pageNumber,int pageSize)
        {
            // storeId comes from the argument, not from BusinessConsts. The date strings and
            // validiteDays are forwarded unchecked, so their format is whatever the caller passes.
            var request = new
            {
                storeId = storeId,
                startDate = startDate,
                endDate = endDate,
                keyword = keyword,
                validiteDays = validiteDays,
                pageSize = pageSize,
                pageNumber = pageNumber
            };
            // Returns one page of ReportPayFlowRechargePlusData rows.
            return Post<BasePagerResponseData<ReportPayFlowRechargePlusData>>("plus.programme.record.list", request);
        }

        /// <summary>
        /// 开新会员
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Task<Dictionary<string,string>> OpenNewMember(Member member)
        {
            // The whole Member object is posted as the request body, and none of the store, POS or
            // worker fields that other calls add are included.
            return this.Post<Dictionary<string, string>>("member.open", member);
        }

        /// <summary>
        /// cardPassword is sent under the field name password. storeId is read from
        /// BusinessConsts.Store.Id, which throws if Store is null.
        /// </summary>
        public Task<Dictionary<string, object>> OpenNewCard(string memberId,string cardNo,string cardTypeId,string cardPassword,string description,decimal creditAmount,string mobile)
        {
            var request = new
            {
                memberId= memberId,
                cardNo= cardNo,
                cardTypeId = cardTypeId,
                password = cardPassword,
                description = description,
                creditAmount = creditAmount,
                mobile = mobile,
                storeId= BusinessConsts.Store.Id,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };
            // Returns an untyped dictionary for the new card.
            return Post<Dictionary<string,object>>("member.open.newcard", request);
        }

        /// <summary>
        /// 修改会员信息
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Task<Dictionary<string, string>> UpdateMember(Member member)
        {
            // As with OpenNewMember, the whole Member is the body, with no terminal context added.
            return this.Post<Dictionary<string, string>>("member.update", member);
        }

        /// <summary>
        /// 会员方案收款
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public async Task<List<PlusMemberRechargeScheme>> PlusMemberRechargeSchemeQuery(string memberId)
        {
            // Sends the member id with the Authc store and POS numbers and the worker number.
            var request = new
            {
                memberId = memberId,
                storeNo = BusinessDataCache.Cache.Authc.StoreNo,
                posNo = BusinessDataCache.Cache.Authc.PosNo,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };

            // Awaited inside an async method, so errors in building the request come back through
            // the task.
            return await this.Post<List<PlusMemberRechargeScheme>>("plus.programme.lists", request);
        }

        /// <summary>
        /// 会员方案收款保存
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public async Task<Dictionary<string, object>> PlusMemberRecharge(PlusMemberRechargeOrder order)
        {
            // One timestamp string is used both as finshDate and as chequeNo, so two uploads made
            // within the same timestamp resolution share a cheque number.
            var guid = DateTimeExtend.ToDateTimeString(DateTime.Now);
            // quantity is the count of payment entries, so two pays give quantity 2, and a null
            // Pays throws inside the async method and faults the task. tenantId is filled from
            // BusinessConsts.StoreId, and posNo comes from BusinessConsts rather than from Authc.
            var request = new
            {
                clientId = order.ClientId,
                tradeNo = order.TradeNo,
                tenantId = BusinessConsts.StoreId,
                shopNo = BusinessConsts.StoreNo,
                shopName = BusinessConsts.StoreName,
                posNo = BusinessConsts.PosNo,
                plusProgrammeId = order.PlusProgrammeId,
                plusDetailId = order.PlusDetailId,
                finshDate = guid,
                chequeNo = guid,
                quantity = order.Pays.Count,
                saleAmount = order.SaleAmount,
                discountAmount = order.DiscountAmount,
                receivableAmount = order.ReceivableAmount,
                paidAmount = order.PaidAmount,
                memberName = order.MemberName,
                memberId = order.MemberId,
                memberMobileNo = order.MemberMobileNo,
                memberNo = order.MemberNo,
                cardFaceNo = order.CardFaceNo,
                prePoint = order.PrePoint,
                addPoint = order.AddPoint,
                aftPoint = order.AftPoint,
                orderStatus = order.OrderStatus,
                paymentStatus = order.PaymentStatus,
                pays = order.Pays,
                worker = BusinessConsts.Worker.No,
                terminalType = BusinessConsts.CurrentTerminalType
            };

            // Returns the upload reply as an untyped dictionary.
            return await this.Post<Dictionary<string, object>>("plus.programme.order.upload", request);
        }

        /// <summary>
        /// 会员购买记录类型
        /// </summary>
        public enum MemberPurchaseType
        {
            /// <summary>
            /// The numeric values select the endpoint in GetMemberPurchasedProductList, so adding a
            /// member here also needs a case there.
            /// </summary>
            最近购买商品记录 = 0,
            /// <summary>
            /// Value 1 selects member.purchased.product.sort.list.
            /// </summary>
            常购商品记录 = 1,
            /// <summary>
            /// Value 2 selects member.purchased.brand.sort.list.
            /// </summary>
            会员常购品牌记录 = 2,
        }

    }
}
