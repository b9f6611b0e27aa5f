using System.IO;
using System.IO.Compression;

/// <summary>
/// Packs log bytes into the zip archive that the log upload sends as Log.zip.
/// </summary>
public static class CompressHelper
{
    /// <summary>
    /// A zip archive holding the bytes as its one entry, Log.txt.
    /// </summary>
    public static byte[] compress(byte[] data)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                using (Stream entry = archive.CreateEntry("Log.txt").Open())
                {
                    entry.Write(data, 0, data.Length);
                }
            }
            return stream.ToArray();
        }
    }
}
