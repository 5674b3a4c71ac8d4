// Stands in for XNA 3.1's Microsoft.Xna.Framework.Media namespace. Not Microsoft's code.
// The game names this namespace in its using lines but calls nothing in it (its music is XACT's),
// so the stand-in holds only MediaPlayer, with none of its members.
namespace Microsoft.Xna.Framework.Media
{
    public static class MediaPlayer { }
}
