/*
 * Contract for a platform check of whether the app is on its first run.
 */
namespace Defiant
{
    public interface IFirstRunDetector
    {
        bool IsFirstRun();
    }
}
