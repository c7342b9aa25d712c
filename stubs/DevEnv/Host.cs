// Stand-in for Visual Studio as the add-in's host: its automation root (DTE), its commands and
// the Tools menu, and the host's part in loading the add-in and running its command. It opens a
// real .sln; the dialog and the message boxes are the user's to answer.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using EnvDTE;
using Extensibility;

namespace DevEnv {

  public class AddIn {
    public string ProgID { get; set; }
  }

  public class CommandBar {
    public readonly List<string> Controls = new List<string>();
  }

  public class CommandBars {
    public readonly Dictionary<string, CommandBar> Bars = new Dictionary<string, CommandBar> { { "Tools", new CommandBar { Controls = { "Options..." } } } };
    public CommandBar Item(object name) { return Bars[(string)name]; }
  }

  public class Command {
    public string Name { get; set; }
    public string ButtonText { get; set; }
    public object AddControl(object owner, int position) {
      ((CommandBar)owner).Controls.Insert(position - 1, ButtonText);
      return null;
    }
  }

  public class Commands {
    public readonly Dictionary<string, Command> Named = new Dictionary<string, Command>();
    public Command AddNamedCommand(object addIn, string name, string buttonText, string tooltip, bool msoButton, int bitmap, object[] contextGuids, int status) {
      string fullName = ((AddIn)addIn).ProgID + "." + name;
      if (Named.ContainsKey(fullName)) {
        throw new ArgumentException("The command " + fullName + " exists already.");
      }
      return Named[fullName] = new Command { Name = fullName, ButtonText = buttonText };
    }
  }

  public class Dte {
    private readonly CommandBars _bars = new CommandBars();
    public object DTE { get { return Automation.Wrap<_DTE>(this); } }
    public Solution Solution { get; set; }
    public Collection SelectedItems { get; } = new Collection();
    public Commands Commands { get; } = new Commands();
    public object CommandBars { get { return Automation.Wrap<Microsoft.VisualStudio.CommandBars._CommandBars>(_bars); } }
    public List<string> Tools { get { return _bars.Bars["Tools"].Controls; } }
  }

  /// <summary>
  /// Loads the add-in into a solution with a selection and runs its command, as Visual Studio
  /// does when the add-in is set up and its menu entry is clicked.
  /// </summary>
  public class Host {
    private readonly Type _type;
    private object _addIn;
    private Array _custom = new object[0];
    public readonly Dte Dte = new Dte();

    public Host(Type addInType, string solution, params string[] selection) {
      _type = addInType;
      Dte.Solution = new Solution(solution);
      foreach (string name in selection.Length > 0 ? selection : new[] { System.IO.Path.GetFileNameWithoutExtension(solution) }) {
        Dte.SelectedItems.List.Add(Dte.Solution.Select(name));
      }
    }

    /// <summary>The full name of the add-in's command, or null before it registers one.</summary>
    public string Command { get { return Dte.Commands.Named.Keys.FirstOrDefault(); } }

    public void Start() {
      _addIn = Activator.CreateInstance(_type);
      AddIn addIn = new AddIn { ProgID = _type.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Single().Value };
      ((IDTExtensibility2)_addIn).OnConnection(Dte.DTE, ext_ConnectMode.ext_cm_UISetup, Automation.Wrap<EnvDTE.AddIn>(addIn), ref _custom);
      ((IDTExtensibility2)_addIn).OnStartupComplete(ref _custom);
    }

    public vsCommandStatus QueryStatus() {
      vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
      object text = null;
      ((IDTCommandTarget)_addIn).QueryStatus(Command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
      return status;
    }

    public bool Exec() {
      object varIn = null, varOut = null;
      bool handled = false;
      ((IDTCommandTarget)_addIn).Exec(Command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
      return handled;
    }

    public void Stop() {
      ((IDTExtensibility2)_addIn).OnBeginShutdown(ref _custom);
      ((IDTExtensibility2)_addIn).OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref _custom);
    }
  }
}
