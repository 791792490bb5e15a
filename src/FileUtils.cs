/*
 * Small file-system helpers: one takes the last segment of a path, and the others write text to a
 * file, creating the parent directory first when it is missing.
 */
using System;
using System.IO;
using System.Text;

namespace VALRELIO.InitScript.Common
{
    internal class FileUtils
    {
        internal static string GetFileName(string filePath)
        {
            int index = filePath.LastIndexOf(Path.DirectorySeparatorChar);
            if (index == -1)
                return filePath;

            // Substring keeps the separator found at index, so Trim strips it; on Windows
            // "lib\\A.Metadata.dll" yields "A.Metadata.dll".
            return filePath.Substring(index).Trim(Path.DirectorySeparatorChar);
        }

        internal static void CreateFile(string directory, string fileName, string content)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            CreateFile(Path.Combine(directory, fileName), content);
        }

        internal static void CreateFile(string path, string content)
        {
            // FileMode.Create overwrites any existing file, and Encoding.UTF8 writes a byte-order
            // mark before the content.
            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                using (var sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    sw.Write(content);
                    sw.Flush();
                }
            }
        }
    }
}
