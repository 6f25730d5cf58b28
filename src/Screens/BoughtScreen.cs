/*
 * Declares an empty class in the screens namespace.
 */
namespace GameFinder.Screens
{
    class BoughtScreen
    {
    }
}
