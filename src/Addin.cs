using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace ZipStudio
{
	/// <summary>
	/// Object handles the work. 
	/// </summary>
	public class Addin
	{
		private static DateTime _startup = DateTime.Now;

		// EnvDTE object we got from the Connect class. 
		private EnvDTE._DTE _dte;

		// Date this Add-in was loaded.
		public static DateTime StartupTime
		{
			set
			{
				_startup = value;
			}
			get
			{
				return _startup;
			}
		}

		public EnvDTE._DTE DTE
		{
			get
			{
				// Returns _dte.DTE rather than _dte itself, so every call goes back through the
				// root automation object.
				return (EnvDTE._DTE)_dte.DTE;
			}
		}

		public Addin(EnvDTE._DTE ApplicationObject)
		{
			_dte = ApplicationObject;
		}

		// Types of items that can be selected, Projects, Solution, ProjectItems, 
		// verify that the selected item is a *zippable* type. We can zip a file,
		// but we can't zip Solution Folders.
		public bool Available()
		{
			if (DTE.Solution == null)
			{
				return false;
			}
			Hashtable Files = new Hashtable();
			// The collected map is discarded; only whether the current selection yields at least
			// one existing file matters here.
			int Count = GetZipFiles(Files);
			if (Count <= 0)
			{
				return false;
			}
			return true;
		}

		// Performs the Command. 
		private bool Execute(Hashtable Files)
		{
			int Count = GetZipFiles(Files);
			if (Count > 0)
			{
				ZipFormData Data = GetSolutionData(DTE.Solution, Files);
				string SZPath = Data.Value(ZipFormData.DataName.SZPath);
				if (SZPath == null || SZPath == "")
				{
					FileInfo F = new FileInfo(DTE.Solution.FullName);
					// Default archive path is the solution path with its extension swapped, e.g.
					// C:\src\App.sln becomes C:\src\App.zip.
					Data.Value(ZipFormData.DataName.SZPath, Path.ChangeExtension(F.FullName, ".zip"));
				}
				ZipForm ZFrm = new ZipForm(GetFilePaths(Files), Data);
				ZFrm.ShowDialog();
				// Settings come from the form after the dialog closes, but the save flag is the
				// one read from the solution before it opened.
				bool SaveSolution = SaveSolutionData(DTE.Solution, ZFrm.Data, Data.SaveSettings);
				// A form shown with ShowDialog is not disposed when it closes.
				ZFrm.Dispose();
				if (SaveSolution == true)
				{
					DTE.Solution.SaveAs(DTE.Solution.FullName);
				}
				return true;
			}
			else
			{
				// Reached when the selection yields no files; a Yes answer fills Files with the
				// whole solution and runs again.
				DialogResult S = MessageBox.Show("ZipStudio is unable to find any files to zip.\r\nWould you like to zip the entire solution?", ZipFormData.AppString("Name"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if (S == DialogResult.Yes)
				{
					GetSolutionFiles(Files, DTE.Solution);
					// If the solution itself also yields no files, this asks again, and keeps
					// asking for as long as the user answers Yes.
					return Execute(Files);
				}
			}
			return false;
		}

		// Function is called by Connect
		public bool Execute()
		{
			Hashtable Files = new Hashtable();
			return Execute(Files);
		}

		// Get zip form data, we store this as a global variable in the solution file.
		private ZipFormData GetSolutionData(EnvDTE.Solution Solution, Hashtable Files)
		{
			ZipFormData Data = new ZipFormData(Solution.FullName, StartupTime, Files);
			bool SaveSettings = false;
			// Relies on DataName values running from 0 to Count-1 in order.
			for (int i = 0; i < Data.Count; i++)
			{
				ZipFormData.DataName DN = (ZipFormData.DataName)i;
				string Name = Data.Name(DN);
				if (Solution.Globals.get_VariableExists(Name) == true)
				{
					try
					{
						Data.Value(DN, Solution.Globals[Name].ToString());
						// Any stored variable that reads back means settings were saved before, so
						// saving stays on by default.
						SaveSettings = true;
					}
					catch
					{
					}
				}
			}
			Data.SaveSettings = SaveSettings;
			return Data;
		}

		// Save form data.
		private bool SaveSolutionData(EnvDTE.Solution Solution, ZipFormData Data, bool SaveData)
		{
			// Saving with the flag on always reports a change; with it off, a change is reported
			// only if a stored variable has to stop persisting.
			bool Modified = SaveData;
			for (int i = 0; i < Data.Count; i++)
			{
				ZipFormData.DataName DN = (ZipFormData.DataName)i;
				string Name = Data.Name(DN);
				if (SaveData == true)
				{
					Solution.Globals[Name] = Data.Value(DN);
					Solution.Globals.set_VariablePersists(Name, SaveData);
				}
				else
				{
					if (Solution.Globals.get_VariableExists(Name) == true)
					{
						Modified = true;
						Solution.Globals.set_VariablePersists(Name, false);
					}
				}
			}
			return Modified;
		}

		// Get a list of all the files we need to zip.
		private string[] GetFilePaths(Hashtable Files)
		{
			string[] Paths = new string[0];
			if (Files.Count > 0)
			{
				Paths = new string[Files.Count];
				int j = 0;
				foreach (object K in Files.Keys)
				{
					// Keys are file paths; Hashtable order is unspecified, so the form gets paths
					// in no fixed order.
					Paths[j++] = K.ToString();
				}
			}
			return Paths;
		}

		// Get All Solution Context
		private int GetSolutionFiles(Hashtable Files, EnvDTE.Solution Solution)
		{
			int Before = Files.Count;
			AddFile(Files, Solution);
			// Automation collections are 1-based, hence 1 to Count inclusive.
			for (int i = 1; i <= Solution.Projects.Count; i++)
			{
				EnvDTE.Project Project = Solution.Projects.Item(i);
				GetProjectFiles(Files, Project);
			}
			return Files.Count - Before;
		}

		// Get Project Files Context
		private int GetProjectFiles(Hashtable Files, EnvDTE.Project Project)
		{
			int Before = Files.Count;
			AddFile(Files, Project);
			if (Project.ProjectItems != null)
			{
				for (int i = 1; i <= Project.ProjectItems.Count; i++)
				{
					EnvDTE.ProjectItem PI = Project.ProjectItems.Item(i);
					AddFile(Files, PI);
					if (PI.ProjectItems != null)
					{
						GetProjectItemFiles(Files, PI.ProjectItems);
					}
					try
					{
						if (PI.SubProject != null)
						{
							GetProjectFiles(Files, PI.SubProject);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return Files.Count - Before;
		}

		// Get Project Item Files Context
		private int GetProjectItemFiles(Hashtable Files, EnvDTE.ProjectItem Item)
		{
			int Before = Files.Count;
			AddFile(Files, Item);
			if (Item.ProjectItems != null)
			{
				// Recursion covers nested items such as files under folders or dependent files.
				GetProjectItemFiles(Files, Item.ProjectItems);
			}
			try
			{
				if (Item.SubProject != null)
				{
					GetProjectFiles(Files, Item.SubProject);
				}
			}
			catch (Exception)
			{
			}
			return Files.Count - Before;
		}

		// Get Project Item Files Context
		private int GetProjectItemFiles(Hashtable Files, EnvDTE.ProjectItems Items)
		{
			int Before = Files.Count;
			for (int i = 1; i <= Items.Count; i++)
			{
				EnvDTE.ProjectItem PI = Items.Item(i);
				GetProjectItemFiles(Files, PI);
			}
			return Files.Count - Before;
		}

		// Check if an given path specifies a file.
		private bool IsFile(string FilePath)
		{
			FileInfo F = new FileInfo(FilePath);
			if (F.Exists == false)
			{
				return false;
			}
			return true;
		}

		// Check if an given path specifies a folder.
		private bool IsFolder(string FolderPath)
		{
			if (Directory.Exists(FolderPath) == false)
			{
				return false;
			}
			return true;
		}

		// A file can be added if the path is valid, and the file exists. 
		private bool CanAddFile(string FilePath)
		{
			// An empty or nonexistent path is rejected, so folders and virtual items never enter
			// the list.
			return FilePath != "" && IsFile(FilePath);
		}

		// Gets the filename for a project.
		private string GetProjectFullName(EnvDTE.Project Project)
		{
			string FileName = Project.FullName;
			int Index = FileName.LastIndexOf('.');
			string FN_Ext = Index > 0 ? FileName.Substring(Index + 1) : "";
			Index = Project.UniqueName.LastIndexOf('.');
			string PROJ_Ext = Index > 0 ? Project.UniqueName.Substring(Index + 1) : "";
			// Fixes FullName when its extension differs from the one in UniqueName: only the
			// extension at its end is swapped, e.g. "C:\pp\App.pp" with UniqueName "App.csproj"
			// gives "C:\pp\App.csproj".
			if (FN_Ext != PROJ_Ext)
			{
				if (FN_Ext == "")
				{
					// The FullName has no extension, append the one of the UniqueName.
					FileName = FileName + "." + PROJ_Ext;
				}
				else
				{
					FileName = FileName.Substring(0, FileName.Length - FN_Ext.Length) + PROJ_Ext;
				}
			}
			return FileName;
		}

		// Gets the file path given an object type.
		private string AddFilePath(object Item)
		{
			string FilePath = null;
			if (Item is EnvDTE.Solution)
			{
				FilePath = (Item as EnvDTE.Solution).FullName;
			}
			else if (Item is EnvDTE.Project)
			{
				FilePath = GetProjectFullName(Item as EnvDTE.Project);
			}
			else if (Item is EnvDTE.ProjectItem)
			{
				// Index 1 is the first file name of the item, as automation indices start at 1.
				FilePath = (Item as EnvDTE.ProjectItem).get_FileNames(1);
			}
			return FilePath;
		}

		// Adds a valid file to the Files list.
		private int AddFile(Hashtable Files, object Item)
		{
			int Before = Files.Count;
			string FilePath = AddFilePath(Item);
			if (CanAddFile(FilePath) == true)
			{
				FileItem F = new FileItem(Item);
				// Keyed by path, so an item reached twice through overlapping selections is stored
				// once and the last FileItem wins.
				Files[FilePath] = F;
			}
			// Returns 1 for a newly added path and 0 for a skipped or repeated one.
			return Files.Count - Before;
		}

		// Collects the files of the selected items.
		private int GetZipFiles(Hashtable Files)
		{
			if (DTE.SelectedItems.Count > 0)
			{
				for (int i = 1; i <= DTE.SelectedItems.Count; i++)
				{
					EnvDTE.SelectedItem SelectedItem = DTE.SelectedItems.Item(i);
					// Neither project nor item set means the node is the solution or a solution
					// folder; only a name equal to the solution file name without extension
					// selects the whole solution.
					if (SelectedItem.Project == null)
					{
						if (SelectedItem.ProjectItem == null)
						{
							EnvDTE.Solution Solution = DTE.Solution;
							FileInfo F = new FileInfo(Solution.FullName);
							string Name = F.Name.Replace(F.Extension, "");
							if (Name == SelectedItem.Name)
							{
								GetSolutionFiles(Files, Solution);
							}
						}
						else
						{
							GetProjectItemFiles(Files, SelectedItem.ProjectItem);
						}
					}
					else
					{
						// Both set is not handled, so such selections add nothing.
						if (SelectedItem.ProjectItem == null)
						{
							GetProjectFiles(Files, SelectedItem.Project);
						}
					}
				}
			}
			return Files.Count;
		}
	}
}
