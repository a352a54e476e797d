/*
 * An edit form for one record that works in add, edit or delete mode, taken from the PendingAction
 * of the QueryView it is given. The constructor, through ContainerInit, builds a FormController
 * whose field list carries each field's initial value, validation handler and F1 lookup dialog,
 * and registers sub_init and sub_fun_card as its OnLoad and OnSave handlers. In edit and delete
 * mode the initial values come from a query on the selected row, and in add mode from the parent
 * view's selected row. A flag looked up for the txtDate value decides which of two groups of
 * numeric fields is enabled. sub_fun_card writes the record inside one transaction and refreshes
 * the view when the commit succeeds.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace App.Records
{
  /// <summary>
  /// Логика взаимодействия для Form_consul_dec2_inposfull.xaml
  /// </summary>
  public sealed partial class RecordEditWindow21 : BaseWindow
  {

    #region Declarations

    /// <summary>
    /// Created in ContainerInit, and every handler below reads it, so they may only run after the
    /// constructor finishes.
    /// </summary>
    private FormController cJson;
    private readonly Shared.MyConnect conn = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    readonly LocalizedStrings rm = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
    readonly CommonHelpers rm33 = new CommonHelpers();
    readonly ReportBuilder Ldc = new ReportBuilder();
    readonly DataLookup sf = new DataLookup();

    readonly QueryView cbin;
    /// <summary>
    /// Set only outside add mode. It is read while the fields are defined and freed at the end of
    /// ContainerInit.
    /// </summary>
    Shared.MyQuery rmIdQuery;
    List<LookupItem> rmType;

    /// <summary>
    /// Identity values of the record, which in add mode come from the parent view. strCatEnclosure
    /// later selects the cboGroup item in sub_init.
    /// </summary>
    string strCatParent;
    string strCatDisease;
    string strCodeContent;
    string strCatEnclosure;
    /// <summary>
    /// Used in edit and delete mode to look up the flag that decides how the period field is
    /// prefilled.
    /// </summary>
    string strForm = string.Empty;
    #endregion

    #region Constructor

    public RecordEditWindow21(QueryView cbIn)
    {
      InitializeComponent();
      cbin = cbIn;
      ContainerInit(cbin);
    }

    #endregion

    #region Method

    void ContainerInit(QueryView cbCur)
    {
      string[] strTitle = new string[] { rm.Localize(StringTable.Get(-598084967)), rm.Localize(StringTable.Get(-598084972)), rm.Localize(StringTable.Get(-598084957)) };

      // The title suffix is picked by the numeric value of PendingAction from three localized
      // strings, so that value must be 0, 1 or 2.
      Title = cbCur.GetTitle() + StringTable.Get(-598194988) + strTitle[(int)cbCur.PendingAction];

      if (cbCur.PendingAction != EditMode.mpAdd)
      {
        // Reloads the record from five values of the selected row. If Status is false, the string
        // fields above keep their previous values: null, or empty for strForm.
        rmIdQuery = Ldc.BuildSixFieldQueryWithOptions(cbCur.GetSelectedValue(StringTable.Get(-598200595)), cbCur.GetSelectedValue(StringTable.Get(-598200581)), cbCur.GetSelectedValue(StringTable.Get(-598200695)), cbCur.GetSelectedValue(StringTable.Get(-598200697)), cbCur.GetSelectedValue(StringTable.Get(-598147642)), null);
        if (rmIdQuery.Status)
        {
          strCatParent = rmIdQuery.FieldGet(StringTable.Get(-598200595));
          strCatDisease = rmIdQuery.FieldGet(StringTable.Get(-598200581));
          strCodeContent = rmIdQuery.FieldGet(StringTable.Get(-598200695));
          strForm = rmIdQuery.FieldGet(StringTable.Get(-598147642));
          strCatEnclosure = rmIdQuery.FieldGet(StringTable.Get(-598200697));
        }
      }
      else if (cbCur.ParentView.FindColumnIndex(StringTable.Get(-598192960)) >= 0)
      {
        strCatParent = cbCur.ParentView.GetSelectedValue(StringTable.Get(-598192960));
        strCatDisease = string.Empty;
        strCodeContent = string.Empty;
        strCatEnclosure = string.Empty;
      }
      else
      {
        strCatParent = cbCur.ParentView.GetSelectedValue(StringTable.Get(-598192244));
        strCatDisease = cbCur.ParentView.GetSelectedValue(StringTable.Get(-598192216));
        strCodeContent = cbCur.ParentView.GetSelectedValue(StringTable.Get(-598193138));
        strCatEnclosure = cbCur.ParentView.GetSelectedValue(StringTable.Get(-598192218));
      }

      cJson = new FormController 
      {
        TableName = StringTable.Get(-598082592), 
        FormWindow = this, 
        OnLoad = new LoadHandler(sub_init), 
        Mode = cbCur.PendingAction, OnSave = new SaveHandler(sub_fun_card), 
        InfoPanel = errorPanel, 
        SaveButton = btnSave
      };


      // Each field gets its name and its initial value (empty or 0 in add mode, the stored value
      // otherwise). It also gets its validation handler, its label and text box, and optionally an
      // F1 shortcut tied to a search button.
      cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598200595), cbCur.PendingAction == EditMode.mpAdd ? string.Empty : rmIdQuery.FieldGet(StringTable.Get(-598200595)), new ValidationHandler(LoadCat), lblKey, txtKey, new List<ShortcutBinding2>{new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(ContainerCat), trigger = btnKeySearch}}, null));
      // This field's initial value comes from Ldc.SaveEntry in every mode, not from rmIdQuery.
      cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598200581), Ldc.SaveEntry(StringTable.Get(-598187662), null, null, null), new ValidationHandler(cJson.CheckRequired), lblName, txtName, null, null));
      cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598200695), cbCur.PendingAction == EditMode.mpAdd ? string.Empty : rmIdQuery.FieldGet(StringTable.Get(-598200695)), new ValidationHandler(EpisodeCats), lblCode, txtCode, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(sub_f3), trigger = btnCodeSearch } }, null));
      cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598147642), cbCur.PendingAction == EditMode.mpAdd ? string.Empty : rmIdQuery.FieldGet(StringTable.Get(-598147642)), new ValidationHandler(LoadSum), lblDate, txtDate, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(sub_f4), trigger = btnDateSearch } }, null));
      cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598200653), cbCur.PendingAction == EditMode.mpAdd ? 0d : rmIdQuery.FieldGetDouble(StringTable.Get(-598200653)), new ValidationHandler(cJson.CheckOptional), lblAmount, txtAmount, null, null));
      cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598115966), cbCur.PendingAction == EditMode.mpAdd ? 0d : rmIdQuery.FieldGetDouble(StringTable.Get(-598115966)), new ValidationHandler(cJson.CheckRequired), lblRate, txtRate, null, null));
      // The fee field is checked by checkFill2, which can also prefill the period field.
      cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598115852), cbCur.PendingAction == EditMode.mpAdd ? 0d : rmIdQuery.FieldGetDouble(StringTable.Get(-598115852)), new ValidationHandler(checkFill2), lblFee, txtFee, null, null));

      if (cbCur.PendingAction != EditMode.mpAdd)
      {
        var strFr = Ldc.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), strForm, StringTable.Get(-598200667), null);
        // When the flag for strForm equals the marker value, the period field mirrors the stored
        // amount column and is optional. In add mode it starts empty and is required. sub_fun_card
        // writes it back to the amount column under the same flag.
        cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598054906), strFr == StringTable.Get(-598180542) ? rm33.FormatFixed(rmIdQuery.FieldGetDouble(StringTable.Get(-598200653)), 1) : string.Empty, rm.Localize(StringTable.Get(-598200653)), StringTable.Get(-598201720), 5, 1, StringTable.Get(-598054889), new ValidationHandler(cJson.CheckOptional), lblPeriod, txtPeriod, null, null));
      }
      else
      {
        cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598054906), string.Empty, rm.Localize(StringTable.Get(-598200653)), StringTable.Get(-598201720), 5, 1, StringTable.Get(-598054889), new ValidationHandler(cJson.CheckRequired), lblPeriod, txtPeriod, null, null));
      }
      cJson.Fields.Add(cJson.CreateField(StringTable.Get(-598201023), cbCur.PendingAction == EditMode.mpAdd ? 0d : rmIdQuery.FieldGetDouble(StringTable.Get(-598201023)), new ValidationHandler(cJson.CheckRequired), lblTotal, txtTotal, null, null));

      cJson.Initialize();
      if (cbCur.PendingAction != EditMode.mpAdd)
      {
        // rmIdQuery is freed only after every field has read its stored value and the controller
        // is initialized.
        rmIdQuery.FreeQuery();
      }
    }

    bool ContainerCat()
    {
      // The three search handlers each open a modal LookupDialog in Select mode that fills a
      // field's text box and its display box. Each always returns true whatever the user chooses.
      var csp = new LookupDialog(StringTable.Get(-598095042), new List<DialogField>{new DialogField {FieldName = StringTable.Get(-598192960), Control = txtKey},
                                                              new DialogField {FieldName = StringTable.Get(-598180562), Control = txtKeyDisplay}}, DialogMode.Select) { Owner = this };
      csp.ShowDialog();
      return true;
    }

    bool LoadCat()
    {
      var KK = new List<QueryParameter>();
      KK.Add(new QueryParameter { Name = StringTable.Get(-598192960), Value = string.Empty });

      string strName;
      // Validates txtKey by looking its text up, shows the found name in txtKeyDisplay and returns
      // whether the lookup succeeded.
      var rmr = sf.ExecuteLookupValue(cJson, StringTable.Get(-598200595), cJson.GetFieldText(StringTable.Get(-598200595)), 5, ValidationMode.Default, StringTable.Get(-598204694), KK, StringTable.Get(-598180562), out strName);
      txtKeyDisplay.Text = strName;

      return rmr;
    }

    bool sub_f3()
    {
      var csp = new LookupDialog(StringTable.Get(-598187538), new List<DialogField>{new DialogField {FieldName = StringTable.Get(-598187528), Control = txtCode},
                                                              new DialogField {FieldName = StringTable.Get(-598187530), Control = txtCodeDisplay}}, DialogMode.Select) { Owner = this };
      csp.ShowDialog();
      return true;
    }

    bool EpisodeCats()
    {
      List<QueryParameter> nt;

      nt = new List<QueryParameter>();
      nt.Add(new QueryParameter { Name = StringTable.Get(-598187528), Value = string.Empty });

      string strName;
      // Same lookup for txtCode, with the found name shown in txtCodeDisplay.
      var rmr = sf.ExecuteLookupValue(cJson, StringTable.Get(-598200695), cJson.GetFieldText(StringTable.Get(-598200695)), 2, ValidationMode.Default, StringTable.Get(-598187644), nt, StringTable.Get(-598187530), out strName);
      txtCodeDisplay.Text = strName;

      return rmr;
    }

    bool sub_f4()
    {
      var csp = new LookupDialog(StringTable.Get(-598203763), new List<DialogField>{new DialogField {FieldName = StringTable.Get(-598203769), Control = txtDate},
                                                              new DialogField {FieldName = StringTable.Get(-598180097), Control = txtDateDisplay}}, DialogMode.Select) { Owner = this };
      csp.ShowDialog();
      return true;
    }

    bool LoadSum()
    {
      List<QueryParameter> lstParams;
      lstParams = new List<QueryParameter>();
      lstParams.Add(new QueryParameter { Name = StringTable.Get(-598203769), Value = string.Empty });

      string strName;
      bool blResult = sf.ExecuteLookupValue(cJson, StringTable.Get(-598147642), cJson.GetFieldText(StringTable.Get(-598147642)), 4, ValidationMode.Default, StringTable.Get(-598199333), lstParams, StringTable.Get(-598180097), out strName);
      txtDateDisplay.Text = strName;

      if (blResult)
      {
        // The value must be found by the lookup and, read as an integer, lie between 600 and 699,
        // and non-numeric text reads as 0 and fails. For example, 612 passes, while 700 fails and
        // puts a message in the status label. A failed lookup returns false without this message.
        int intCode = rm33.ParseIntOrZero(txtDate.Text);
        blResult = intCode >= 600 && intCode < 700;
        if (blResult)
        {
          string where;
          // A second lookup of the same value reads the flag column, which selects the group of
          // fields that applies.
          sf.ExecuteLookupValue(cJson, StringTable.Get(-598147642), cJson.GetFieldText(StringTable.Get(-598147642)), 4, ValidationMode.Default, StringTable.Get(-598199333), lstParams, StringTable.Get(-598200667), out where);

          // When the flag is set, total is prefilled from Ldc.LookupValue only when empty, so a
          // typed value is kept. Amount and rate are cleared and disabled, while fee, total and
          // period become editable.
          if (where == StringTable.Get(-598180542))
          {
            double dblValue = rm33.ParseDoubleInvariant(Ldc.LookupValue(txtDate.Text, null));
            if (txtTotal.Text == string.Empty)
            {
              txtTotal.Text = rm33.FormatFixed(dblValue, 0);
            }

            txtFee.Focus();

            txtAmount.Text = string.Empty;
            txtRate.Text = string.Empty;

            txtAmount.IsEnabled = false;
            txtRate.IsEnabled = false;

            txtFee.IsEnabled = true;
            txtTotal.IsEnabled = true;
            txtPeriod.IsEnabled = true;
          }
          else
          {
            // When the flag is not set, the reverse applies: rate is prefilled when empty, and
            // fee, total and period are cleared and disabled.
            double dblValue = rm33.ParseDoubleInvariant(Ldc.LookupValue(txtDate.Text, null));
            if (txtRate.Text == string.Empty)
            {
              txtRate.Text = rm33.FormatFixed(dblValue, 0);
            }

            txtAmount.Focus();

            txtFee.Text = string.Empty;
            txtTotal.Text = string.Empty;
            txtPeriod.Text = string.Empty;

            txtAmount.IsEnabled = true;
            txtRate.IsEnabled = true;

            txtFee.IsEnabled = false;
            txtTotal.IsEnabled = false;
            txtPeriod.IsEnabled = false;
          }
        }
        else
        {
          errorPanel.statusLabel.Text = rm.Localize(StringTable.Get(-598054876));
        }
      }

      return blResult;
    }

    bool checkFill2()
    {
        bool blResult;
        Shared.MyQuery rmQuery = Ldc.CreateByCodeQuery(txtKey.Text, null);
        // When no record is found for txtKey, the fee is rejected without a message here.
        blResult = rmQuery.Status;
        if (blResult)
        {
            // The fee times a column of the record found for txtKey must not exceed 744. For
            // example, fee 31 with a column value of 24 gives 744 and passes, while 25 gives 775
            // and fails with a status message. The product also fills txtPeriod when it is empty.
            double dblTotal = cJson.GetDouble(StringTable.Get(-598115852)) * rmQuery.FieldGetDouble(StringTable.Get(-598200968));
            if (txtPeriod.Text == string.Empty)
            {
                txtPeriod.Text = rm33.FormatFixed(dblTotal, 0);
            }
            blResult = dblTotal <= 744d;
            if (!blResult)
            {
                errorPanel.statusLabel.Text = rm.Localize(StringTable.Get(-598054711));
            }
        }
        return blResult;
    }

    private bool sub_init()
    {
      // Runs on form load: fills cboGroup and, in edit and delete mode, selects the item matching
      // strCatEnclosure.
      rmType = Ldc.BuildChoiceOptions(false);
      cboGroup.ItemsSource = rmType;
      if (cJson.Mode == EditMode.mpEdit ||
      cJson.Mode == EditMode.mpDelete)
      {
        cboGroup.SelectedIndex = rm33.FindItemIndex(strCatEnclosure, rmType, MatchMode.Exact);
        txtKeyDisplay.Text = Ldc.ReadQueryValue(StringTable.Get(-598204694), StringTable.Get(-598192960), txtKey.Text, StringTable.Get(-598180562), null);
        txtCodeDisplay.Text = Ldc.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), txtCode.Text,
            StringTable.Get(-598187530), null);
        txtDateDisplay.Text = Ldc.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), txtDate.Text, StringTable.Get(-598180097), null);

        // The identity fields and their search buttons are disabled, so the values used to locate
        // the row on save stay as loaded.
        txtKey.IsEnabled = false;
        txtName.IsEnabled = false;
        txtCode.IsEnabled = false;
        txtDate.IsEnabled = false;
        cboGroup.IsEnabled = false;
        btnKeySearch.IsEnabled = false;
        btnCodeSearch.IsEnabled = false;
        btnDateSearch.IsEnabled = false;

        string where1;
        where1 = Ldc.ReadQueryValue(StringTable.Get(-598199333), StringTable.Get(-598203769), txtDate.Text, StringTable.Get(-598200667), null);
        // The flag splits the numeric fields into the same two groups as LoadSum, and delete mode
        // then disables them all.
        txtFee.IsEnabled = (where1 == StringTable.Get(-598180542));
        txtPeriod.IsEnabled = (where1 == StringTable.Get(-598180542));
        txtTotal.IsEnabled = (where1 == StringTable.Get(-598180542));
        txtAmount.IsEnabled = (where1 != StringTable.Get(-598180542));
        txtRate.IsEnabled = (where1 != StringTable.Get(-598180542));

        if (cJson.Mode == EditMode.mpDelete)
        {
          txtAmount.IsEnabled = false;
          txtPeriod.IsEnabled = false;
          txtRate.IsEnabled = false;
          txtFee.IsEnabled = false;
          txtTotal.IsEnabled = false;
        }
      }
      else
      {
          // Add mode preselects a fixed default item.
          cboGroup.SelectedIndex = rm33.FindItemIndex(StringTable.Get(-598183900), rmType, MatchMode.Exact);
      }
      return true;
    }

    bool sub_fun_card()
    {
      #region declare
      string strQueryName = StringTable.Get(-598054694);
      List<QueryParameter> lstParams;
      Shared.MyQuery rmQQQ;
      #endregion

      lstParams = new List<QueryParameter>();
      // These five values identify the row, and Update and Delete use them with strQueryName to
      // locate it.
      lstParams.Add(new QueryParameter { Name = StringTable.Get(-598200595), Value = txtKey.Text });
      lstParams.Add(new QueryParameter { Name = StringTable.Get(-598200581), Value = txtName.Text });
      lstParams.Add(new QueryParameter { Name = StringTable.Get(-598200695), Value = txtCode.Text });
      lstParams.Add(new QueryParameter { Name = StringTable.Get(-598200697), Value = (string)cboGroup.SelectedValue });
      lstParams.Add(new QueryParameter { Name = StringTable.Get(-598147642), Value = txtDate.Text });

      rmQQQ = conn.AddQuery(StringTable.Get(-598054746) + strQueryName, lstParams, true);

      List<QueryParameter> lstLookup = new List<QueryParameter>();
      lstLookup.Add(new QueryParameter { Name = StringTable.Get(-598203769), Value = string.Empty });

      string where;
      // The flag is looked up again so the amount column is written from the same field the form
      // enabled.
      sf.ExecuteLookupValue(cJson, StringTable.Get(-598147642), cJson.GetFieldText(StringTable.Get(-598147642)), 4, ValidationMode.Default, StringTable.Get(-598199333), lstLookup, StringTable.Get(-598200667), out where);

      var db5 = conn.BeginTransaction();
      rmQQQ.ClearFieldsInfo();

      // Only add mode writes the identity fields, while the numeric fields below are written in
      // every mode, delete included.
      if (cJson.Mode == EditMode.mpAdd)
      {
        rmQQQ.FieldPut(StringTable.Get(-598200595), txtKey.Text);
        rmQQQ.FieldPut(StringTable.Get(-598200581), txtName.Text);
        rmQQQ.FieldPut(StringTable.Get(-598200695), txtCode.Text);
        rmQQQ.FieldPut(StringTable.Get(-598200697), (string)cboGroup.SelectedValue);
        rmQQQ.FieldPut(StringTable.Get(-598147642), txtDate.Text);
      }

      // When the flag is set, the amount column takes the period field's value, otherwise the
      // amount field's.
      if (where == StringTable.Get(-598180542))
      {
        rmQQQ.FieldPut(StringTable.Get(-598200653), cJson.GetDouble(StringTable.Get(-598054906)), 2, false);
      }
      else
      {
        rmQQQ.FieldPut(StringTable.Get(-598200653), cJson.GetDouble(StringTable.Get(-598200653)), 2, false);
      }
      rmQQQ.FieldPut(StringTable.Get(-598115966), cJson.GetDouble(StringTable.Get(-598115966)), 0, false);
      rmQQQ.FieldPut(StringTable.Get(-598115852), cJson.GetDouble(StringTable.Get(-598115852)), 0, false);
      rmQQQ.FieldPut(StringTable.Get(-598201023), cJson.GetDouble(StringTable.Get(-598201023)), 0, false);

      int intRes;
      if (cJson.Mode == EditMode.mpAdd)
      {
        intRes = rmQQQ.Insert(cJson.TableName, db5);
      }
      else if (cJson.Mode == EditMode.mpEdit)
      {
        intRes = rmQQQ.Update(cJson.TableName, strQueryName, lstParams, db5);
      }
      else
      {
        intRes = rmQQQ.Delete(cJson.TableName, strQueryName, lstParams, db5);
      }

      // On success, NeedsRefresh is set to Commit's result and the grid is refreshed only if that
      // is true, and a negative result rolls back instead. The query is freed in both cases, and
      // the return value follows intRes alone.
      if (intRes >= 0)
      {
        cbin.NeedsRefresh = conn.Commit(db5);
        if (cbin.NeedsRefresh)
        {
          cbin.RefreshGrid();
        }
      }
      else
        conn.Rollback(db5);

      rmQQQ.FreeQuery();
      return intRes >= 0;
    }
    #endregion
  }
}
