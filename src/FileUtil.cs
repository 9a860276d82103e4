using System.IO;
using UnityEngine;

public static class FileUtil
{
    /// <summary>
    /// A hot-updated copy under the persistent data path wins over the one shipped in StreamingAssets.
    /// </summary>
    public static byte[] ReadFileWithByte(string path)
    {
        string updated = Application.persistentDataPath + "/" + path;
        if (File.Exists(updated))
            return File.ReadAllBytes(updated);
        return File.ReadAllBytes(Application.streamingAssetsPath + "/" + path);
    }
}
