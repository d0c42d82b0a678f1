// Stand-in for the Facebook SDK (Facebook.Unity, Facebook.MiniJSON): the game imports these namespaces and calls nothing
// from them, so they are empty.
namespace Facebook.Unity
{
}

namespace Facebook.MiniJSON
{
}
