/*
 * Hands out a new session-state-backed object store on each call, typed as
 * IObjectPersistenceStorage.
 */
namespace DorneNia.NET.Core.Global.ObjectPersistenceStorage
{
    public class ObjectPersistenceStorageFactory
    {
        public static IObjectPersistenceStorage GetObjectPersistenceStorage()
        {
            return new SessionObjectPersistenceStorage();
        }
    }
}
