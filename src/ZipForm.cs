// File       : ZipForm.cs
// Library    : ZipStudio
// Description: The main form for processing zip creation.

#region Using directives

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

#endregion

namespace ZipStudio {
  /// <summary>
  /// Main dialog for building a zip archive from a list of candidate files. The user filters the
  /// list, removes entries and picks the output path. The files to archive are the paths left after
  /// filtering, held in _includeFilePaths.
  /// </summary>
  public class ZipForm : System.Windows.Forms.Form {

    #region  Members

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Installed as lstFiles.ListViewItemSorter, so every lstFiles.Sort() call, including the one
    /// inside SetFileGrid, uses whatever column and direction the last header click left here.
    /// </summary>
    private ListViewColumnSorter _columnSorter = null;
    /// <summary>
    /// Full candidate list from the constructor. It is never modified; every rebuild filters again
    /// from it.
    /// </summary>
    private string[] _filePaths = null;
    /// <summary>
    /// Sorted output of the most recent SetFileGrid call. This array, not the visible rows, is what
    /// CreateArchive receives.
    /// </summary>
    private string[] _includeFilePaths = null;
    /// <summary>
    /// Keyed by full path (directory + separator + file name); a key stays excluded across filter
    /// changes until Reset File List clears the table.
    /// </summary>
    private Hashtable _excludeItems = new Hashtable();
    /// <summary>
    /// Settings holder shared with the caller. SetFileGrid looks up each existing file path in its
    /// Files table to read MiscFileItem.
    /// </summary>
    private ZipFormData _data = null;
    
    private System.Windows.Forms.Button btnDone;
    private System.Windows.Forms.CheckBox chkOpenFolder;
    private System.Windows.Forms.GroupBox grpActions;
    private System.Windows.Forms.GroupBox grpFiles;
    private System.Windows.Forms.ListView lstFiles;
    private System.Windows.Forms.ColumnHeader Filename;
    private System.Windows.Forms.ColumnHeader Filepath;
    private System.Windows.Forms.ColumnHeader DateModified;
    private System.Windows.Forms.CheckBox chkFullPathInfo;
    private System.Windows.Forms.CheckBox chkModifiedFiles;
    private System.Windows.Forms.TextBox txtFilepath;
    private System.Windows.Forms.Label lblFilepath;
    private System.Windows.Forms.Button btnFilepath;
    private System.Windows.Forms.Button btnCreateZipFile;
    private System.Windows.Forms.CheckBox chkOpenFile;
    private System.Windows.Forms.Button btnRemoveSelection;
    private System.Windows.Forms.Button btnResetList;
    private System.Windows.Forms.SaveFileDialog savZipFileDlg;
    private System.Windows.Forms.CheckBox chkSaveSettings;
    private CheckBox chkIncludeMisc;

    #endregion

    #region  Other

    /// <summary>
    /// Field to access public _data for Zip
    /// </summary>
    public ZipFormData Data {
      get { return _data; }
      set { _data = value; }
    }

    /// <summary>
    /// Copies stored settings into the controls. A flag counts as checked unless it is null, empty
    /// or exactly "false", so "true" and "yes" both check it.
    /// </summary>
    private void SetFormData() {
      string open = _data.Value(ZipFormData.DataName.SZOpenFile);
      chkOpenFile.Checked = (open == null || open == "" || open == "false") ? false : true;

      string folder = _data.Value(ZipFormData.DataName.SZOpenFolder);
      chkOpenFolder.Checked = (folder == null || folder == "" || folder == "false") ? false : true;

      txtFilepath.Text = _data.Value(ZipFormData.DataName.SZPath);
    }

    /// <summary>
    /// Writes the controls back into _data as "true"/"false" strings and the typed path. The create
    /// handler calls this first, so it uses text edited by hand rather than only a browsed path.
    /// </summary>
    private void GetFormData() {
      _data.Value(ZipFormData.DataName.SZOpenFile, chkOpenFile.Checked ? "true" : "false");
      _data.Value(ZipFormData.DataName.SZOpenFolder, chkOpenFolder.Checked ? "true" : "false");
      _data.Value(ZipFormData.DataName.SZPath, txtFilepath.Text);
    }

