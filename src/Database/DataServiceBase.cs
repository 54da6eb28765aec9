/*
 * Generic Entity Framework Core data service for one entity type: the constructor resolves the
 * entity's DbSet and mapped table name once, and the methods insert, update, delete, count and
 * search rows through that context. Writes stage changes on the shared DbContext and finish in
 * SaveDbSetAsync, which logs and swallows exceptions and returns success as a bool. After inserts
 * and deletes it passes the new row count to ResultCountChanged, and Delete also reports percent
 * progress. Search builds raw SQL from a column condition, an enum translation or a keyword LIKE
 * over every column, and subclasses decide what counts as a duplicate on insert.
 */
using BT910.Dtos;
using BT910.Services;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;

using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BT910.Database
{
    internal partial class DataServiceBase<T> : IDataService<T>
        where T : class
    {
        protected readonly DbContext _dbContext;
        protected DbSet<T> _dbSet;
        protected string tableName;

        public Action<int> ResultCountChanged { get; set; }
        public Action<int> ProgressChanged { get; set; }

        public DataServiceBase(DbContext dbContext)
        {
            _dbContext = dbContext;
            _dbSet = _dbContext.Set<T>();
            // The mapped table name is later written into raw SQL; a T missing from the context's
            // model makes FindEntityType return null and this line throw.
            tableName = _dbContext.Model.FindEntityType(typeof(T)).GetTableName();
        }
        public virtual async Task<bool> Insert(IEnumerable<T> values)
        {
            var noDuplicateValues = new List<T>();
            foreach (var value in values)
            {
                if (!isDuplicate(value))
                {
                    noDuplicateValues.Add(value);
                }
            }

            // Returning here keeps an all-duplicate batch a success, because SaveDbSetAsync
            // reports false when no rows are written.
            if (noDuplicateValues.Count == 0)
            {
                return true;
            }

            _dbSet.AddRange(noDuplicateValues);

            return await SaveDbSetAsync();
        }

        /// <summary>
        /// The base treats nothing as a duplicate; the two services below override it.
        /// </summary>
        internal virtual bool isDuplicate(T entity)
        {
            return false;
        }

        public virtual async Task<bool> Update(IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                // Reads the primary key values off the incoming object in key order, the form Find
                // expects.
                var keyValues = _dbContext.Model.FindEntityType(typeof(T)).FindPrimaryKey().Properties
                    .Select(p => p.PropertyInfo.GetValue(entity)).ToArray();

                var existingEntity = _dbSet.Find(keyValues);

                if (existingEntity != null)
                {
                    // Find returns an instance the context already tracks if there is one, and
                    // attaching a second instance with the same key throws; detaching it first
                    // lets Update attach the caller's object.
                    _dbContext.Entry(existingEntity).State = EntityState.Detached;
                }

                _dbSet.Update(entity);

                _dbContext.Entry(entity).State = EntityState.Modified;
            }

            // The row count does not change on update, so ResultCountChanged is not raised.
            return await SaveDbSetAsync(false);
        }

        public virtual async Task<bool> Delete(IEnumerable<T> entityToDelete)
        {
            var count = entityToDelete.Count();
            var index = 1;
            var lastProgress = 0;

            foreach (var entity in entityToDelete)
            {
                var foundEntity = _dbSet.FirstOrDefault(e => e == entity);
                if (foundEntity != null)
                {
                    _dbContext.Entry(foundEntity).State = EntityState.Detached;
                }

                _dbSet.Remove(entity);
                // Integer percent of items staged so far, reported only when it changes: with 200
                // items the first gives 0 and is skipped, the second gives 1. An empty sequence
                // never enters the loop, so the division by a zero count never runs.
                var progress = (int)((double)index / count * 100);
                if (progress != lastProgress)
                {
                    ProgressChanged?.Invoke(progress);
                    lastProgress = progress;
                }
                index++;
            }

            // Progress reaches 100 before this save runs.
            return await SaveDbSetAsync();
        }

        public virtual async Task<IEnumerable<T>> GetAllAsync()
        {
            return await _dbSet.AsNoTracking().ToListAsync();
        }

        public virtual int GetCount()
        {
            return _dbSet.Count();
        }

        /// <summary>
        /// 保存数据库的更改
        /// </summary>
        /// <returns></returns>
        public virtual async Task<bool> SaveDbSetAsync(bool needToNotify = true)
        {
            try
            {
                // Zero affected rows returns false even when nothing threw.
                if (await _dbContext.SaveChangesAsync() > 0)
                {
                    if (needToNotify)
                    {
                        ResultCountChanged?.Invoke(GetCount());
                    }
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Failures are logged by message only and turned into false, so callers never see
                // the exception.
                LogService.Error(ex.Message);
                return false;
            }
        }
        public virtual async Task<IEnumerable<T>> SearchTestResultsAsync(string searchKey)
        {
            if (string.IsNullOrEmpty(searchKey))
            {
                return await GetAllAsync(); // 如果搜索条件为空，返回所有结果 
            }
            try
            {
                string sql;
                object[] parameters = Array.Empty<object>();
                // Any '=' in the key, including those in <=, >= and !=, selects the
                // column-condition form.
                if (searchKey.Contains('='))
                {
                    // a condition: one of the table's columns, a comparison, and a value that goes in as a parameter
                    var condition = Regex.Match(searchKey, @"^\s*(\w+)\s*(==?|!=|<=|>=)\s*'?(.*?)'?\s*$");
                    // For note = 'abc' the groups are note, = and abc, and the column becomes the
                    // mapped name Note, matched ignoring case. If the pattern fails or names no
                    // column, First throws and the catch below returns null.
                    var column = _dbContext.Model.FindEntityType(typeof(T)).GetProperties().Select(p => p.GetColumnName())
                        .First(c => condition.Success && c.Equals(condition.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                    // {{0}} leaves a literal {0} that FromSqlRaw binds to the parameter below;
                    // ordering by TestTime needs the table to have that column.
                    sql = $"SELECT * FROM {tableName} WHERE {column} {condition.Groups[2].Value} {{0}} ORDER BY TestTime DESC";
                    parameters = new object[] { condition.Groups[3].Value };
                }
                else
                {
                    var translation = Translator.GetEnumByString(searchKey);
                    string queryString;
                    // if searchKey is enum
                    if (translation != null && translation.Count() > 0)
                    {
                        // Enum matches are written into the SQL as integer literals and leave the
                        // parameter array empty.
                        queryString = GetQueryStringByEnumLocale(translation);
                    }
                    else
                    {
                        queryString = "";
                    }
                    // Also reached when the translation matched no enum-typed column, since
                    // GetQueryStringByEnumLocale then returns an empty string.
                    if (queryString == "")
                    {
                        queryString = GetQueryStringByKeyword(searchKey);
                        // For 12 the pattern is %12%; a key that already holds % is used as typed.
                        parameters = new object[] { searchKey.Contains('%') ? searchKey : "%" + searchKey + "%" };
                    }
                    sql = $"SELECT * FROM {tableName} WHERE {queryString} ORDER BY TestTime DESC";
                }

                return await _dbSet.FromSqlRaw(sql, parameters).AsNoTracking().ToListAsync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
                // Errors give null rather than an empty list.
                return null;
            }
        }
        private string GetQueryStringByEnumLocale(IEnumerable<KeyValuePair<string, int>> enumLocalizations)
        {
            var properties = _dbContext.Model.FindEntityType(typeof(T)).GetProperties().Where(p => p.GetColumnName() != "Id");
            var conditions = new List<string>();

            foreach (var p in properties)
            {
                var propertyType = p.PropertyInfo.PropertyType;
                if (propertyType.IsEnum)  // 将translation的每个元素与枚举类型的属性进行比对 
                {
                    // Translation keys are compared with the property type's Name, so a value
                    // applies only to enum columns of that exact type; each match adds one
                    // equality, all joined with OR.
                    var filteredEnumLocalization = enumLocalizations.Where(pair => pair.Key == propertyType.Name).Select(pair => pair.Value);
                    foreach (var enumLocalization in filteredEnumLocalization)  // 如果找到匹配的枚举类型属性，则构建查询条件 
                    {
                        conditions.Add($"{p.GetColumnName()} = '{enumLocalization}'");
                    }
                }
            }
            return string.Join(" OR ", conditions);
        }
        private string GetQueryStringByKeyword(string searchKey)
        {
            // Every mapped column except Id is compared, all against the one shared parameter {0}.
            var properties = _dbContext.Model.FindEntityType(typeof(T))
                .GetProperties().Select(p =>
            {
                return p.GetColumnName();
            }).Where(x => x != "Id");  // 排除主键ID属性 

            // the parameter holds the pattern: the keyword itself where it has a %, else %keyword%
            var conditions = properties.Select(column => column + " LIKE {0}");
            return string.Join(" OR ", conditions);   // 如果之前没有匹配的枚举类型属性，则使用searchKey进行模糊匹配 
        }
    }

    internal class BatteryTestResultService : DataServiceBase<BatteryTestResultDto>
    {
        public BatteryTestResultService(BT910_DbContext dbContext) : base(dbContext) { }

        internal override bool isDuplicate(BatteryTestResultDto entity)
        {
            // Uniqueness is by TestTime alone, checked against rows already stored in the table.
            return _dbSet.Any(x => x.TestTime == entity.TestTime);
        }
    }

    internal class SystemTestResultService : DataServiceBase<SystemTestResultDto>
    {
        public SystemTestResultService(BT910_DbContext dbContext) : base(dbContext) { }

        internal override bool isDuplicate(SystemTestResultDto entity)
        {
            return _dbSet.Any(x => x.TestTime == entity.TestTime);
        }
    }
}
