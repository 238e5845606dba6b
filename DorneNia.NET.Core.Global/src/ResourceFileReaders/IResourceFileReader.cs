/*
 * Looks up a string by key, optionally within a named resource class.
 */
namespace DorneNia.NET.Core.Global.ResourceFileReaders
{
    public interface IResourceFileReader
    {
        string GetValue(string key);
        string GetValue(string className, string key);
    }
}
