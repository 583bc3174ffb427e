/*
 * Prepares the local SQLite database and prunes old log files. InitTables creates a table for each
 * concrete class marked [Table] in the assembly that holds BaseEntity. It then runs the SQL of
 * each concrete ISqlUpgrade class found in this assembly. Finally it passes the same connection to
 * InitModules, InitPrintTemplates and InitGuestShowDevices, in that order. Log cleanup reads the
 * LogUtil directory and deletes files last written more than thirty days ago.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using SQLite;
using System;
using System.Reflection;

namespace DALLALIN.RENRIRA.Android.Business
{
    public partial class InitBusiness : BaseBusiness
    {
        
        /// <summary>
        /// Only types marked with SQLite-net's TableAttribute count; unmarked model classes return
        /// false.
        /// </summary>
        private bool IsTableEntity(Type type)
        {
            // Inherited attributes also count, since GetCustomAttribute searches base classes by
            // default.
            return type.GetCustomAttribute(typeof(TableAttribute)) is not null;
        }

        /// <summary>
        /// 日志目录（LogUtil 写入的目录）
        /// </summary>
        private static string LogPath => LogUtil.LogDirectory;

        /// <summary>
        /// 日志保留天数
        /// </summary>
        private const int LOG_KEEP_DAYS = 30;

        /// <summary>
        /// 创建/升级Model程序集中每个[Table]实体的表，再执行字段升级语句
        /// </summary>
        public async Task InitTables()
        {
            var db = GetDb();
            // Abstract classes and non-class types are excluded before the attribute check, so
            // only concrete types reach CreateTablesAsync.
            var types = typeof(BaseEntity).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && IsTableEntity(t)).ToArray();
            // Tables are created before the upgrade statements run, so a column an upgrade adds
            // may already exist by then.
            await db.CreateTablesAsync(CreateFlags.None, types);
            foreach (var upgrade in GetType().Assembly.GetTypes().Where(t => typeof(ISqlUpgrade).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract))
            {
                // This needs a parameterless constructor; if one is missing the exception is not
                // caught and InitTables stops.
                var sqlUpgrade = (ISqlUpgrade)Activator.CreateInstance(upgrade);
                foreach (var sql in sqlUpgrade.Sqls)
                {
                    try
                    {
                        // Each statement runs on its own, so one SQLiteException is logged and the
                        // loop moves on to the next statement; other exception types propagate.
                        await db.ExecuteAsync(sql);
                    }
                    catch (SQLiteException ex)
                    {
                        // 字段已由建表同步，升级语句重复执行时忽略
                        LogUtil.Info($"升级语句[{upgrade.Name}]未执行:{sql},{ex.Message}");
                    }
                }
            }
            await InitModules(db);
            await InitPrintTemplates(db);
            await InitGuestShowDevices(db);
        }

        /// <summary>
        /// 日志文件
        /// </summary>
        public IEnumerable<FileInfo> GetLogFiles()
        {
            // A missing directory yields an empty sequence, so DelLogFiles then deletes nothing.
            if (!Directory.Exists(LogPath))
            {
                return Enumerable.Empty<FileInfo>();
            }
            return new DirectoryInfo(LogPath).GetFiles();
        }

        /// <summary>
        /// 删除超过保留天数的日志文件
        /// </summary>
        public void DelLogFiles()
        {
            // DateTime.Now is read again for each file; a file written 31 days ago is deleted,
            // while one written 29 days ago is kept.
            foreach (var file in GetLogFiles().Where(f => f.LastWriteTime < DateTime.Now.AddDays(-LOG_KEEP_DAYS)))
            {
                try
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                    // A failed delete is only logged, so the remaining files are still processed.
                    LogUtil.Error(ex, $"删除日志文件[{file.Name}]失败");
                }
            }
        }


    }
}
