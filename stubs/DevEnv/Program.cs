// Stand-in for Visual Studio (devenv): opens the .sln named by the first argument with the
// Solution Explorer nodes named by the others selected, loads the add-in ZipStudio.Connect, and
// runs its command once, as a click on its Tools menu entry does.

using System;
using System.Linq;

namespace DevEnv {

  public static class Program {

    [STAThread]
    public static int Main(string[] args) {
      if (args.Length == 0) {
        Console.Error.WriteLine("usage: DevEnv.exe path/to/App.sln [selected ...]");
        return 2;
      }
      Host host = new Host(typeof(ZipStudio.Connect), args[0], args.Skip(1).ToArray());
      host.Start();
      Console.WriteLine("Tools menu: " + string.Join(" | ", host.Dte.Tools));
      if (host.Command == null) {
        Console.WriteLine("The add-in registered no command.");
        return 1;
      }
      Console.WriteLine(host.Command + ((host.QueryStatus() & EnvDTE.vsCommandStatus.vsCommandStatusEnabled) != 0 ? " is enabled." : " is disabled."));
      host.Exec();
      host.Stop();
      Console.WriteLine(host.Dte.Solution.Saved ? "Solution saved." : "Solution not saved.");
      return 0;
    }
  }
}
