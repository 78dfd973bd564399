/*
 * Contract for a platform service that sets the status bar color.
 */
namespace Defiant.Interface
{
    public interface IStatusBarHelper
    {
        void SetStatusBarColor();
    }
}
