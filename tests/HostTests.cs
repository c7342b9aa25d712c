using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using Xunit;

namespace ZipStudio.Tests {

  /// <summary>
  /// The jobs reached through the host: command setup and state, listing, nothing to zip and saved settings.
  /// </summary>
  public class HostTests : Driver {

    /// <summary>
    /// A selection that yields no file is expected to give Supported alone.
    /// </summary>
    private const vsCommandStatus Enabled = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;

    [Fact]
    public void SetupPutsTheNamedCommandFirstOnTheToolsMenu() {
      DevEnv.Host host = Start();
      // Tools starts with Options..., so the entry is expected at position 1, before it.
      Assert.Equal(new[] { "Add to Zip file..", "Options..." }, host.Dte.Tools);
      // Commands names a command by ProgID, a dot and its short name.
      Assert.Equal("ZipStudio.Connect.ZipStudio", host.Command);
      Assert.Equal(Enabled, host.QueryStatus());
    }

    [Fact]
    public void TheCommandIsEnabledOnlyWhenTheSelectionYieldsAFile() {
      Assert.Equal(Enabled, Start("App").QueryStatus());
      // Libs is a solution folder: Select skips projects without a file and finds no item at that
      // path.
      Assert.Equal(vsCommandStatus.vsCommandStatusSupported, Start("Libs").QueryStatus());
      // readme.txt stays an item of Libs, since Solution adds solution items without checking the
      // disk.
      File.Delete(Full("readme.txt"));
      Assert.Equal(vsCommandStatus.vsCommandStatusSupported, Start("readme.txt").QueryStatus());
    }

    [Fact]
    public void AProjectListsItsFileAndItemsWithTheSolutionsZipPath() {
      string[] listed = null;
      string title = null, zip = null;
      Exec(Start("App"), form => {
        listed = Listed(form);
        title = form.Text;
        zip = Find<TextBox>(form, "txtFilepath").Text;
        form.Close();
      });
      Assert.Equal(new[] { "App/App.csproj", "App/Properties/AssemblyInfo.cs", "App/Program.cs" }.Select(Full).OrderBy(p => p), listed.OrderBy(p => p));
      Assert.Equal(ZipFormData.AppString("Title"), title);
      Assert.Equal(Full("Demo.zip"), zip);
      // A project whose file Visual Studio names with another extension, one that is also in its
      // folder's name: only the extension at the end is swapped for the unique name's.
      DevEnv.Host host = Start("App");
      host.Dte.Solution.All[0].FullName = Full("App/App.pp");
      Exec(host, form => {
        listed = Listed(form);
        form.Close();
      });
      Assert.Contains(Full("App/App.csproj"), listed);
    }

    [Fact]
    public void NoFileAsksAndYesListsTheWholeSolution() {
      string[] listed = null;
      // Yes is expected to list the .sln, every project and item, and readme.txt, but not
      // notes.txt.
      Exec(Start("Libs"), box => Click(box, "Yes"), form => {
        listed = Listed(form);
        form.Close();
      });
      Assert.Equal(new[] { "Demo.sln", "App/App.csproj", "App/Program.cs", "App/Properties/AssemblyInfo.cs", "readme.txt", "Lib/Lib.csproj", "Lib/Lib.cs" }.Select(Full).OrderBy(p => p), listed.OrderBy(p => p));
      DevEnv.Host no = Start("Libs");
      Exec(no, box => Click(box, "No"));
      Assert.False(no.Dte.Solution.Saved);
    }

    [Fact]
    public void SavedSettingsPersistInTheSolutionAndReadBack() {
      DevEnv.Host host = Start();
      Exec(host, form => {
        Find<CheckBox>(form, "chkSaveSettings").Checked = true;
        form.Close();
      });
      Assert.True(host.Dte.Solution.Saved);
      Assert.Contains("SZPath = " + Full("Demo.zip"), File.ReadAllText(Sln));
      bool saveChecked = false;
      // A new host re-reads the saved .sln, whose ExtensibilityGlobals count as persisting.
      host = Start();
      Exec(host, form => {
        saveChecked = Find<CheckBox>(form, "chkSaveSettings").Checked;
        Find<CheckBox>(form, "chkSaveSettings").Checked = false;
        form.Close();
      });
      Assert.True(saveChecked);
      Assert.True(host.Dte.Solution.Saved);
      // With none persisting, SaveAs writes no such section.
      Assert.DoesNotContain("ExtensibilityGlobals", File.ReadAllText(Sln));
    }
  }
}
