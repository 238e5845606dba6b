/*
 * Key-value store contract for arbitrary objects, with single-key set, get, test, update and
 * removal, plus clearing all entries.
 */
namespace DorneNia.NET.Core.Global.ObjectPersistenceStorage
{
    public interface IObjectPersistenceStorage
    {
        void ClearStorage();
        bool ContainsInStorage(string key);
        void RemoveFromStorage(string key);
        void SetInStorage(string key, object value);
        object GetFromStorage(string key);
        void UpdateInStorage(string key, object value);
    }
}
