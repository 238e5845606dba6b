namespace DorneNia.NET.Repositories
{
    /// <summary>
    /// Global class
    /// </summary>
    public class Global
    {
        /// <summary>
        /// default content type for the library; you should replace it with the correct one
        /// </summary>
        public static string DefaultContentType = "DorneNia Article Page";
    }
}
