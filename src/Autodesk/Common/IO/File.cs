using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.FileIO;

namespace Autodesk.Common.IO
{
    /// <summary>
    /// Provides file operations beyond the standard System.IO.File class.
    /// </summary>
    internal static class File
    {
        /// <summary>
        /// Sends a file to the recycle bin without showing any UI. Outside Windows this is the
        /// freedesktop.org trash under the user's data folder.
        /// </summary>
        /// <param name="path">The file to send to the recycle bin.</param>
        internal static void SilentRecycle(string path)
        {
            if (OperatingSystem.IsWindows())
            {
                FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                return;
            }

            var fullPath = Path.GetFullPath(path);
            var trash = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                "Trash");
            var filesFolder = System.IO.Directory.CreateDirectory(Path.Combine(trash, "files")).FullName;
            var infoFolder = System.IO.Directory.CreateDirectory(Path.Combine(trash, "info")).FullName;

            // A name already in the trash gets a numbered variant, so no trashed file is overwritten.
            var name = Path.GetFileName(fullPath);
            for (var i = 2; System.IO.File.Exists(Path.Combine(infoFolder, name + ".trashinfo"))
                || Path.Exists(Path.Combine(filesFolder, name)); i++)
            {
                name = Path.GetFileNameWithoutExtension(fullPath) + "." + i + Path.GetExtension(fullPath);
            }

            // The info file is written first, as the trash specification asks, and CreateNew keeps
            // it from replacing one written meanwhile.
            var infoPath = Path.Combine(infoFolder, name + ".trashinfo");
            using (var writer = new StreamWriter(new FileStream(infoPath, FileMode.CreateNew)))
            {
                writer.Write(
                    "[Trash Info]\nPath={0}\nDeletionDate={1}\n",
                    string.Join("/", fullPath.Split('/').Select(Uri.EscapeDataString)),
                    DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
            }

            try
            {
                System.IO.File.Move(fullPath, Path.Combine(filesFolder, name));
            }
            catch
            {
                // The file stays where it was, so its info file is removed again.
                System.IO.File.Delete(infoPath);
                throw;
            }
        }
    }
}
