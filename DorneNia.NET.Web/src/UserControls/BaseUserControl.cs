/*
 * Shared UserControl base with no members of its own.
 */
using System.Web.UI;

namespace DorneNia.NET.Web.UserControls
{
    public class BaseUserControl : UserControl
    {

    }
}
