using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public class PackageZip
{
    /// <summary>
    /// Unpacks the zip into the patch folder, then moves its files into the game folder; false when
    /// either step fails.
    /// </summary>
    public bool UnZipFile(string zipPath, string patchPath, string gamePath)
    {
        try
        {
            if (Directory.Exists(patchPath))
                Directory.Delete(patchPath, true);

            ZipFile.ExtractToDirectory(zipPath, patchPath);

            foreach (string file in Directory.GetFiles(patchPath, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(gamePath, Path.GetRelativePath(patchPath, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }

            Directory.Delete(patchPath, true);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return false;
        }
    }
}
