/*
 * Tests ZipArchive.CreateArchive against a temporary tree made for each test: a sln folder holding
 * App.sln and App/App.csproj, plus other.txt beside it. Each case archives those files, reads the
 * entry names back through Driver.Entries, and Dispose deletes the tree.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ZipStudio.Tests {

  public class ZipArchiveTests : IDisposable {

    private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public ZipArchiveTests() {
      Directory.CreateDirectory(Path.Combine(_root, "sln", "App"));
      foreach (string file in new[] { "sln/App.sln", "sln/App/App.csproj", "other.txt" }) {
        File.WriteAllText(Path.Combine(_root, file), file);
      }
    }

    public void Dispose() {
      Directory.Delete(_root, true);
    }

    private string[] Entries(bool relative) {
      string zip = Path.Combine(_root, "out.zip");
      string[] files = { "sln/App.sln", "sln/App/App.csproj", "other.txt" };
      new Zip.ZipArchive().CreateArchive(zip, Path.Combine(_root, "sln/App.sln"), files.Select(f => Path.Combine(_root, f)).ToArray(), relative);
      return Driver.Entries(zip);
    }

    [Fact]
    public void RelativeNamesAreUnderTheSolutionsFolderAndOthersKeepTheirFullPath() {
      // Expected full paths drop the path root and use forward slashes, so C:\Temp\abc becomes
      // Temp/abc.
      string full = _root.Substring(Path.GetPathRoot(_root).Length).Replace('\\', '/');
      // In relative mode, files under the solution's folder are named relative to it, while
      // other.txt keeps its full path.
      Assert.Equal(new[] { "App.sln", "App/App.csproj", full + "/other.txt" }, Entries(true));
      Assert.Equal(new[] { full + "/sln/App.sln", full + "/sln/App/App.csproj", full + "/other.txt" }, Entries(false));
    }

    [Fact]
    public void AnExistingArchiveIsReplaced() {
      File.WriteAllText(Path.Combine(_root, "out.zip"), "not a zip");
      Assert.Equal(3, Entries(true).Length);
    }

    [Fact]
    public void AFileThatCannotBeReadIsThrownAndLeavesNoArchive() {
      string zip = Path.Combine(_root, "out.zip");
      // missing.cs does not exist, so creation must throw and leave no archive file behind.
      Assert.ThrowsAny<IOException>(() => new Zip.ZipArchive().CreateArchive(zip, Path.Combine(_root, "sln/App.sln"), new[] { Path.Combine(_root, "missing.cs") }, true));
      Assert.False(File.Exists(zip));
    }
  }
}
