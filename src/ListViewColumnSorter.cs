// File       : ListViewColumnSorter.cs
// Library    : ZipStudio
// Description: The implementation of the sorter of a list view.

#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;

#endregion // Using directives

namespace ZipStudio {

  /// <summary>
  /// This class is an implementation of the 'IComparer' interface.
  /// </summary>
  public class ListViewColumnSorter : IComparer {

    #region Members
    private ListView _listView;
    private int _columnToSort;
    private SortOrder _orderOfSort;
    private CaseInsensitiveComparer ObjectCompare;
    #endregion // Members

    #region Public Methods

    /// <summary>
    /// Field for ColumnToSort
    /// </summary>
    public int ColumnToSort {
      // Alias of SortColumn; both properties use the same field.
      get { return _columnToSort; }
      set { _columnToSort = value; }
    }

    /// <summary>
    /// Field for SortOrder
    /// </summary>
    public SortOrder SortOrder {
      // Alias of Order; both properties use the same field.
      get { return _orderOfSort; }
      set { _orderOfSort = value; }
    }
    #endregion // Public Methods

    #region Constructor
    /// <summary>
    /// Class constructor.  Initializes various elements
    /// </summary>
    /// <param name="ListView"></param>
    public ListViewColumnSorter(System.Windows.Forms.ListView ListView) {

      // Initialize the ListView instance.
      _listView = ListView;

      // Initialize the column to '0'.
      _columnToSort = 0;

      // Initialize the sort order to 'none'.
      _orderOfSort = SortOrder.None;

      // Initialize the CaseInsensitiveComparer object.
      ObjectCompare = new CaseInsensitiveComparer();
    }
    #endregion // Constructor
    #region IComparer Members
    /// <summary>
    /// Compare method
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int Compare(object x, object y) {
      int compareResult;
      ListViewItem listviewX, listviewY;

      // Cast  objects to a ListViewItem object
      listviewX = (ListViewItem)x;
      listviewY = (ListViewItem)y;

      // Compare values
      ColumnHeader header = _listView.Columns[_columnToSort];
      // The column type is chosen by its header text, so renaming a date column removes its date
      // sort.
      if (header.Text.ToLower().IndexOf("date") >= 0) {
        // Throws FormatException if a cell is not valid date text; the grid writes yyyy/MM/dd
        // hh:mm tt.
        DateTime dtX = DateTime.Parse(listviewX.SubItems[_columnToSort].Text);
        DateTime dtY = DateTime.Parse(listviewY.SubItems[_columnToSort].Text);
        compareResult = DateTime.Compare(dtX,dtY);
      } else {
        compareResult = ObjectCompare.Compare(listviewX.SubItems[_columnToSort].Text,listviewY.SubItems[_columnToSort].Text);
      }
      // Calculate correct return value based on object comparison
      if ( _orderOfSort == SortOrder.Ascending) {
        // Ascending sort is selected, return normal result of compare operation.
        return compareResult;
      } else if  (_orderOfSort == SortOrder.Descending ) {
        // Descending sort is selected, return inverse result of compare operation.
        return (-compareResult);
      }  else {
        // Return '0' to indicate they are equal.
        return 0;
      }
    }
    #endregion // IComparer Members

    #region Other
    /// <summary>
    /// Gets a SortColumn
    /// </summary>
    public int SortColumn {
      set {
        _columnToSort = value;
      }
      get {
        return _columnToSort;
      }
    }

    /// <summary>
    /// Gets a Order
    /// </summary>
    public SortOrder Order {
      set {
        _orderOfSort = value;
      }
      get {
        return _orderOfSort;
      }
    }
    #endregion // Other
  }
}
