// Stand-in for MiniJSON (a JSON source file): the game's scripts only name its namespace.
namespace MiniJSON
{
}
