// Stand-in for the Facebook SDK (Facebook.MiniJSON): the game imports this namespace and calls nothing from it, so it
// is empty.
namespace Facebook.MiniJSON
{
}
