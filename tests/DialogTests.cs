/*
 * Drives the zip dialog as a user would: each test selects nodes with Start, then Exec runs the
 * command and hands each newly shown form to the next step, in order. Steps copy what they see
 * into captured locals, and the asserts run after Exec returns. xUnit builds a new instance per
 * test, so Driver's constructor gives each test a fresh temp solution.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZipStudio.Tests {

  /// <summary>
  /// The dialog's jobs, from sorting the list to creating the zip, on the dialog as the command opens it.
  /// </summary>
  public class DialogTests : Driver {

    /// <summary>
    /// Only the first column, the file name, in the current display order; Listed gives full paths
    /// instead.
    /// </summary>
    private static string[] Names(Form form) {
      return Find<ListView>(form, "lstFiles").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
    }

    [Fact]
    public void AColumnHeaderClickSortsByItAndASecondReverses() {
      // Distinct times: the asserts expect column 2 to sort oldest first, AssemblyInfo.cs (9:00),
      // Program.cs (11:00), App.csproj (13:00).
      File.SetLastWriteTime(Full("App/App.csproj"), new DateTime(2020, 1, 1, 13, 0, 0));
      File.SetLastWriteTime(Full("App/Program.cs"), new DateTime(2020, 1, 1, 11, 0, 0));
      File.SetLastWriteTime(Full("App/Properties/AssemblyInfo.cs"), new DateTime(2020, 1, 1, 9, 0, 0));
      string[] first = null, second = null, byName = null;
      Exec(Start("App"), form => {
        ListView list = Find<ListView>(form, "lstFiles");
        // OnColumnClick is protected; invoking it by reflection raises ColumnClick as a header
        // click would.
        MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic);
        byName = Names(form);
        click.Invoke(list, new object[] { new ColumnClickEventArgs(2) });
        first = Names(form);
        click.Invoke(list, new object[] { new ColumnClickEventArgs(2) });
        second = Names(form);
        form.Close();
      });
      Assert.Equal(new[] { "App.csproj", "AssemblyInfo.cs", "Program.cs" }, byName);
      Assert.Equal(new[] { "AssemblyInfo.cs", "Program.cs", "App.csproj" }, first);
      Assert.Equal(first.Reverse(), second);
    }

    [Fact]
    public void OnlyModifiedFilesListsTheFilesWrittenSinceTheAddInStarted() {
      // Two files are dated before the add-in starts and AssemblyInfo.cs after Start returns, so
      // only it is expected once the filter is ticked.
      File.SetLastWriteTime(Full("App/App.csproj"), DateTime.Now.AddHours(-1));
      File.SetLastWriteTime(Full("App/Program.cs"), DateTime.Now.AddHours(-1));
      DevEnv.Host host = Start("App");
      File.SetLastWriteTime(Full("App/Properties/AssemblyInfo.cs"), DateTime.Now.AddMinutes(1));
      string[] listed = null;
      Exec(host, form => {
        Find<CheckBox>(form, "chkModifiedFiles").Checked = true;
        listed = Names(form);
        form.Close();
      });
      Assert.Equal(new[] { "AssemblyInfo.cs" }, listed);
    }

    [Fact]
    public void MiscellaneousFilesAreListedOnlyWhenAsked() {
      string[] without = null, with = null;
      // notes.txt is in no project, so the host opens it under Miscellaneous Files.
      Exec(Start("notes.txt", "App/Program.cs"), form => {
        without = Names(form);
        // A row selected while the filter changes stays listed.
        Find<ListView>(form, "lstFiles").Items[0].Selected = true;
        Find<CheckBox>(form, "chkIncludeMisc").Checked = true;
        with = Names(form);
        form.Close();
      });
      Assert.Equal(new[] { "Program.cs" }, without);
      Assert.Equal(new[] { "notes.txt", "Program.cs" }, with);
    }

    [Fact]
    public void RemoveDropsTheSelectedRowsAndResetBringsThemBack() {
      string[] removed = null, reset = null;
      Exec(Start("App"), form => {
        ListView list = Find<ListView>(form, "lstFiles");
        // Rows 0 and 2 of the name-sorted list are App.csproj and Program.cs.
        list.Items[0].Selected = true;
        list.Items[2].Selected = true;
        Find<Button>(form, "btnRemoveSelection").PerformClick();
        removed = Names(form);
        Find<Button>(form, "btnResetList").PerformClick();
        reset = Names(form);
        form.Close();
      });
      Assert.Equal(new[] { "AssemblyInfo.cs" }, removed);
      Assert.Equal(new[] { "App.csproj", "AssemblyInfo.cs", "Program.cs" }, reset);
    }

    [Fact]
    public void BrowsePutsTheChosenPathInThePathBox() {
      string chosen = null;
      // The third step runs only once the dialog is again the topmost visible form, since Exec
      // serves a form only when it differs from the last one.
      Exec(Start("App"), form => Find<Button>(form, "btnFilepath").PerformClick(), save => {
        // The file name box: the last plain ComboBox of Mono's file dialog.
        save.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = Full("chosen.zip");
        Click(save, "Save");
      }, form => {
        chosen = Find<TextBox>(form, "txtFilepath").Text;
        form.Close();
      });
      Assert.Equal(Full("chosen.zip"), chosen);
    }

    [Fact]
    public void CreateWritesTheListedFilesAndAsksBeforeOverwriting() {
      string zip = Full("Demo.zip");
      string[] relative = null, full = null;
      byte[] before = null;
      // Create and confirm; tick full paths and create again, answering Yes to overwrite; then
      // touch a listed file and answer No, which must leave the archive's bytes unchanged.
      Exec(Start("App"),
        form => Find<Button>(form, "btnCreateZipFile").PerformClick(),
        box => Click(box, "OK"),
        form => {
          relative = Entries(zip);
          Find<CheckBox>(form, "chkFullPathInfo").Checked = true;
          Find<Button>(form, "btnCreateZipFile").PerformClick();
        },
        box => Click(box, "Yes"),
        box => Click(box, "OK"),
        form => {
          full = Entries(zip);
          before = File.ReadAllBytes(zip);
          File.SetLastWriteTime(Full("App/Program.cs"), DateTime.Now.AddMinutes(1));
          Find<Button>(form, "btnCreateZipFile").PerformClick();
        },
        box => Click(box, "No"),
        form => form.Close());
      Assert.Equal(new[] { "App/App.csproj", "App/Program.cs", "App/Properties/AssemblyInfo.cs" }, relative);
      Assert.Equal(relative.Select(e => (Root + "/" + e).Substring(Path.GetPathRoot(Root).Length).Replace('\\', '/')), full);
      Assert.Equal(before, File.ReadAllBytes(zip));
    }
  }
}
