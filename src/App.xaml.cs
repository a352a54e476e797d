/*
 * Sets the UI culture and startup page on construction, then at startup stores shared values
 * through CommonHelpers, taking them from command-line arguments or from table lookups as
 * defaults.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;

namespace App.Records
{
  public sealed partial class ClientApplication : Application
  {
    private ClientApplication()
    {
      Thread.CurrentThread.CurrentUICulture = new CultureInfo(StringTable.Get(-598065081));
      StartupUri = new Uri(StringTable.Get(-598065041), UriKind.Relative);
    }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      // With no arguments both keys get table defaults, one argument overrides only the second
      // key, and two override both in order. With three or more arguments, neither key is set.
      if (e.Args.Length == 0)
      {
        CommonHelpers.SetSharedValue(StringTable.Get(-598084233), StringTable.Get(-598142157));
        CommonHelpers.SetSharedValue(StringTable.Get(-598084350), StringTable.Get(-598088722));
      }
      else if (e.Args.Length == 1)
      {
        CommonHelpers.SetSharedValue(StringTable.Get(-598084233), StringTable.Get(-598142157));
        CommonHelpers.SetSharedValue(StringTable.Get(-598084350), e.Args[0]);
      }
      else if (e.Args.Length == 2)
      {
        CommonHelpers.SetSharedValue(StringTable.Get(-598084233), e.Args[0]);
        CommonHelpers.SetSharedValue(StringTable.Get(-598084350), e.Args[1]);
      }
      // Runs for every argument count, including three or more.
      CommonHelpers.SetSharedValue(StringTable.Get(-598187655), StringTable.Get(-598065069));
    }
  }
}
