// File       : ZipArchive.cs
// Library    : ZipStudio
// Description: Writes the listed files to one zip archive.

#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

#endregion // Using directives

namespace Zip {

  /// <summary>
  /// Writes a zip archive on the framework's System.IO.Compression.
  /// </summary>
  public class ZipArchive {

    #region Public Methods
    /// <summary>
    /// Writes a new archive at ZipPath, replacing one that is there, holding each file of FilePaths
    /// once in the list's order. With RelativePaths an entry is named by the file's path relative to
    /// the folder of SolutionFilePath; a file outside that folder, and every file without
    /// RelativePaths, keeps its full path less its root. Errors are thrown to the caller.
    /// </summary>
    public void CreateArchive(string ZipPath, string SolutionFilePath, string[] FilePaths, bool RelativePaths) {
      string folder = Path.GetDirectoryName(Path.GetFullPath(SolutionFilePath)) + Path.DirectorySeparatorChar;
      HashSet<string> added = new HashSet<string>();
      try {
        using (FileStream stream = new FileStream(ZipPath, FileMode.Create))
        using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(stream, ZipArchiveMode.Create)) {
          foreach (string filePath in FilePaths) {
            string fullPath = Path.GetFullPath(filePath);
            if (!added.Add(fullPath)) {
              continue;
            }
            string name = (RelativePaths && fullPath.StartsWith(folder)) ? fullPath.Substring(folder.Length) : fullPath.Substring(Path.GetPathRoot(fullPath).Length);
            ZipArchiveEntry entry = archive.CreateEntry(name.Replace(Path.DirectorySeparatorChar, '/'));
            using (Stream input = File.OpenRead(fullPath))
            using (Stream output = entry.Open()) {
              input.CopyTo(output);
            }
          }
        }
      }
      catch (Exception) {
        // A half-written archive is no archive: the form then reports it as not created.
        if (File.Exists(ZipPath)) {
          File.Delete(ZipPath);
        }
        throw;
      }
    }
    #endregion // Public Methods
  }
}
