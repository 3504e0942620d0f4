/*
 * Screen resolution in pixels, 1280 by 720, as compile-time constants.
 */
namespace Globals
{
    public static class Constants
    {
        public const int RESOLUTION_X = 1280;
        public const int RESOLUTION_Y = 720;
    }
}
