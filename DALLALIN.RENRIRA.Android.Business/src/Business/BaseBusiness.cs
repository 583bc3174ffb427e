/*
 * Gives the business classes one shared sqlite-net async connection to a single database file.
 * GetDb opens it lazily and CloseDb drops it. The data helpers wrap that connection for querying,
 * paging, executing, transactions and inserts or updates, and each one reaches it through GetDb,
 * so after CloseDb the next call reopens it at DbPath or the default app-data path. DbPath only
 * takes effect when a connection is opened. The class also builds new entities with ids and
 * creator stamps, and raises MessageException for business errors; a static extension adds counted
 * paging on the async connection.
 */
using DALLALIN.RENRIRA.Android.Common;
using DALLALIN.RENRIRA.Android.Model;
using SQLite;
using System.Linq.Expressions;

namespace DALLALIN.RENRIRA.Android.Business
{
    /// <summary>
    /// 业务基类：本地SQLite数据访问（sqlite-net），整个应用共用一个数据库文件
    /// </summary>
    public abstract class BaseBusiness
    {
        /// <summary>
        /// 数据库文件名（位于应用数据目录）
        /// </summary>
        public const string DB_FILE_NAME = "renrira.db3";

        /// <summary>
        /// Guards the first open so that concurrent first callers of GetDb create only one
        /// connection.
        /// </summary>
        private static readonly object _dbLock = new();
        /// <summary>
        /// Static, so it is shared by every BaseBusiness subclass and instance; null until the
        /// first GetDb and again after CloseDb.
        /// </summary>
        private static SQLiteAsyncConnection _db;

        /// <summary>
        /// 数据库文件路径；为空时取 FileSystem.AppDataDirectory 下的 DB_FILE_NAME
        /// </summary>
        public static string DbPath { get; set; }

        /// <summary>
        /// 获取数据库连接
        /// </summary>
        public SQLiteAsyncConnection GetDb()
        {
            // Once the connection is open, this outer check skips the lock.
            if (_db == null)
            {
                lock (_dbLock)
                {
                    // Stops a thread that waited on the lock from opening a second connection
                    // after another thread has already opened one.
                    if (_db == null)
                    {
                        var path = DbPath ?? Path.Combine(FileSystem.AppDataDirectory, DB_FILE_NAME);
                        // Creates the parent folder if it is absent, so that opening with the
                        // Create flag can make the file.
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        // FullMutex serializes use of the connection across threads, and the false
                        // argument makes DateTime values be stored as text rather than ticks.
                        _db = new SQLiteAsyncConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.FullMutex, false);
                    }
                }
            }
            return _db;
        }

        /// <summary>
        /// 关闭数据库连接（下次GetDb重新打开）
        /// </summary>
        public static async Task CloseDb()
        {
            // The field is cleared before closing, so a GetDb call made during the close opens a
            // fresh connection instead of returning the one being closed.
            var db = _db;
            _db = null;
            if (db != null)
                await db.CloseAsync();
        }

        public Task<List<T>> Query<T>() where T : new()
        {
            return GetDb().Table<T>().ToListAsync();
        }