    /// <summary>
    /// Rebuilds the grid and returns the included paths. Selected rows are first recorded in
    /// ExcludeItems, because the clear below would drop the selection. Each path that still exists
    /// on disk is then tested against the modified-only filter, the miscellaneous flag and the
    /// exclusion table.
    /// </summary>
    private string[] SetFileGrid(ListView List, string[] FilePaths, bool OnlyChangedFiles, DateTime ChangeDate, bool IncludeMiscFiles, Hashtable ExcludeItems) {
      ArrayList lst = new ArrayList();
      if (ExcludeItems != null) {
        foreach (ListViewItem item in List.SelectedItems) {
          string path = Path.Combine(item.SubItems[1].Text, item.SubItems[0].Text);
          ExcludeItems[path] = path;
        }
      }
      List.Items.Clear();
      foreach (string filePath in FilePaths) {
        FileInfo file = new FileInfo(filePath);
        if (file.Exists) {
          DateTime dt = file.LastWriteTime;
          // With OnlyChangedFiles set and ChangeDate 10:00, a file written at 9:00 gives CompareTo
          // > 0 and is dropped. A file written at 10:00 or 10:30 is kept.
          bool include = (OnlyChangedFiles && ChangeDate.CompareTo(file.LastWriteTime) > 0 ? false : true);
          // This test can only turn include off; it never brings back a file rejected by the date
          // filter.
          if ((_data.Files[filePath] as FileItem).MiscFileItem) {
            include = (IncludeMiscFiles ? include : false);
          }
          // Hashtable returns null for a missing key, so any path not recorded as excluded passes.
          if (include && ExcludeItems[filePath] == null) {
            string[] info = new string[3];
            // Removes the directory part. For example, "C:\\src\\a.cs" with directory "C:\\src"
            // gives "\\a.cs", and the next line strips the leading separator.
            info[0] = filePath.Replace(file.DirectoryName, "");
            if (info[0].StartsWith(Path.DirectorySeparatorChar.ToString())) { info[0] = info[0].Substring(1); }
            info[1] = file.DirectoryName;
            // The sorter's date branch runs DateTime.Parse on this text because the "Date
            // Modified" header contains "date". Changing this format must keep it parseable.
            info[2] = dt.ToString("yyyy/MM/dd hh:mm tt");
            ListViewItem item = new ListViewItem(info);
            List.Items.Add(item);
            lst.Add(filePath);
          }
        }
      }
      // Sorting after the rebuild keeps the user's chosen column and direction for the new rows.
      lstFiles.Sort();
      // Sorted separately by full path, so the returned order does not depend on the grid's
      // current sort column.
      lst.Sort();
      return lst.ToArray(typeof(string)) as string[];
    }

    /// <summary>
    /// Must follow each rebuild. With zero rows the Create button is disabled, so an empty archive
    /// cannot be requested.
    /// </summary>
    private void UpdateFileDisplayStatus() {
      grpFiles.Text = "Included " + lstFiles.Items.Count.ToString() + " files:";
      btnCreateZipFile.Enabled = lstFiles.Items.Count > 0;
    }
    #endregion
    #region  Constructor
    /// <summary>
    /// InitializeComponent must run first because the sorter needs lstFiles. The sorter must be
    /// installed before the first SetFileGrid so the initial rows sort by column 0 ascending.
    /// </summary>
    public ZipForm(string[] FilePaths, ZipFormData Data) {
      InitializeComponent();

      this.Text = ZipFormData.AppString("Title");

      _columnSorter = new ListViewColumnSorter(lstFiles);
      lstFiles.ListViewItemSorter = _columnSorter;
      _columnSorter.ColumnToSort = 0;
      _columnSorter.SortOrder = SortOrder.Ascending;

      _data = Data;

      // An empty or null stored path becomes "c:\" followed by the resource string "appName" and
      // ".zip". Browse later needs this non-empty path to find a parent folder.
      if (_data.Value(ZipFormData.DataName.SZPath) == null || _data.Value(ZipFormData.DataName.SZPath) == "")
        _data.Value(ZipFormData.DataName.SZPath, "c:\\" + ZipFormData.AppString("Name") + ".zip");

      SetFormData();
			
      _filePaths = FilePaths;
      // No row is selected yet, so this first build adds nothing to _excludeItems.
      _includeFilePaths = SetFileGrid(lstFiles, _filePaths, chkModifiedFiles.Checked, _data.StartupTime, chkIncludeMisc.Checked, _excludeItems);
      // Read back only in ZipForm_Closed.
      chkSaveSettings.Checked = _data.SaveSettings;
      UpdateFileDisplayStatus();
    }
    #endregion

