/*
 * Exposes the localized Delete string as a static field for other code.
 */
namespace Defiant.Resources
{
    public static class ResourceExposer
    {
        public static string Delete = DefiantResources.Delete;
    }
}
