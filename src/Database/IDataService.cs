/*
 * Generic data-access contract for T: count, fetch all, search by key, and batch insert, delete or
 * update reporting success as bool, plus settable count and progress callbacks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BT910.Database;
public interface IDataService<T>
{
    Action<int> ResultCountChanged { get; set; }
    Action<int> ProgressChanged { get; set; }
    int GetCount();
    Task<IEnumerable<T>> GetAllAsync();
    Task<IEnumerable<T>> SearchTestResultsAsync(string searchKey);
    Task<bool> Insert(IEnumerable<T> values);
    Task<bool> Delete(IEnumerable<T> values);
    Task<bool> Update(IEnumerable<T> values);
}
