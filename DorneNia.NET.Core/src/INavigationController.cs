namespace DorneNia.NET.Core
{
    /// <summary>
    /// Handed out by ControllerFactory.GetNavigationController; it has no members yet.
    /// </summary>
    public interface INavigationController
    {
    }
}
