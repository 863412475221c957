// Stands in for the members of XNA 4.0's media library that MonoGame leaves out: the user's
// playlists (MediaLibrary.Playlists) and a playlist's songs (Playlist.Songs). XNA read them from
// Windows Media Player; MonoGame's DesktopGL library has no playlists, so both are empty.

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// The playlist members of XNA's MediaLibrary and Playlist.
    /// </summary>
    public static class MediaLibraryPlaylists
    {
        extension(MediaLibrary library)
        {
            /// <summary>
            /// The user's playlists: none on this platform.
            /// </summary>
            public PlaylistCollection Playlists => new PlaylistCollection();
        }

        extension(Playlist playlist)
        {
            /// <summary>
            /// The songs of the playlist: none, as the platform has no playlists.
            /// </summary>
            public SongCollection Songs => SongCollection.Empty;
        }
    }
}
