// File       : ZipFormData.cs
// Library    : ZipStudio
// Description: Data holder for an instance of the Zip object

#region Using directives

using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Collections;

#endregion // Using directives

namespace ZipStudio {

  /// <summary>
  /// Holds the three string settings indexed by DataName, plus the startup time, solution path and
  /// file table for one dialog session.
  /// </summary>
  public class ZipFormData {

    #region Members
    /// <summary>
    /// The order here must match _names and the _data slots, since values are looked up by the
    /// enum's integer value.
    /// </summary>
    public enum DataName {SZOpenFile,SZOpenFolder,SZPath};
    /// <summary>
    /// Static resource set shared by all instances; keys are "app" or "hlp" prefixed names.
    /// </summary>
    private static ResourceManager _resource = new ResourceManager("ZipStudio.ZipStudio",Assembly.GetExecutingAssembly());
    private string[] _names = {"SZOpenFile","SZOpenFolder","SZPath"};
    /// <summary>
    /// Without the three-argument constructor these slots stay null, which is why the form checks
    /// for both null and empty.
    /// </summary>
    private string[] _data = new string[_numData];
    private DateTime _startup = DateTime.Now;
    private string _solutionFilePath = "";
    private bool _saveSettings = false;
    private Hashtable _files = null;
    private const int _numData = 3;
    #endregion // Members

    #region Other

    /// <summary>
    /// StringFromResource
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    public static string StringFromResource(string Name) {
      return _resource.GetString(Name);
    }

    /// <summary>
    /// HelpString
    /// </summary>
    /// <param name="Control"></param>
    /// <returns></returns>
    public static string HelpString(Control Control) {
      // The key is built from the control's Name, so renaming a control means renaming its
      // resource entry.
      return StringFromResource("hlp" + Control.Name);
    }

    /// <summary>
    /// AppString
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    public static string AppString(string Name) {
      return StringFromResource("app" + Name);
    }
    
    /// <summary>
    /// Field for Count
    /// </summary>
    public int Count {
      get { return _numData; }
    }
    
    /// <summary>
    /// Name
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    public string Name(DataName Name) {
      // Depends on DataName and _names having the same order.
      return _names[(int)Name];
    }
  
    // Value
    /// <summary>
    /// Value
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    public string Value(DataName Name) {
      return _data[(int)Name];
    }
  
    // Value
    /// <summary>
    /// Value
    /// </summary>
    /// <param name="Name"></param>
    /// <param name="Value"></param>
    public void Value(DataName Name, string Value) {
      _data[(int)Name] = Value;
    }

    /// <summary>
    /// Field for StartupTime
    /// </summary>
    public DateTime StartupTime {
      set { _startup = value;}
      get { return _startup; }
    }
    
    /// <summary>
    /// Field for SolutionFilePath
    /// </summary>
    public string SolutionFilePath {
      set { _solutionFilePath = value;}
      get { return _solutionFilePath; }
    }


    /// <summary>
    /// Field for SaveSettings
    /// </summary>
    public bool SaveSettings {
      set { _saveSettings = value;}
      get { return _saveSettings; }
    }

    /// <summary>
    /// Field for Files
    /// </summary>
    public Hashtable Files {
      // Read-only reference; null unless it is passed in through the three-argument constructor.
      get { return _files; }
    }


    #endregion // Other

    #region Constructors
    /// <summary>
    /// Constuctor for ZipFormData
    /// </summary>
    public ZipFormData() {}

    /// <summary>
    /// Constuctor for ZipFormData
    /// </summary>
    /// <param name="SolutionFilePath"></param>
    /// <param name="Startup"></param>
    /// <param name="Files"></param>
    public ZipFormData(string SolutionFilePath, DateTime Startup, Hashtable Files) {
      // Starts every setting as empty text rather than null.
      for (int i=0;i<_numData; i++) 
        _data[i] = "";
      _solutionFilePath = SolutionFilePath;
      _startup = Startup;
      _files = Files;
    }

    #endregion // Constructors

  }
}
