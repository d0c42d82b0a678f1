// Stand-in for EZ Object Pools: the game imports the namespace and calls nothing from it, so it is empty.
namespace EZObjectPools
{
}