        public Task<List<T>> Query<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return GetDb().Table<T>().Where(predicate).ToListAsync();
        }

        public Task<List<T>> Query<T>(string sql, params object[] args) where T : new()
        {
            return GetDb().QueryAsync<T>(sql, args);
        }

        /// <summary>
        /// 分页查询整表，pageIndex从1开始
        /// </summary>
        public Task<List<T>> Query<T>(int pageIndex, int pageSize) where T : new()
        {
            // With pageIndex 3 and pageSize 20 this skips 40 rows and returns rows 41 to 60.
            return GetDb().Table<T>().Skip((pageIndex - 1) * pageSize).Take(pageSize).ToListAsync();
        }

        /// <summary>
        /// 分页查询，pageIndex从1开始
        /// </summary>
        public Task<List<T>> Query<T>(string sql, int pageIndex, int pageSize, params object[] args) where T : new()
        {
            // Appends SQLite's LIMIT offset,count form, so sql must not already end in LIMIT or a
            // semicolon; pageIndex 2 with pageSize 10 gives LIMIT 10,10.
            return GetDb().QueryAsync<T>($"{sql} LIMIT {(pageIndex - 1) * pageSize},{pageSize}", args);
        }

        public Task<T> Get<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return GetDb().Table<T>().FirstOrDefaultAsync(predicate);
        }

        /// <summary>
        /// 按主键获取，找不到时返回null，forceError为true时抛出errMsg
        /// </summary>
        public async Task<T> Get<T>(object id, bool forceError = false, string errMsg = null) where T : new()
        {
            var entity = await GetDb().FindAsync<T>(id);
            // errMsg is used only when forceError is true and no row was found; the default
            // message applies when errMsg is null.
            ThrowMsgExIF(entity == null && forceError, errMsg ?? "数据不存在");
            return entity;
        }

        public async Task<T> FirstOrDefault<T>(string sql, params object[] args) where T : new()
        {
            return (await GetDb().QueryAsync<T>(sql, args)).FirstOrDefault();
        }

        public Task<T> ExecuteScalar<T>(string sql, params object[] args)
        {
            return GetDb().ExecuteScalarAsync<T>(sql, args);
        }

        public Task<int> Execute(string sql, params object[] args)
        {
            return GetDb().ExecuteAsync(sql, args);
        }

        /// <summary>
        /// 同步执行
        /// </summary>
        public int ExecuteNoneQuery(string sql, params object[] args)
        {
            // Holds the connection's lock while the statement runs synchronously, so it does not
            // interleave with async calls on the same connection.
            var conn = GetDb().GetConnection();
            using (conn.Lock())
                return conn.Execute(sql, args);
        }

        /// <summary>
        /// 执行多条以换行/分号分隔的语句
        /// </summary>
        public Task ExecuteMultipleSqlNoneQuery(string sqls, bool useTran)
        {
            // Every semicolon and line break ends a statement, so each statement must sit on one
            // line and carry no semicolon inside a literal; blank pieces are dropped.
            var list = sqls.Split(new[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            if (useTran)
                return ExecuteForTran(db => list.ForEach(s => db.Execute(s)));
            // Without a transaction, the statements run on a worker thread under the connection
            // lock; a failing statement stops the ones after it, and those already run stay
            // applied.
            return Task.Run(() =>
            {
                var conn = GetDb().GetConnection();
                using (conn.Lock())
                    list.ForEach(s => conn.Execute(s));
            });
        }

        /// <summary>
        /// 在事务中执行，出错回滚
        /// </summary>
        public Task ExecuteForTran(Action<SQLiteConnection> action)
        {
            return GetDb().RunInTransactionAsync(action);
        }

        /// <summary>
        /// 批量执行（同一连接，不开事务）
        /// </summary>
        public Task ExecuteForBatch(Func<SQLiteAsyncConnection, Task> action)
        {
            // The action receives the shared connection itself, so several awaited calls can reuse
            // it; with no transaction, each statement commits on its own.
            return action(GetDb());
        }

        public Task<int> Insert(object entity)
        {
            return GetDb().InsertAsync(entity);
        }

        public Task<int> Insert<T>(T entity)
        {
            return GetDb().InsertAsync(entity);
        }

        public Task<int> InsertOrReplace(object entity)
        {
            return GetDb().InsertOrReplaceAsync(entity);
        }

        public Task<int> Update(object entity)
        {
            return GetDb().UpdateAsync(entity);
        }

        public Task<int> Update<T>(T entity)
        {
            return GetDb().UpdateAsync(entity);
        }

        /// <summary>
        /// 批量更新：逐行按主键更新（如 SettingBusiness.SaveModules）
        /// </summary>
        public Task<int> Update<T>(List<T> entities)
        {
            return GetDb().UpdateAllAsync(entities);
        }

        /// <summary>
        /// 保存：存在则更新，否则新增
        /// </summary>
        public Task<int> Save(object entity)
        {
            // Makes the same call as InsertOrReplace: a row with the same primary key is replaced
            // whole, not merged.
            return GetDb().InsertOrReplaceAsync(entity);
        }

        /// <summary>
        /// 删除整表数据
        /// </summary>
        public Task<int> Delete<T>()
        {
            return GetDb().DeleteAllAsync<T>();
        }

        /// <summary>
        /// 新实体：生成主键，创建/修改人为当前员工
        /// </summary>
        public T DefaultEntity<T>() where T : new()
        {
            var entity = new T();
            // Types not derived from BaseEntity come back as a plain new T with no id set.
            if (entity is BaseEntity baseEntity)
            {
                baseEntity.Id = SnowFlakeUtil.GetIdStr();
                var workerNo = BusinessConsts.Worker?.No;
                // Without a worker number, the creator and modifier fields keep their defaults.
                if (!string.IsNullOrEmpty(workerNo))
                {
                    baseEntity.CreateUser = workerNo;
                    baseEntity.ModifyUser = workerNo;
                }
            }
            return entity;
        }

        /// <summary>
        /// 条件成立时抛出业务提示异常
        /// </summary>
        public void ThrowMsgExIF(bool condition, string msg)
        {
            if (condition)
                throw new MessageException(msg);
        }

        /// <summary>
        /// 写业务日志（异步入库）
        /// </summary>
        public void WriteBizLog(LogAction action, ModuleKeyCode module, string content, string referenceNo = null, decimal referenceAmount = 0)
        {
            // referenceNo and referenceAmount map onto the trade number and amount of the log
            // entry.
            LogBusiness.Instance.Write(action, module, content, tradeNo: referenceNo, amount: referenceAmount);
        }
    }

    /// <summary>
    /// sqlite-net 分页扩展
    /// </summary>
    public static class SQLiteAsyncConnectionExtensions
    {
        /// <summary>
        /// 分页查询，pageIndex从1开始，总数由 select count(*) from (sql) 得到
        /// </summary>
        public static async Task<DataPage<T>> Page<T>(this SQLiteAsyncConnection db, int pageIndex, int pageSize, string sql, params object[] args) where T : new()
        {
            // A null args array is replaced by an empty one before it reaches both queries.
            args ??= Array.Empty<object>();
            // Counting over the wrapped query means sql must be a plain SELECT with no LIMIT and
            // no trailing semicolon.
            var total = await db.ExecuteScalarAsync<long>($"SELECT COUNT(*) FROM ({sql})", args);
            var items = await db.QueryAsync<T>($"{sql} LIMIT {(pageIndex - 1) * pageSize},{pageSize}", args);
            // TotalPages rounds up: 45 rows at 20 per page gives (45 + 19) / 20 = 3 pages, and a
            // page size of zero or less yields 0 pages.
            return new DataPage<T>
            {
                TotalItems = total,
                TotalPages = pageSize <= 0 ? 0 : (total + pageSize - 1) / pageSize,
                Items = items
            };
        }
    }
}