    #region  Dispose
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // components is created in ZipForm_Load and owns the tooltip, so disposing it here releases
      // that tooltip.
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    #endregion // Dispose
    #region  Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ZipForm));
      this.btnDone = new System.Windows.Forms.Button();
      this.btnCreateZipFile = new System.Windows.Forms.Button();
      this.chkOpenFolder = new System.Windows.Forms.CheckBox();
      this.grpActions = new System.Windows.Forms.GroupBox();
      this.chkOpenFile = new System.Windows.Forms.CheckBox();
      this.grpFiles = new System.Windows.Forms.GroupBox();
      this.chkIncludeMisc = new System.Windows.Forms.CheckBox();
      this.chkSaveSettings = new System.Windows.Forms.CheckBox();
      this.btnResetList = new System.Windows.Forms.Button();
      this.btnRemoveSelection = new System.Windows.Forms.Button();
      this.chkModifiedFiles = new System.Windows.Forms.CheckBox();
      this.chkFullPathInfo = new System.Windows.Forms.CheckBox();
      this.lstFiles = new System.Windows.Forms.ListView();
      this.Filename = new System.Windows.Forms.ColumnHeader();
      this.Filepath = new System.Windows.Forms.ColumnHeader();
      this.DateModified = new System.Windows.Forms.ColumnHeader();
      this.txtFilepath = new System.Windows.Forms.TextBox();
      this.lblFilepath = new System.Windows.Forms.Label();
      this.btnFilepath = new System.Windows.Forms.Button();
      this.savZipFileDlg = new System.Windows.Forms.SaveFileDialog();
      this.grpActions.SuspendLayout();
      this.grpFiles.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnDone
      // 
      this.btnDone.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnDone.Location = new System.Drawing.Point(424, 384);
      this.btnDone.Name = "btnDone";
      this.btnDone.Size = new System.Drawing.Size(88, 23);
      this.btnDone.TabIndex = 15;
      this.btnDone.Text = "&Done";
      this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
      // 
      // btnCreateZipFile
      // 
      this.btnCreateZipFile.Location = new System.Drawing.Point(352, 32);
      this.btnCreateZipFile.Name = "btnCreateZipFile";
      this.btnCreateZipFile.Size = new System.Drawing.Size(136, 23);
      this.btnCreateZipFile.TabIndex = 14;
      this.btnCreateZipFile.Text = "&Create Zip File";
      this.btnCreateZipFile.Click += new System.EventHandler(this.btnCreateZipFile_Click);
      // 
      // chkOpenFolder
      // 
      this.chkOpenFolder.Location = new System.Drawing.Point(16, 24);
      this.chkOpenFolder.Name = "chkOpenFolder";
      this.chkOpenFolder.Size = new System.Drawing.Size(168, 16);
      this.chkOpenFolder.TabIndex = 12;
      this.chkOpenFolder.Text = "&Open Folder After Creation..";
      // 
      // grpActions
      // 
      this.grpActions.Controls.Add(this.chkOpenFile);
      this.grpActions.Controls.Add(this.btnCreateZipFile);
      this.grpActions.Controls.Add(this.chkOpenFolder);
      this.grpActions.Location = new System.Drawing.Point(8, 304);
      this.grpActions.Name = "grpActions";
      this.grpActions.Size = new System.Drawing.Size(504, 72);
      this.grpActions.TabIndex = 11;
      this.grpActions.TabStop = false;
      this.grpActions.Text = "Zip File";
      // 
      // chkOpenFile
      // 
      this.chkOpenFile.Location = new System.Drawing.Point(16, 48);
      this.chkOpenFile.Name = "chkOpenFile";
      this.chkOpenFile.Size = new System.Drawing.Size(168, 16);
      this.chkOpenFile.TabIndex = 13;
      this.chkOpenFile.Text = "Open &Zip File..";
      // 
      // grpFiles
      // 
      this.grpFiles.Controls.Add(this.chkIncludeMisc);
      this.grpFiles.Controls.Add(this.chkSaveSettings);
      this.grpFiles.Controls.Add(this.btnResetList);
      this.grpFiles.Controls.Add(this.btnRemoveSelection);
      this.grpFiles.Controls.Add(this.chkModifiedFiles);
      this.grpFiles.Controls.Add(this.chkFullPathInfo);
      this.grpFiles.Controls.Add(this.lstFiles);
      this.grpFiles.Location = new System.Drawing.Point(8, 64);
      this.grpFiles.Name = "grpFiles";
      this.grpFiles.Size = new System.Drawing.Size(504, 232);
      this.grpFiles.TabIndex = 3;
      this.grpFiles.TabStop = false;
      this.grpFiles.Text = "Included Files";
      // 
      // chkIncludeMisc
      // 
      this.chkIncludeMisc.Location = new System.Drawing.Point(176, 200);
      this.chkIncludeMisc.Name = "chkIncludeMisc";
      this.chkIncludeMisc.Size = new System.Drawing.Size(152, 16);
      this.chkIncludeMisc.TabIndex = 8;
      this.chkIncludeMisc.Text = "&Add Miscellaneous Files";
      this.chkIncludeMisc.CheckedChanged += new System.EventHandler(this.chkIncludeMisc_CheckedChanged);
      // 
      // chkSaveSettings
      // 
      this.chkSaveSettings.Location = new System.Drawing.Point(16, 200);
      this.chkSaveSettings.Name = "chkSaveSettings";
      this.chkSaveSettings.Size = new System.Drawing.Size(152, 16);
      this.chkSaveSettings.TabIndex = 6;
      this.chkSaveSettings.Text = "Sa&ve Settings";
      // 
      // btnResetList
      // 
      this.btnResetList.Location = new System.Drawing.Point(352, 168);
      this.btnResetList.Name = "btnResetList";
      this.btnResetList.Size = new System.Drawing.Size(136, 23);
      this.btnResetList.TabIndex = 9;
      this.btnResetList.Text = "Reset File &List";
      this.btnResetList.Click += new System.EventHandler(this.btnResetList_Click);
      // 
      // btnRemoveSelection
      // 
      this.btnRemoveSelection.Location = new System.Drawing.Point(352, 200);
      this.btnRemoveSelection.Name = "btnRemoveSelection";
      this.btnRemoveSelection.Size = new System.Drawing.Size(136, 23);
      this.btnRemoveSelection.TabIndex = 10;
      this.btnRemoveSelection.Text = "&Remove Selected Items";
      this.btnRemoveSelection.Click += new System.EventHandler(this.btnRemoveSelection_Click);
      // 
      // chkModifiedFiles
      // 
      this.chkModifiedFiles.Location = new System.Drawing.Point(176, 176);
      this.chkModifiedFiles.Name = "chkModifiedFiles";
      this.chkModifiedFiles.Size = new System.Drawing.Size(152, 16);
      this.chkModifiedFiles.TabIndex = 7;
      this.chkModifiedFiles.Text = "Add Only &Modified Files";
      this.chkModifiedFiles.CheckedChanged += new System.EventHandler(this.chkModifiedFiles_CheckedChanged);
      // 
      // chkFullPathInfo
      // 
      this.chkFullPathInfo.Location = new System.Drawing.Point(16, 176);
      this.chkFullPathInfo.Name = "chkFullPathInfo";
      this.chkFullPathInfo.Size = new System.Drawing.Size(152, 16);
      this.chkFullPathInfo.TabIndex = 5;
      this.chkFullPathInfo.Text = "Save &Full Path Info";
      // 
      // lstFiles
      // 
      this.lstFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Filename,
            this.Filepath,
            this.DateModified});
      this.lstFiles.FullRowSelect = true;
      this.lstFiles.Location = new System.Drawing.Point(8, 24);
      this.lstFiles.Name = "lstFiles";
      this.lstFiles.Size = new System.Drawing.Size(488, 136);
      this.lstFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.lstFiles.TabIndex = 4;
      this.lstFiles.View = System.Windows.Forms.View.Details;
      this.lstFiles.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstFiles_ColumnClick);
      // 
      // Filename
      // 
      this.Filename.Text = "Filename";
      this.Filename.Width = 119;
      // 
      // Filepath
      // 
      this.Filepath.Text = "Filepath";
      this.Filepath.Width = 227;
      // 
      // DateModified
      // 
      this.DateModified.Text = "Date Modified";
      this.DateModified.Width = 121;
      // 
      // txtFilepath
      // 
      this.txtFilepath.Location = new System.Drawing.Point(8, 32);
      this.txtFilepath.Name = "txtFilepath";
      this.txtFilepath.Size = new System.Drawing.Size(408, 20);
      this.txtFilepath.TabIndex = 1;
      this.txtFilepath.Text = "";
      // 
      // lblFilepath
      // 
      this.lblFilepath.Location = new System.Drawing.Point(8, 16);
      this.lblFilepath.Name = "lblFilepath";
      this.lblFilepath.Size = new System.Drawing.Size(96, 16);
      this.lblFilepath.TabIndex = 0;
      this.lblFilepath.Text = "Zip File Path";
      // 
      // btnFilepath
      // 
      this.btnFilepath.Location = new System.Drawing.Point(424, 31);
      this.btnFilepath.Name = "btnFilepath";
      this.btnFilepath.Size = new System.Drawing.Size(88, 23);
      this.btnFilepath.TabIndex = 2;
      this.btnFilepath.Text = "&Browse..";
      this.btnFilepath.Click += new System.EventHandler(this.btnFilepath_Click);
      // 
      // savZipFileDlg
      // 
      this.savZipFileDlg.Filter = "Zip Files (*.zip)|*.zip";
      this.savZipFileDlg.OverwritePrompt = false;
      this.savZipFileDlg.Title = "Save Zip File As";
      // 
      // ZipForm
      //
      this.AcceptButton = this.btnCreateZipFile;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.btnDone;
      this.ClientSize = new System.Drawing.Size(522, 415);
      this.Controls.Add(this.btnFilepath);
      this.Controls.Add(this.lblFilepath);
      this.Controls.Add(this.grpFiles);
      this.Controls.Add(this.grpActions);
      this.Controls.Add(this.btnDone);
      this.Controls.Add(this.txtFilepath);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ZipForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Load += new System.EventHandler(this.ZipForm_Load);
      this.Closed += new System.EventHandler(this.ZipForm_Closed);
      this.grpActions.ResumeLayout(false);
      this.grpFiles.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// The only place the Save Settings box is copied back to _data.
    /// </summary>
    private void ZipForm_Closed(object sender, System.EventArgs e) {
      _data.SaveSettings = chkSaveSettings.Checked;
    }

    private void btnDone_Click(object sender, System.EventArgs e) {
      this.Close();
    }

    /// <summary>
    /// Saves the form state, asks before overwriting an existing file, then builds the archive.
    /// Success is judged by whether the file exists afterwards.
    /// </summary>
    private void btnCreateZipFile_Click(object sender, System.EventArgs e) {
      GetFormData();
      FileInfo zipFile = new FileInfo(_data.Value(ZipFormData.DataName.SZPath));
      if (zipFile.Exists) {
        DialogResult result = System.Windows.Forms.MessageBox.Show(this, "File '" + _data.Value(ZipFormData.DataName.SZPath) + "' exists. Overwrite?", ZipFormData.AppString("Name"), MessageBoxButtons.YesNo);
        if (result == DialogResult.No) {
          return;
        }
      }
      
      Zip.ZipArchive zipArchive = new Zip.ZipArchive();
      string errorMessage = null;
      try {
        // Passes the included paths and the negation of the full-path box; any exception is only
        // recorded.
        zipArchive.CreateArchive(_data.Value(ZipFormData.DataName.SZPath),_data.SolutionFilePath,_includeFilePaths,!chkFullPathInfo.Checked);
      }
      catch (System.Exception ex) {
        errorMessage = ex.Message;
      }
      // A fresh FileInfo is needed because the earlier instance cached Exists from before the
      // archive was written.
      zipFile = new FileInfo(_data.Value(ZipFormData.DataName.SZPath));
      // If CreateArchive threw, this test fails and the else branch replaces the exception text,
      // so the user sees only the generic "could not be created" message.
      if (errorMessage == null && zipFile.Exists) {
        System.Windows.Forms.MessageBox.Show(this, "File '" + _data.Value(ZipFormData.DataName.SZPath) + "' created." , ZipFormData.AppString("Name") );
        if (chkOpenFile.Checked) {
          Process.Start(_data.Value(ZipFormData.DataName.SZPath));
        }
        if (chkOpenFolder.Checked) {
          // Explorer's "/select," switch opens the containing folder with the new file
          // highlighted.
          string command = "/select,\"" + _data.Value(ZipFormData.DataName.SZPath) + "\"";
          Process.Start("explorer.exe",command);
        }
      } else {
        errorMessage = "File '" + _data.Value(ZipFormData.DataName.SZPath) + "' could not be created.";
      }
      if (errorMessage != null) {
        System.Windows.Forms.MessageBox.Show(this, errorMessage, ZipFormData.AppString("Name"), MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// The dialog starts in the parent of the stored path, not the text box. For "c:\\app.zip" that
    /// is "c:\\".
    /// </summary>
    private void btnFilepath_Click(object sender, System.EventArgs e) {
      DirectoryInfo directory = Directory.GetParent(_data.Value(ZipFormData.DataName.SZPath));
      savZipFileDlg.InitialDirectory = directory.FullName;

      savZipFileDlg.Filter = "Zip files (*.zip)|*.zip" ;
      savZipFileDlg.FilterIndex = 1 ;
      savZipFileDlg.RestoreDirectory = true ;
      if (savZipFileDlg.ShowDialog() == DialogResult.OK ) { 
        txtFilepath.Text = savZipFileDlg.FileName;
        // Keeps _data in step with the text box without waiting for GetFormData.
        _data.Value(ZipFormData.DataName.SZPath, txtFilepath.Text);
      }
    }

    /// <summary>
    /// Clicking the sorted column flips its direction; clicking any other column sorts that column
    /// ascending.
    /// </summary>
    private void lstFiles_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
      // Determine if the clicked column is already the column that is being sorted.
      if ( e.Column == _columnSorter.SortColumn ) {
        // Reverse the current sort direction for this column.
        if (_columnSorter.Order == SortOrder.Ascending) {
          _columnSorter.Order = SortOrder.Descending;
        } else {
          _columnSorter.Order = SortOrder.Ascending;
        }
      } else {
        // Set the column number that is to be sorted; default to ascending.
        _columnSorter.SortColumn = e.Column;
        _columnSorter.Order = SortOrder.Ascending;
      }
      // Perform the sort with these new sort options.
      this.lstFiles.Sort();
    }

    /// <summary>
    /// Recurses into containers so controls inside group boxes also get tips. Each tip is the
    /// resource string "hlp" plus the control's Name.
    /// </summary>
    private void SetToolTips(Control.ControlCollection Controls, ToolTip ToolTip) {
      foreach (Control control in Controls) {
        ToolTip.SetToolTip(control, ZipFormData.HelpString(control));
        if (control.HasChildren) {
          SetToolTips(control.Controls, ToolTip);
        }
      }
    }

    /// <summary>
    /// Entry point that walks the form's top-level controls; nested ones go through the overload
    /// above.
    /// </summary>
    private void SetToolTips(ToolTip ToolTip) {
      foreach (Control control in this.Controls) {
        ToolTip.SetToolTip(control, ZipFormData.HelpString(control));
        if (control.HasChildren) {
          SetToolTips(control.Controls, ToolTip);
        }
      }
    }

    /// <summary>
    /// The tooltip is registered with components so Dispose releases it with the form.
    /// </summary>
    private void ZipForm_Load(object sender, System.EventArgs e) {
      components = new System.ComponentModel.Container();
      ToolTip toolTip = new ToolTip(components);
      this.SetToolTips(toolTip);
    }

    /// <summary>
    /// Re-filters with the new date setting, keeping earlier exclusions.
    /// </summary>
    private void chkModifiedFiles_CheckedChanged(object sender, System.EventArgs e) {
      // A filter change removes nothing: the selection would otherwise be excluded below.
      lstFiles.SelectedItems.Clear();
      _includeFilePaths = SetFileGrid(lstFiles, _filePaths, chkModifiedFiles.Checked, _data.StartupTime, chkIncludeMisc.Checked, _excludeItems);
      UpdateFileDisplayStatus();
    }

    private void chkIncludeMisc_CheckedChanged(object sender, EventArgs e) {
      // Cleared for the same reason as in the modified-files handler, since a filter change must
      // not exclude anything.
      lstFiles.SelectedItems.Clear();
      _includeFilePaths = SetFileGrid(lstFiles, _filePaths, chkModifiedFiles.Checked, _data.StartupTime, chkIncludeMisc.Checked, _excludeItems);
      UpdateFileDisplayStatus();
    }

    /// <summary>
    /// Relies on SetFileGrid reading the current selection into _excludeItems before it clears the
    /// grid.
    /// </summary>
    private void btnRemoveSelection_Click(object sender, System.EventArgs e) {
      _includeFilePaths = SetFileGrid(lstFiles, _filePaths, chkModifiedFiles.Checked, _data.StartupTime, chkIncludeMisc.Checked, _excludeItems);
      UpdateFileDisplayStatus();
    }

    /// <summary>
    /// Both the table and the selection are cleared first. Otherwise the rebuild would put the
    /// selected rows straight back into the emptied table.
    /// </summary>
    private void btnResetList_Click(object sender, System.EventArgs e) {
      _excludeItems.Clear();
      lstFiles.SelectedItems.Clear();
      _includeFilePaths = SetFileGrid(lstFiles, _filePaths, chkModifiedFiles.Checked, _data.StartupTime, chkIncludeMisc.Checked, _excludeItems);
      UpdateFileDisplayStatus();
    }
  }
}
