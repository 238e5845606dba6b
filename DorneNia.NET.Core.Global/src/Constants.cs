/*
 * Shared names: the default content type and the check-out postback property.
 */
namespace DorneNia.NET.Core.Global
{
    public class Constants
    {
        public static string DefaultContentType = "DorneNia Article Page";
        public static string CheckOutPostbackPropertyName = "JustCheckedOut";
    }
}
