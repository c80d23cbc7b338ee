/*
 * The object of a BerlexSettings element: the loader creates and registers it on its window and
 * sets nothing on it, and no other code uses it, so it holds nothing and does nothing.
 */
namespace JalnoNia
{
    public class CBerlex
    {
    }
}
