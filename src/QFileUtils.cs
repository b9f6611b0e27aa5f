using System.IO;

/// <summary>
/// File and folder removal for the local caches; a path that isn't there is left alone.
/// </summary>
public static class QFileUtils
{
    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Removes the folder; with recursive its files and sub-folders go with it, without it only
    /// an empty folder is removed.
    /// </summary>
    public static void DeleteDir(string path, bool recursive)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, recursive);
        }
    }
}
