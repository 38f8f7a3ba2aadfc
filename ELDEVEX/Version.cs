/*
 * Holds the application version string in one mutable static field.
 */
namespace ELDEVEX
{
    public static class Version
    {
        public static string Current = "0.8";
    }
}
