// Stand-in for what Visual Studio shows of a solution: opened from a real .sln and its project
// files, with only the members that the add-in calls. Automation presents these classes through
// the EnvDTE interfaces.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DevEnv {

  /// <summary>
  /// An automation collection: Count, and Item(i) from 1 to Count.
  /// </summary>
  public class Collection {
    public readonly List<object> List = new List<object>();
    public int Count { get { return List.Count; } }
    public object Item(object index) { return List[Convert.ToInt32(index) - 1]; }
  }

  /// <summary>
  /// A project, a solution folder (no file) or the Miscellaneous Files project.
  /// </summary>
  public class Project {
    public string Name { get; set; }
    public string FullName { get; set; }
    public string UniqueName { get; set; }
    public Collection ProjectItems { get; } = new Collection();
  }

  /// <summary>
  /// A file or folder of a project, a solution item, or a project nested in a solution folder.
  /// </summary>
  public class ProjectItem {
    public string Name { get; set; }
    public string Path { get; set; }
    public Project SubProject { get; set; }
    public Project ContainingProject { get; set; }
    public Collection ProjectItems { get; } = new Collection();
    public string FileNames(short index) { return Path; }
  }

  public class SelectedItem {
    public string Name { get; set; }
    public Project Project { get; set; }
    public ProjectItem ProjectItem { get; set; }
  }

  /// <summary>
  /// Solution variables: those read from the .sln persist; a new one persists once it is told to.
  /// </summary>
  public class Globals {
    public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
    public readonly HashSet<string> Persisting = new HashSet<string>();
    public bool VariableExists(string name) { return Values.ContainsKey(name); }
    public object VariableValue(string name) { return Values[name]; }
    public void VariableValue(string name, object value) { Values[name] = value; }
    public void VariablePersists(string name, bool persists) {
      if (persists) { Persisting.Add(name); } else { Persisting.Remove(name); }
    }
  }

  public class Solution {

    private const string SolutionFolder = "{2150E333-8FDC-42A3-9474-1A3956D46DE8}";
    private static readonly Regex ProjectLine = new Regex("^Project\\(\"(?<type>[^\"]*)\"\\)\\s*=\\s*\"(?<name>[^\"]*)\"\\s*,\\s*\"(?<path>[^\"]*)\"\\s*,\\s*\"(?<guid>[^\"]*)\"");
    private readonly string[] _lines;
    private readonly string _newLine;
    private Project _miscFiles;

    public string FullName { get; private set; }
    public Collection Projects { get; } = new Collection();
    public Globals Globals { get; } = new Globals();
    public bool Saved { get; private set; }
    /// <summary>Every project, nested ones included.</summary>
    public readonly List<Project> All = new List<Project>();

    public Solution(string path) {
      FullName = System.IO.Path.GetFullPath(path);
      string text = File.ReadAllText(FullName);
      _newLine = text.Contains("\r\n") ? "\r\n" : "\n";
      _lines = text.Split(new[] { _newLine }, StringSplitOptions.None);
      Dictionary<string, Project> byGuid = new Dictionary<string, Project>();
      Dictionary<string, string> nested = new Dictionary<string, string>();
      Project current = null;
      string section = null;
      foreach (string line in _lines.Select(l => l.Trim())) {
        Match match = ProjectLine.Match(line);
        if (match.Success) {
          current = Open(match.Groups["name"].Value, match.Groups["path"].Value, match.Groups["guid"].Value, match.Groups["type"].Value == SolutionFolder);
          byGuid[match.Groups["guid"].Value] = current;
          All.Add(current);
        } else if (line.StartsWith("ProjectSection(") || line.StartsWith("GlobalSection(")) {
          section = line.Substring(line.IndexOf('(') + 1, line.IndexOf(')') - line.IndexOf('(') - 1);
        } else if (line == "EndProjectSection" || line == "EndGlobalSection") {
          section = null;
        } else if (section != null && line.Contains("=")) {
          string key = line.Substring(0, line.IndexOf('=')).Trim(), value = line.Substring(line.IndexOf('=') + 1).Trim();
          if (section == "SolutionItems") {
            Add(current, Full(key), null);
          } else if (section == "NestedProjects") {
            nested[key] = value;
          } else if (section == "ExtensibilityGlobals") {
            Globals.Values[key] = value;
            Globals.Persisting.Add(key);
          }
        }
      }
      foreach (KeyValuePair<string, string> pair in nested) {
        Add(byGuid[pair.Value], byGuid[pair.Key].FullName, byGuid[pair.Key]).Name = byGuid[pair.Key].Name;
      }
      Projects.List.AddRange(All.Except(nested.Keys.Select(guid => byGuid[guid])));
    }

    private string Full(string relative) {
      return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FullName), relative.Replace('\\', System.IO.Path.DirectorySeparatorChar)));
    }

    private Project Open(string name, string path, string guid, bool folder) {
      Project project = new Project { Name = name, FullName = folder ? "" : Full(path), UniqueName = folder ? guid : path.Replace('\\', System.IO.Path.DirectorySeparatorChar) };
      if (!folder && File.Exists(project.FullName)) {
        foreach (XElement element in XDocument.Load(project.FullName).Descendants().Where(e => e.Parent != null && e.Parent.Name.LocalName == "ItemGroup")) {
          string include = (string)element.Attribute("Include");
          if (include != null && !element.Name.LocalName.EndsWith("Reference")) {
            Add(project, System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(project.FullName), include.Replace('\\', System.IO.Path.DirectorySeparatorChar))), null);
          }
        }
      }
      return project;
    }

    /// <summary>
    /// Adds the file at path to project, under folder items for the folders between them.
    /// </summary>
    private ProjectItem Add(Project project, string path, Project subProject) {
      Collection items = project.ProjectItems;
      string folder = project.FullName == "" ? "" : System.IO.Path.GetDirectoryName(project.FullName);
      string relative = folder != "" && path.StartsWith(folder + System.IO.Path.DirectorySeparatorChar) ? path.Substring(folder.Length + 1) : System.IO.Path.GetFileName(path);
      string[] parts = relative.Split(System.IO.Path.DirectorySeparatorChar);
      for (int i = 0; i < parts.Length - 1; i++) {
        folder = System.IO.Path.Combine(folder, parts[i]);
        ProjectItem parent = items.List.Cast<ProjectItem>().FirstOrDefault(item => item.Name == parts[i] && item.SubProject == null);
        if (parent == null) {
          parent = new ProjectItem { Name = parts[i], Path = folder + System.IO.Path.DirectorySeparatorChar, ContainingProject = project };
          items.List.Add(parent);
        }
        items = parent.ProjectItems;
      }
      ProjectItem added = new ProjectItem { Name = parts[parts.Length - 1], Path = path, SubProject = subProject, ContainingProject = project };
      items.List.Add(added);
      return added;
    }

    /// <summary>
    /// The Solution Explorer node named by name: the solution, a project (by name or project
    /// file), a file of a project (a path relative to the solution's folder, or full), an
    /// existing file in no project, which opens as a miscellaneous file, or else a node with
    /// neither project nor item.
    /// </summary>
    public SelectedItem Select(string name) {
      SelectedItem selected = new SelectedItem { Name = name };
      if (name == System.IO.Path.GetFileNameWithoutExtension(FullName)) {
        return selected;
      }
      string path = Full(name).TrimEnd(System.IO.Path.DirectorySeparatorChar);
      selected.Project = All.FirstOrDefault(p => p.FullName != "" && (p.Name == name || p.FullName == path));
      if (selected.Project != null) {
        selected.Name = selected.Project.Name;
        return selected;
      }
      selected.ProjectItem = All.SelectMany(p => Items(p.ProjectItems)).FirstOrDefault(i => i.SubProject == null && i.Path.TrimEnd(System.IO.Path.DirectorySeparatorChar) == path);
      if (selected.ProjectItem == null && File.Exists(path)) {
        if (_miscFiles == null) {
          _miscFiles = new Project { Name = "Miscellaneous Files", FullName = "", UniqueName = "<MiscFiles>" };
          Projects.List.Add(_miscFiles);
          All.Add(_miscFiles);
        }
        selected.ProjectItem = new ProjectItem { Name = System.IO.Path.GetFileName(path), Path = path, ContainingProject = _miscFiles };
        _miscFiles.ProjectItems.List.Add(selected.ProjectItem);
      }
      if (selected.ProjectItem != null) {
        selected.Name = selected.ProjectItem.Name;
      }
      return selected;
    }

    private static IEnumerable<ProjectItem> Items(Collection items) {
      return items.List.Cast<ProjectItem>().SelectMany(i => new[] { i }.Concat(Items(i.ProjectItems)));
    }

    /// <summary>
    /// Writes the .sln back, its ExtensibilityGlobals section holding the persisting variables
    /// (none when none do), the rest as it was.
    /// </summary>
    public void SaveAs(string path) {
      List<string> lines = new List<string>();
      bool skip = false;
      foreach (string line in _lines) {
        if (line.Trim().StartsWith("GlobalSection(ExtensibilityGlobals)")) {
          skip = true;
        } else if (skip) {
          skip = line.Trim() != "EndGlobalSection";
        } else {
          if (line.Trim() == "EndGlobal" && Globals.Persisting.Count > 0) {
            lines.Add("\tGlobalSection(ExtensibilityGlobals) = postSolution");
            lines.AddRange(Globals.Persisting.Where(Globals.Values.ContainsKey).Select(name => "\t\t" + name + " = " + Globals.Values[name]));
            lines.Add("\tEndGlobalSection");
          }
          lines.Add(line);
        }
      }
      File.WriteAllText(path, string.Join(_newLine, lines));
      FullName = System.IO.Path.GetFullPath(path);
      Saved = true;
    }
  }
}
