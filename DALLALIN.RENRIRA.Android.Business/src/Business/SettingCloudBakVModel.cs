/*
 * Takes a snapshot of the point-of-sale settings in three nested groups, turns it into a portable
 * text string, and writes a snapshot back into the local database. InitSettingDataFromLocal fills
 * each group from the in-memory business cache; the base group also runs two database queries.
 * ToString then serializes the whole object to JSON, gzips it and Base64-encodes it.
 * ConvertToModel reverses that encoding, and RestoreSetting has each chosen group delete its own
 * slice of rows and insert the saved ones before the shared cache is reloaded. For each config
 * list, the init filter and the restore DELETE cover the same slice, so a restore replaces exactly
 * what was captured.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// The three group properties are null until InitSettingDataFromLocal creates them or
    /// ConvertToModel fills them from JSON.
    /// </summary>
    public class SettingCloudBakVModel
    {
        public BaseSettingVModel BaseSettings { get; set; }

        public CashSettingVModel CashSettings { get; set; }

        public PrintSettingVModel PrintSettings { get;set; }
        #region 方法
        /// <summary>
        /// Each flag selects one group to write back. A selected group must be non-null, or the
        /// call throws a NullReferenceException before any cache refresh. The groups run one after
        /// another, each through its own ExecuteForTran call rather than one shared call.
        /// </summary>
        public async Task RestoreSetting(bool baseRestore, bool cashRestore, bool printRestore)
        {
            if (baseRestore)
            {
                await BaseSettings.RestoreSetting();
            }
            if (cashRestore)
            {
                await CashSettings.RestoreSetting();
            }
            if (printRestore)
            {
                await PrintSettings.RestoreSetting();
            }
            // Runs after all selected writes, even when no flag is set, and reloads these cached
            // tables so later reads of BusinessDataCache.Cache see the restored rows.
            await BusinessDataCache.Cache.UpdateCache<Model.Config>();
            await BusinessDataCache.Cache.UpdateCache<Model.Module>();
            await BusinessDataCache.Cache.UpdateCache<HookKeyItem>();
            await BusinessDataCache.Cache.UpdateCache<Model.PrinterItem>();
            await BusinessDataCache.Cache.UpdateCache<Model.PrinterTicket>();
        }

        /// <summary>
        /// Replaces all three groups with fresh instances before filling them, so any data loaded
        /// or deserialized earlier is discarded. Only the base group awaits database queries; the
        /// other two copy filtered views of the cache synchronously.
        /// </summary>
        public async Task InitSettingDataFromLocal()
        {
            BaseSettings = new BaseSettingVModel();
            CashSettings = new CashSettingVModel();
            PrintSettings = new PrintSettingVModel();
            await BaseSettings.InitSettingDataFromLocal();
            CashSettings.InitSettingDataFromLocal();
            PrintSettings.InitSettingDataFromLocal();
        }
        #endregion

        #region 重新父方法
        /// <summary>
        /// Encodes the snapshot for transport as JSON text, then UTF-8 bytes, then GZip
        /// compression, then Base64, which gives a plain ASCII string. ConvertToModel undoes the
        /// same steps in reverse order.
        /// </summary>
        public override string ToString()
        {
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            return Convert.ToBase64String(CompressUtil.CompressByGZip(Encoding.UTF8.GetBytes(jsonString)));
        }
        #endregion

        #region 静态方法

        /// <summary>
        /// Inverse of ToString: Base64 decode, GZip decompress, UTF-8 decode, then JSON
        /// deserialize. Input that ToString did not produce fails in one of these steps with an
        /// exception, such as FormatException for invalid Base64, and nothing is caught here.
        /// </summary>
        public static SettingCloudBakVModel ConvertToModel(string strBase64)
        {
            var bytes = CompressUtil.UnCompressByGZip(Convert.FromBase64String(strBase64));
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SettingCloudBakVModel>(Encoding.UTF8.GetString(bytes));
        }
        #endregion

        #region 内部类

        

        /// <summary>
        /// 基础设置视图模型
        /// </summary>
        public class BaseSettingVModel : BaseBusiness
        {
            /// <summary>
            /// Config groups owned by the base settings. The list selects rows in
            /// InitSettingDataFromLocal and also builds the IN list of the restore DELETE. HIDGroup
            /// is listed twice, which matches the same rows either way.
            /// </summary>
            private static string[] GROUP_NAMES = new string[] {
                    "HIDParameter", "HIDGroup",
                    "steelyard",
                    "guestshow",
                    "vicescreen",
                    "cashbox",
                    "aiIndentifyGroup",
                    "cardread",
                    "HIDGroup",
                    "productStyle",
                    "CategorySettingGroup"
                };
            /// <summary>
            /// 模块集合
            /// </summary>
            public List<Model.Module> Modules { get; set; }
            /// <summary>
            /// 快捷键集合
            /// </summary>
            public List<HookKeyItem> HookKeyItems { get; set; }
            /// <summary>
            /// 条码秤集合
            /// </summary>
            public List<Model.BarcodeScaleItem> BarcodeScaleItems { get; set; }
            /// <summary>
            /// 配置集合
            /// </summary>
            public List<Model.Config> Configs { get; set; }
            #region 方法
            /// <summary>
            /// 初始化设置信息
            /// </summary>
            public async Task InitSettingDataFromLocal()
            {
                // Configs and Modules are filtered from the in-memory cache, while barcode scale
                // items and hot keys are read from the database through Query.
                Configs = BusinessDataCache.Cache.Configs.FindAll(t => GROUP_NAMES.Contains(t.Group));
                Modules = BusinessDataCache.Cache.Modules.Where(t => t.Area == Model.ModuleArea.System.ToString()).ToList();
                BarcodeScaleItems = await Query<Model.BarcodeScaleItem>();
                var list = await Query<HookKeyItem>();
                // Keeps only hot keys in the Base, Cashier, Sale and Settle groups. The restore
                // DELETE removes exactly these four groups, so keys in other groups survive a
                // restore.
                HookKeyItems = list.FindAll(t => t.Group == HookKeyGroupEnum.Base.ToString() ||
                                            t.Group == HookKeyGroupEnum.Cashier.ToString() ||
                                            t.Group == HookKeyGroupEnum.Sale.ToString() ||
                                            t.Group == HookKeyGroupEnum.Settle.ToString());
            }

            /// <summary>
            /// Every list follows the same rule. If it is null or empty, nothing is deleted, so an
            /// empty backup section never wipes local data. Otherwise the matching rows are deleted
            /// first and then every saved item is inserted, so the captured rows are not doubled.
            /// </summary>
            internal async Task RestoreSetting()
            {
                await ExecuteForTran((db) =>
                {
                    if (Configs != null && Configs.Count > 0)
                    {
                        // Builds a quoted list such as 'HIDParameter','HIDGroup',... from
                        // GROUP_NAMES, so only the config groups this class captured are removed.
                        string sql = "DELETE FROM pos_config WHERE [group] IN(" + string.Join(",", GROUP_NAMES.Select(t => "'" + t + "'")) + ")";
                        db.Execute(sql);
                        foreach (var item in Configs)
                        {
                            db.Insert(item);
                        }
                    }

                    if (Modules != null && Modules.Count > 0)
                    {
                        // Matches the System area filter used when Modules was captured.
                        string sql = $"DELETE FROM pos_module WHERE area ='{Model.ModuleArea.System.ToString()}' ";
                        db.Execute(sql);
                        foreach (var item in Modules)
                        {
                            db.Insert(item);
                        }
                    }

                    if (HookKeyItems != null && HookKeyItems.Count > 0)
                    {
                        string sql = $"DELETE FROM pos_hook_key WHERE [group] IN ('{HookKeyGroupEnum.Base.ToString()}'," +
                             $"'{HookKeyGroupEnum.Cashier.ToString()}'," +
                             $"'{HookKeyGroupEnum.Sale.ToString()}'," +
                             $"'{HookKeyGroupEnum.Settle.ToString()}')";
                        db.Execute(sql);
                        foreach (var item in HookKeyItems)
                        {
                            db.Insert(item);
                        }
                    }

                    if (BarcodeScaleItems != null && BarcodeScaleItems.Count > 0)
                    {
                        // Barcode scale items are captured without a filter, so the whole table is
                        // cleared before the saved items are reinserted.
                        string sql = "DELETE FROM pos_barcode_scale_item ";
                        db.Execute(sql);
                        foreach (var item in BarcodeScaleItems)
                        {
                            db.Insert(item);
                        }
                    }
                });
            }
            #endregion
        }

        



        /// <summary>
        /// 收银设置
        /// </summary>
        public class CashSettingVModel : BaseBusiness
        {
            /// <summary>
            /// Config groups for the cashier settings. The init filter and the restore DELETE both
            /// use this list, which keeps capture and replacement in step.
            /// </summary>
            private static string[] GROUP_NAMES = new string[] { "maling", "cashier_parameter_high", "cashier_parameter_common", "print_option_parameter" };
            #region 属性
            public List<Model.Config> Configs { get; set; }
            #endregion

            #region 方法
            public void InitSettingDataFromLocal()
            {
                Configs = BusinessDataCache.Cache.Configs.Where(t => GROUP_NAMES.Contains(t.Group)).ToList();
            }

            /// <summary>
            /// Uses the same delete-then-insert rule as the base group: a null or empty Configs
            /// leaves the pos_config rows of these groups untouched.
            /// </summary>
            internal async Task RestoreSetting()
            {
                await ExecuteForTran((db) =>
                {
                    if (Configs != null && Configs.Count > 0)
                    {
                        string sql = "DELETE FROM pos_config WHERE [group] IN(" + string.Join(",", GROUP_NAMES.Select(t => "'" + t + "'")) + ")";
                        db.Execute(sql);
                        foreach (var item in Configs)
                        {
                            db.Insert(item);
                        }
                    }
                });
            }
            #endregion
        }



        /// <summary>
        /// 打印设置
        /// </summary>
        public class PrintSettingVModel : BaseBusiness
        {
            #region 属性
            /// <summary>
            /// 打印机信息类信息
            /// </summary>
            public List<Model.PrinterItem> PrinterItems { get; set; }
            /// <summary>
            /// 打印单据集合
            /// </summary>
            public List<Model.PrinterTicket> PrinterTickets { get; set; }
            /// <summary>
            /// 标签设置
            /// </summary>
            public List<Model.Config> TicketLabels { get; set; }
            /// <summary>
            /// 单据打印格式
            /// </summary>
            public List<Model.Config> PrintTicketFormats { get; set; }
            #endregion
            #region 方法
            public void InitSettingDataFromLocal()
            {
                // Print templates are the whole GroupPrintTemplate group. Label templates are only
                // three named keys inside the broader business group, so other business configs
                // stay out of the backup.
                PrintTicketFormats = BusinessDataCache.Cache.Configs.Where(t => t.Group == "GroupPrintTemplate").ToList();
                TicketLabels = BusinessDataCache.Cache.Configs.Where(t => t.Group == "business" && 
                                                                  new List<string>() { "package_label_template",
                                                                      "water_label_template", "chuda_label_template"  }.Contains(t.Keys)).ToList();
                // Printer tickets and printer items are taken from the cache without a filter,
                // which matches the restore clearing both tables entirely.
                PrinterTickets = BusinessDataCache.Cache.PrinterTickets;
                PrinterItems = BusinessDataCache.Cache.PrinterItems;
            }

            /// <summary>
            /// Returns the ExecuteForTran task directly instead of awaiting it; the caller awaits
            /// it like the other groups.
            /// </summary>
            internal Task RestoreSetting()
            {
                return ExecuteForTran((db) =>
                {
                    if (TicketLabels != null && TicketLabels.Count > 0)
                    {
                        // Limited to the same group and three keys as TicketLabels, so other rows
                        // in the business group are kept.
                        string sql = "DELETE FROM pos_config WHERE [group]='business' AND keys IN('package_label_template','water_label_template','chuda_label_template')";
                        db.Execute(sql);
                        foreach (var item in TicketLabels)
                        {
                            db.Insert(item);
                        }
                    }

                    if (!PrintTicketFormats.IsNullOrEmpty())
                    {
                        string sql2 = "DELETE FROM pos_config WHERE [group]='GroupPrintTemplate'";
                        db.Execute(sql2);
                        foreach (var item in PrintTicketFormats)
                        {
                            db.Insert(item);
                        }
                    }

                    if (PrinterTickets != null && PrinterTickets.Count > 0)
                    {
                        string sql = "DELETE FROM pos_printer_ticket ";
                        db.Execute(sql);
                        foreach (var item in PrinterTickets)
                        {
                            db.Insert(item);
                        }
                    }

                    if (PrinterItems != null && PrinterItems.Count > 0)
                    {
                        string sql = "DELETE FROM pos_printer_item ";
                        db.Execute(sql);
                        foreach (var item in PrinterItems)
                        {
                            db.Insert(item);
                        }
                    }
                });
            }
            #endregion
        }
        #endregion
    }
}
