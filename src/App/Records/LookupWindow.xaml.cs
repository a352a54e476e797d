/*
 * A lookup window that builds a QueryView over its grid and shows itself as soon as it is
 * constructed, plus static helpers that act on a QueryView's selected row. SaveSelection asks for
 * confirmation and then runs two statements in one transaction. It commits and refreshes the view
 * only when both succeed. ShowDetails copies the selected row's values into the view's Definitions
 * and opens an AccountEditWindow for the first one.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Windows;
using System.Windows.Input;

namespace App.Records
{
  public sealed partial class LookupWindow : BaseWindow
  {

    #region Declarations
    private readonly Shared.MyConnect conn = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    readonly LocalizedStrings rm = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

    private string strNameDecision;
    private string strTypeDecision;
    private string strContent;

    private int strWh;
    private QueryView cbin;
    private BaseWindow rm11;
    #endregion
    #region Constructor

    public LookupWindow(string strN, string strT, string strC, string strM, int idW)
    { 
        Owner = Application.Current.MainWindow;
        InitializeComponent();
        rm11 = this;
        Owner = System.Windows.Application.Current.MainWindow;
        this.strNameDecision = strN;
        this.strTypeDecision = strT;
        this.strContent = strC;
        this.strWh = idW;
      
        // InitializeLayout passes strTypeDecision and strContent to the QueryView, so these fields
        // are assigned before it runs.
        InitializeLayout();
        Show();
    }

    public void InitializeLayout()
    {
      Title = rm.Localize(StringTable.Get(-598064353));
      Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
      Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;

      List<ShortcutBinding> litKeys = new List<ShortcutBinding>
      {
        new ShortcutBinding {Label = StringTable.Get(-598083527), TriggerButton = btnOk, TriggerKey = Key.Return},
        new ShortcutBinding {Label = StringTable.Get(-598083533), TriggerKey = Key.F3},
        new ShortcutBinding {Label = StringTable.Get(-598083379), TriggerKey = Key.Escape}
      };
      // The Return shortcut is tied to btnOk. Names starts with a single column name and
      // Definitions starts empty, to be filled later by ShowDetails.
      cbin = new QueryView(this, conn, (string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931)), strTypeDecision, strContent, grid, false, litKeys);
      cbin.Names = new List<string>();
      cbin.Names.Add(StringTable.Get(-598187948));
      cbin.SearchBox = null;
      cbin.Definitions = new List<IdentityHolder>();
    }
    public static object GetRecordValue(DbDataRecord catEvent, QueryView cbParent)
    {
      // Returns the Source of the view's image at the index the registry gives for a fixed name,
      // or null when the registry has no such image. The view's Images must have an entry at that
      // index.
      int index = ImageRegistry.IndexOfImage(StringTable.Get(-598064341));
      if (index == -1)
        return null;

      return cbParent.Images[index].Source;
    }

    public static string SaveSelection(QueryView cbCur)
    {
      var cbParent = cbCur;
      string strOut;
      var rm22 = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
      string strCodeContent;
      var strTemp = cbParent.GetSelectedValue(StringTable.Get(-598145358));
      // Declining the prompt skips all database work, and the method returns an empty string
      // either way.
      if (DialogService.ConfirmMessage(cbParent.OwnerWindow, rm22.Localize(StringTable.Get(-598162429)), string.Format(rm22.Localize(StringTable.Get(-598064328)), strTemp), MessageIcon.Question))
      {
        strCodeContent = cbParent.GetSelectedValue(StringTable.Get(-598187948));
        string strQuery;
        string strQueryLog;
        List<QueryParameter> LitPars;
        LitPars = new List<QueryParameter>();
        LitPars.Add(new QueryParameter { Name = StringTable.Get(-598187948), Value = strCodeContent });
        strQuery = StringTable.Get(-598064179);
        strQueryLog = StringTable.Get(-598064136);
      
        var db35 = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        DbTransaction db4;
        int intRes;
        db4 = db35.BeginTransaction();
          // выполнение запроса
        intRes = db35.Execute(strQuery, LitPars, db4);
        // The second statement runs only if the first returned a non-negative result, and it gets
        // the same selected value under another parameter name. If either result is negative, for
        // example -1 from the first, the transaction is rolled back and the view is not refreshed.
        if (intRes >= 0)
        {
          LitPars.Clear();
          LitPars.Add(new QueryParameter { Name = StringTable.Get(-598146287), Value = strCodeContent });
          intRes = db35.Execute(strQueryLog, LitPars, db4);
        }

        if (intRes >= 0)
        {
          db35.Commit(db4);
          cbParent.NeedsRefresh = true;
          cbParent.RefreshGrid();            
        }
        else
        {
          db35.Rollback(db4);
        }
      }

      strOut = string.Empty;
      return strOut; 
    }
    public static string ShowDetails(QueryView cbCur)
    {
      // Definitions is rebuilt from scratch so it matches Names, with one entry per column name
      // tagged with that column's value in the selected row.
      cbCur.Definitions.Clear();
      foreach (string x in cbCur.Names)
      {
        var item = new IdentityHolder { Id = x };
        item.SetTag(cbCur.GetSelectedValue(x));
        cbCur.Definitions.Add(item);
      }
      string result;
      try
      {
        // Any exception while creating or showing the window is swallowed. With an empty Names
        // list, Definitions[0] throws and no window opens.
        AccountEditWindow InpC = new AccountEditWindow(cbCur, cbCur.Definitions[0].GetTag()){ Owner = cbCur.OwnerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner };
        InpC.Show();
      }
      catch{}

      result = string.Empty;
      return result;
    }

    #endregion
  }
}
