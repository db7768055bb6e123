/*
 * Offers a static Break method whose body is empty, so calls to it have no effect.
 */
namespace Weltalor.Misc
{
    public static class Debugging
    {
        public static void Break(bool condition)
        {
        }
    }
}
