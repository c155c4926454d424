/*
 * Lists the startup screen choices and which tile side applies.
 */
using Note=MelveNia.TileNotes.Note;

namespace MelveNia.TileNotes
{
    public enum StartupScreen
    {
        Edit,
        List
    }

    public enum TileSide
    {
        None,
        Front,
        Back
    }
}
