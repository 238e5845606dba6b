using System.Collections.Generic;
using System.Web;

namespace DorneNia.NET.Core.Global.ObjectPersistenceStorage
{
    /// <summary>
    /// Every call goes to HttpContext.Current.Session, so it needs a request with session state
    /// enabled.
    /// </summary>
    public class SessionObjectPersistenceStorage : IObjectPersistenceStorage
    {
        public void ClearStorage()
        {
            HttpContext.Current.Session.Clear();
        }

        public bool ContainsInStorage(string key)
        {
            return (HttpContext.Current.Session[key] != null);
        }

        public void RemoveFromStorage(string key)
        {
            HttpContext.Current.Session.Remove(key);
        }

        public void SetInStorage(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }

        /// <summary>
        /// Reads the value once and returns that copy, so a concurrent removal cannot break the
        /// return value. The result is null when the key is absent.
        /// </summary>
        public object GetFromStorage(string key)
        {
            // Unfortunately in a multi-threaded environment it can happen that even while checking if the session contains an 
            // object, this object is deleted between this check and the request for the value itself.

            return HttpContext.Current.Session[key];
        }

        /// <summary>
        /// Behaves the same as SetInStorage. An absent key is added rather than rejected.
        /// </summary>
        public void UpdateInStorage(string key, object value)
        {
            HttpContext.Current.Session[key] = value;
        }
    }
}
