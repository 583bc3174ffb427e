/*
 * Seeds the customer-display model table with one generic LED display when the table is empty. Its
 * baud rate, frame settings and command strings are stored as JSON in the row's Param.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using DALLALIN.RENRIRA.Android.Model.VModels;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class InitBusiness
    {
        /// <summary>
        /// 客显型号：客显配置页取第一个型号的串口参数与指令（逗号分隔的十进制字节，R1DisplayCmd 中 d 为数据位置）。
        /// 表为空时放入通用LED客显：ESC Q A 数据 CR 显示，ESC s 0..4 为灭灯/单价/总计/收款/找零灯
        /// </summary>
        private static async Task InitGuestShowDevices(SQLite.SQLiteAsyncConnection db)
        {
            // Any existing row counts, so the default is written only into an empty table and is
            // not restored after rows are added.
            if (await db.Table<GuestShowDevice>().CountAsync() > 0)
            {
                return;
            }
            var param = new GuestShowParameter
            {
                Baud = 2400, StopNum = 1, DataNum = 8, R1DisplayCmd = "27,81,65,d13", OffLightCmd = "27,115,48",
                PriceLightCmd = "27,115,49", TotalLightCmd = "27,115,50", PaidLightCmd = "27,115,51", ChangeLightCmd = "27,115,52"
            };
            await db.InsertAsync(new GuestShowDevice { Id = SnowFlakeUtil.GetIdStr(), TenantId = string.Empty, Name = "通用LED客显", Param = JsonUtils.Serialize(param), IsLocal = 1 });
        }
    }
}
