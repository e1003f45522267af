/*
 * Holds five release media codes as string constants; the class has no state or methods.
 */
namespace Zalnodor
{
    public class AmgLassoReleaseMedia
    {
        public const string CD = "CD";
        public const string DVD = "DVD";
        public const string CS = "CS";
        public const string VHS = "VHS";
        public const string LP = "LP";
    }    
}
