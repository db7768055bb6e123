/*
 * Declares an empty internal class named Win32 that has no members.
 */
namespace Weltalor.CustomControls
{
    class Win32
    {
    }
}
