/*
 * Wraps order operations so each returned OrderObject is written to the power-off order file and
 * stored in orderObject, after which the page re-renders. Failures are reported by the base
 * wrappers and give null.
 */
using DALLALIN.RENRIRA.Android.Business;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor.Shared
{
    public class BaseOrderPage: BasePage
    {
        protected OrderBusiness orderBusiness = OrderBusiness.Instance;
        protected OrderObject orderObject;

        /// <summary>
        /// 当前选定的OrderItem
        /// </summary>
        protected OrderItem selectedOrderItem;

        protected async Task<OrderObject> Invoke(Func<Task<OrderObject>> func)
        {
            bool isOk = await Invoke(async () =>
            {
                var obj = await func.Invoke();
                // The file is written before orderObject changes, so if writing throws, the field
                // keeps its old order.
                orderBusiness.WritePowerOffOrderFile(obj?.Id, obj);
                orderObject = obj;
                StateHasChanged();
            });
            // On failure this returns null even though orderObject may still hold an earlier
            // order.
            return isOk ? orderObject : null;
        }

        /// <summary>
        /// 为invod加入业务
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        protected async new Task<OrderObject> InvokeInLoading(Func<Task<OrderObject>> func)
        {
            bool isOk = await InvokeInLoading(async () =>
            {
                var obj = await func.Invoke();
                orderBusiness.WritePowerOffOrderFile(obj?.Id, obj);
                orderObject = obj;
                StateHasChanged();
            });
            return isOk ? orderObject : null;
        }


    }
}
