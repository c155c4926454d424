using Note=MelveNia.TileNotes.VersionOne.Note;

namespace MelveNia.TileNotes
{
    public enum StartupScreen
    {
        Edit,
        List
    }

    public enum TileFont
    {
        FreeScript,
        Arial,
        Roman,
        Sketch,
        Segoe
    }

    public enum TileSide
    {
        None,
        Front,
        Back
    }
}
