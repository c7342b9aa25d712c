using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZipStudio.Tests {

  /// <summary>
  /// A small solution in a temp folder, opened in the Visual Studio stand-in with the add-in
  /// loaded, and a user's hand on the dialogs that its command opens.
  /// </summary>
  public class Driver : IDisposable {

    public readonly string Root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    public string Sln { get { return Path.Combine(Root, "Demo.sln"); } }

    public Driver() {
      Directory.CreateDirectory(Path.Combine(Root, "App", "Properties"));
      Directory.CreateDirectory(Path.Combine(Root, "Lib"));
      File.WriteAllText(Sln, string.Join("\r\n",
        "Microsoft Visual Studio Solution File, Format Version 12.00",
        "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App\\App.csproj\", \"{11111111-1111-1111-1111-111111111111}\"",
        "EndProject",
        "Project(\"{2150E333-8FDC-42A3-9474-1A3956D46DE8}\") = \"Libs\", \"Libs\", \"{22222222-2222-2222-2222-222222222222}\"",
        "\tProjectSection(SolutionItems) = preProject",
        "\t\treadme.txt = readme.txt",
        "\tEndProjectSection",
        "EndProject",
        "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Lib\", \"Lib\\Lib.csproj\", \"{33333333-3333-3333-3333-333333333333}\"",
        "EndProject",
        "Global",
        "\tGlobalSection(NestedProjects) = preSolution",
        "\t\t{33333333-3333-3333-3333-333333333333} = {22222222-2222-2222-2222-222222222222}",
        "\tEndGlobalSection",
        "EndGlobal", ""));
      Project("App/App.csproj", "Program.cs", "Properties\\AssemblyInfo.cs");
      Project("Lib/Lib.csproj", "Lib.cs");
      foreach (string file in new[] { "App/Program.cs", "App/Properties/AssemblyInfo.cs", "Lib/Lib.cs", "readme.txt", "notes.txt" }) {
        File.WriteAllText(Path.Combine(Root, file), file);
      }
    }

    private void Project(string path, params string[] items) {
      File.WriteAllText(Path.Combine(Root, path), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><Reference Include=\"System\" />"
        + string.Concat(items.Select(i => "<Compile Include=\"" + i + "\" />")) + "</ItemGroup></Project>");
    }

    public void Dispose() {
      Directory.Delete(Root, true);
    }

    public string Full(string relative) {
      return Path.Combine(Root, relative.Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>Loads the add-in with these nodes selected, as Visual Studio does on UI setup.</summary>
    public DevEnv.Host Start(params string[] selection) {
      DevEnv.Host host = new DevEnv.Host(typeof(Connect), Sln, selection);
      host.Start();
      return host;
    }

    /// <summary>
    /// Runs the command, answering each form that it opens with the next step, in turn.
    /// </summary>
    public void Exec(DevEnv.Host host, params Action<Form>[] steps) {
      Queue<Action<Form>> queue = new Queue<Action<Form>>(steps);
      Form last = null;
      Exception failure = null;
      DateTime deadline = DateTime.Now.AddSeconds(30);
      Timer timer = new Timer { Interval = 50 };
      timer.Tick += (sender, e) => {
        Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
        if (form != null && DateTime.Now > deadline) {
          failure = failure ?? new TimeoutException("No step for " + form.Text);
          form.Close();
        }
        if (form == null || form == last || queue.Count == 0) {
          return;
        }
        last = form;
        Action<Form> step = queue.Dequeue();
        // Run after the tick, so that a dialog the step opens still gets ticks.
        form.BeginInvoke((MethodInvoker)(() => {
          try {
            step(form);
          } catch (Exception ex) {
            failure = failure ?? ex;
            form.Close();
          }
        }));
      };
      timer.Start();
      try {
        Assert.True(host.Exec());
      } finally {
        timer.Dispose();
      }
      if (failure != null) {
        throw failure;
      }
      Assert.Empty(queue);
    }

    public static T Find<T>(Form form, string name) where T : Control {
      return (T)form.Controls.Find(name, true).Single();
    }

    /// <summary>Clicks the button whose text is text, as on a message box.</summary>
    public static void Click(Form form, string text) {
      form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
    }

    /// <summary>The entry names of an archive, in its order.</summary>
    public static string[] Entries(string zip) {
      using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(zip)) {
        return archive.Entries.Select(e => e.FullName).ToArray();
      }
    }

    /// <summary>The full paths listed in the dialog, in the list's order.</summary>
    public static string[] Listed(Form form) {
      return Find<ListView>(form, "lstFiles").Items.Cast<ListViewItem>().Select(i => Path.Combine(i.SubItems[1].Text, i.SubItems[0].Text)).ToArray();
    }
  }
}
