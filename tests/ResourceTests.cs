/*
 * Checks that the app's Name and Title strings are non-empty, and that a newly built ZipForm has
 * an icon and help text on every control, nested ones included.
 */
using System.Windows.Forms;
using Xunit;

namespace ZipStudio.Tests {

  public class ResourceTests {

    [Fact]
    public void AppStringsAndEveryControlOfTheDialogHaveAText() {
      Assert.False(string.IsNullOrEmpty(ZipFormData.AppString("Name")));
      Assert.False(string.IsNullOrEmpty(ZipFormData.AppString("Title")));
      using (ZipForm form = new ZipForm(new string[0], new ZipFormData("App.sln", System.DateTime.Now, new System.Collections.Hashtable()))) {
        Assert.NotNull(form.Icon);
        AssertHelp(form.Controls);
      }
    }

    private static void AssertHelp(Control.ControlCollection controls) {
      foreach (Control control in controls) {
        // The control's name is the failure message, so a failing run names the control without
        // help.
        Assert.False(string.IsNullOrEmpty(ZipFormData.HelpString(control)), control.Name);
        AssertHelp(control.Controls);
      }
    }
  }
}
