// Stand-in for the Tapjoy SDK, of which only the namespace is used (`using Tapjoy;`).
namespace Tapjoy
{
    // A namespace needs a type to exist; nothing uses this one.
    internal static class Placeholder
    {
    }
}
