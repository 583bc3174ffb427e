/*
 * Resolves a print item's value from its data source by reflection and caches the result. ItemKey
 * turns the template's item code into a property name, either through DesignerItemKeys or from the
 * code's own string form. GetDataSourceValue finds that property's getter on the runtime type of
 * the loop item source or the page source, and keeps it in a static cache shared by all items.
 * GetOriginalValue calls that getter, and Value calls GetOriginalValue the first time it is read.
 * IsEmpty then judges the value by the template's item type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DALLALIN.RENRIRA.Android.Common;
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine
{
    public abstract class BasePrintItem : IPrintItem, ICloneable
    {
        /// <summary>
        /// Getter cache keyed by source type name plus item key; a null entry records that no
        /// property matched.
        /// </summary>
        private static Dictionary<string, MethodInfo> methodList = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Holds either the value found by the lookup or a value assigned through the setter; while
        /// it is null, each read of Value runs the lookup again.
        /// </summary>
        private object _value;

        public virtual object Value
        {
            set { _value = value; }
            get
            {
                // A null result is not cached, so the lookup runs again on each read until it
                // returns a value.
                if (_value != null)
                {
                    return _value;
                }
                // Setting Value to a non-null object skips the lookup entirely, and setting it
                // back to null makes the next read run the lookup again.
                _value = GetOriginalValue();
                return _value;
            }
        }

        public virtual bool IsEmpty
        {
            get
            {
                // Only Text, Number and DateTime values are checked below; for other types, any
                // non-null value counts as present.
                if (this.Value == null)
                {
                    return true;
                }
                bool isEmpty = false;
                switch (this.PrintFormatDetailInfo.ItemType)
                {
                    case PrintItemType.Text:
                        //默认打印项值为空
                        isEmpty = (Value == null || string.IsNullOrWhiteSpace(Value.ToString()));
                        break;
                    case PrintItemType.Number:
                        //默认打印项值为零
                        isEmpty = (this.Value.TryToDecimal() == decimal.Zero);
                        break;
                    case PrintItemType.DateTime:
                        //默认打印项值为MinValue
                        if (Value == null || DateTime.Compare(Value.TryToDateTime(DateTime.MinValue), DateTime.MinValue) <= 0)
                        {
                            isEmpty = true;
                        }
                        else
                        {
                            isEmpty = string.IsNullOrWhiteSpace(Value.ToString());
                        }


                        break;
                    case PrintItemType.Image:
                        break;
                    case PrintItemType.Barcode:
                        break;
                    case PrintItemType.QrCode:
                        break;
                    case PrintItemType.SplitLineType:
                        break;
                }
                return isEmpty;
            }
        }

        public virtual string ItemKey
        {
            get
            {
                var code = this.PrintFormatDetailInfo.ItemCode;
                // For example, 门店 maps to "StoreName", and both 微信支付 and 支付宝支付 map to
                // "TickQrCode". A code with no entry uses its enum name as the property name.
                return DesignerItemKeys.TryGetValue(code, out var key) ? key : code.ToString();
            }
        }

        /// <summary>
        /// 小票设计器使用的中文打印项名称对应的数据源属性名（未列出的如 订单完成、临时缓存 只打印默认值）
        /// </summary>
        static readonly Dictionary<PrintItemNameEnums, string> DesignerItemKeys = new()
        {
            [PrintItemNameEnums.门店] = "StoreName", [PrintItemNameEnums.流水号] = "Flow", [PrintItemNameEnums.POS号] = "PosNo",
            [PrintItemNameEnums.导购] = "SalePerson", [PrintItemNameEnums.编号] = "OrderNo", [PrintItemNameEnums.操作员] = "Cashier",
            [PrintItemNameEnums.日期自定义格式] = "SaleTime", [PrintItemNameEnums.IMEI号_商品明细] = "ProductName", [PrintItemNameEnums.商品条码] = "BarCode",
            [PrintItemNameEnums.数量] = "Number", [PrintItemNameEnums.零售价] = "OldPrice", [PrintItemNameEnums.成交价] = "Price",
            [PrintItemNameEnums.成交金额] = "Total", [PrintItemNameEnums.商品个数] = "ProductCount", [PrintItemNameEnums.应收] = "ReceivableAmount",
            [PrintItemNameEnums.原价] = "SaleAmount", [PrintItemNameEnums.优惠] = "ConsumeAmount", [PrintItemNameEnums.课程数量] = "ProductSum",
            [PrintItemNameEnums.支付方式名称] = "PaymentName", [PrintItemNameEnums.会员等级] = "VipNo", [PrintItemNameEnums.会员姓名] = "VipName",
            [PrintItemNameEnums.本次积分] = "Point", [PrintItemNameEnums.剩余积分] = "PointResidue", [PrintItemNameEnums.储值卡消费] = "SurplusAmount",
            [PrintItemNameEnums.Plus优惠] = "PlusConsume", [PrintItemNameEnums.会员零钱] = "SmallChangeAmount", [PrintItemNameEnums.会员零钱剩余] = "SmallChangeAmountResidue",
            [PrintItemNameEnums.会员手机号] = "MemberPhone", [PrintItemNameEnums.优惠券面额] = "CouponName", [PrintItemNameEnums.微信支付] = "TickQrCode",
            [PrintItemNameEnums.支付宝支付] = "TickQrCode", [PrintItemNameEnums.联系人电话] = "Phone", [PrintItemNameEnums.送货地址] = "Address",
            [PrintItemNameEnums.小票打印时间] = "PrintTime", [PrintItemNameEnums.批发备注] = "Remark", [PrintItemNameEnums.扫码领取] = "TickFootMsg",
        };

        /// <summary>
        /// Supplies DataSource, which is used only when LoopItemDataSource is null.
        /// </summary>
        public virtual PrintPage PrintPage
        {
            get;
            set;
        }

        /// <summary>
        /// 打印项格式实体信息
        /// </summary>
        public PrintItemTemplate PrintFormatDetailInfo
        {
            get;
            set;
        }

        /// <summary>
        /// When this is set it takes priority over PrintPage.DataSource, both for finding the
        /// getter and for invoking it.
        /// </summary>
        public object LoopItemDataSource
        {
            get;
            set;
        }


        /// <summary>
        /// Only the template is set here, so PrintPage or LoopItemDataSource must be assigned
        /// before Value is first read.
        /// </summary>
        public BasePrintItem(PrintItemTemplate printFormatDetailInfo)
        {
            this.PrintFormatDetailInfo = printFormatDetailInfo;
        }


        /// <summary>
        /// 获取原始数据值
        /// </summary>
        /// <returns></returns>
        protected virtual object GetOriginalValue()
        {
            // At least one data source must be set; the loop item's source takes priority over the
            // page's.
            if (this.PrintPage == null || this.PrintPage.DataSource == null)
            {
                // The exception is thrown only when neither source is available, and it is thrown
                // before the try block, so it leaves the Value getter uncaught.
                if (this.LoopItemDataSource == null)
                {
                    throw new Exception("未设置数据原");
                }
            }
            try
            {
                bool isLoop;

                // The getter is found by an exact property name equal to ItemKey on the source's
                // runtime type.
                MethodInfo methodInfo = GetDataSourceValue(this, out isLoop);

                // A null getter means the cache recorded that the source type has no public
                // property with this key.
                if (methodInfo != null)
                {
                    if (isLoop)
                    {

                        // Property getters take no arguments, so the parameter array is null.
                        return methodInfo.Invoke(this.LoopItemDataSource, null);
                    }
                    else
                    {

                        return methodInfo.Invoke(this.PrintPage.DataSource, null);
                    }
                }
                else
                {
                    // DefaultValue is used only when there is no matching property, not when the
                    // property returns null.
                    if (PrintFormatDetailInfo.DefaultValue != null)
                    {
                        return PrintFormatDetailInfo.DefaultValue;
                    }
                    // Returns null when there is no matching property and no default value, so
                    // Value stays null and IsEmpty reports true.
                    return null;
                }

            }
            catch
            {
                // Any error during lookup or invocation gives null, and because null is not kept
                // in _value, the next read tries again.
                return null;
            }
        }
        /// <summary>
        /// 获取数据值的取值方法
        /// </summary>
        /// <param name="printItem"></param>
        /// <param name="isLoop"></param>
        /// <returns></returns>
        private static MethodInfo GetDataSourceValue(IPrintItem printItem, out bool isLoop)
        {
            // isLoop tells the caller which object the returned getter must be invoked on. The
            // loop source is checked first, in the same order as GetOriginalValue.
            isLoop = false;
            if (printItem.LoopItemDataSource != null)
            {
                var dataSourceType = printItem.LoopItemDataSource.GetType();
                // The cache key is the type's full name plus the key, for example a type named
                // Shop.Order with key "Flow" gives "Shop.Order_Flow". The same key is shared by
                // every item instance.
                var typeFullName = dataSourceType.ToString() + "_" + printItem.ItemKey;
                if (!methodList.ContainsKey(typeFullName))
                {
                    // This locks on the Type object, but the dictionary is read outside the lock,
                    // so concurrent first access can still race.
                    lock (dataSourceType)
                    {
                        // GetProperty matches the name exactly, including case, against public
                        // properties. GetGetMethod returns only a public getter, so a property
                        // with a non-public getter is cached as null.
                        var propertyInfo = dataSourceType.GetProperty(printItem.ItemKey);
                        if (propertyInfo != null)
                        {
                            methodList[typeFullName] = propertyInfo.GetGetMethod();
                        }
                        else
                        {
                            // Misses are cached too, so a type without the property is not
                            // searched again, and every later read falls through to DefaultValue.
                            methodList[typeFullName] = null;
                        }
                    }
                }
                // Set only after the cache entry exists, so the caller invokes the getter on
                // LoopItemDataSource.
                isLoop = true;
                return methodList[typeFullName];
            }
            else
            {
                // PrintPage and its DataSource are not null here, because GetOriginalValue has
                // already thrown when both sources were missing.
                var dataSourceType = printItem.PrintPage.DataSource.GetType();
                var typeFullName = dataSourceType.ToString() + "_" + printItem.ItemKey;
                if (!methodList.ContainsKey(typeFullName))
                {
                    lock (dataSourceType)
                    {
                        var propertyInfo = dataSourceType.GetProperty(printItem.ItemKey);
                        if (propertyInfo != null)
                        {
                            methodList[typeFullName] = propertyInfo.GetGetMethod();
                        }
                        else
                        {
                            methodList[typeFullName] = null;
                        }
                    }
                }
                // isLoop stays false, so the caller invokes this getter on PrintPage.DataSource.
                return methodList[typeFullName];
            }
        }
        
        /// <summary>
        /// 克隆打印项
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            //此处使用浅深度拷贝，各打印项只要共用PrintFormatDetailInfo属性
            //值对象引用是独立的，而类型对象引用共享
            return this.MemberwiseClone();
        }
    }
}
