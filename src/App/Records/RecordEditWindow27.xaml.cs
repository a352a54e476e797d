/*
 * Edits one record of the donvi_thuoc table (MaDVT, TenDVT and GhiChu) for a row selected in a
 * given QueryView. When no view is given, it adds a new record under a fresh QueryView in Add
 * mode. SetupForm builds a FormController whose mode comes from the view's PendingAction, with
 * LoadRecord and SaveRecord as its callbacks. The name field is checked by ValidateName, which
 * first reruns ValidateCode and then a stored procedure check. SaveRecord inserts, updates or
 * deletes inside one transaction, and a record added without a source view is kept for GetRecord.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace App.Records {
  public sealed partial class RecordEditWindow27: BaseWindow {
    private readonly CommonHelpers helpers = new CommonHelpers();
    private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue("sql");
    private readonly QueryView view;
    private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
    private FormController form;
    /// <summary>
    /// True only when a source view was passed in. SaveRecord uses it to decide between storing the
    /// new key and refreshing the grid.
    /// </summary>
    private readonly bool isExisting;
    private readonly DataLookup lookup = new DataLookup();
    /// <summary>
    /// Filled only by a successful add in a window opened without a source view; it stays empty
    /// otherwise.
    /// </summary>
    private readonly IdentityHolder record = new IdentityHolder();

    public RecordEditWindow27(QueryView source) {
      // Runs first, because SetupForm binds controls created here.
      InitializeComponent();

      if (source != null) {
        view = source;
        isExisting = true;
      } else {
        view = new QueryView(this, localizer.Localize("622825547421581725")) { PendingAction = EditMode.Add };
        isExisting = false;
      }

      SetupForm(view);
    }

    private void SetupForm(QueryView source) {
      string[] modes = new string[] { localizer.Localize("622825547203573562"), localizer.Localize("622825547203573569"), localizer.Localize("622825547203573556") };

      // The mode label is modes[n] for a PendingAction whose integer value is n, so only values 0
      // to 2 have a label.
      Title = $"{source.GetTitle()} {modes[(int)source.PendingAction]}";

      form = new FormController {
        TableName = "donvi_thuoc",
        OwnerWindow = this,
        OnLoad = LoadRecord,
        Mode = source.PendingAction,
        OnSave = SaveRecord,
        StatusControl = statusPanel,
        CloseButton = CancelButton
      };

      // In Add mode every field starts empty; otherwise each field starts from the selected row of
      // the view.
      form.Fields.Add(form.CreateField("MaDVT", source.PendingAction == EditMode.Add ? "" : source.GetSelectedValue("MaDVT"), ValidateCode, titleBlock, idTextBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = Key.F1, handler = LookupCode } }, null));
      form.Fields.Add(form.CreateField("TenDVT", source.PendingAction == EditMode.Add ? "" : source.GetSelectedValue("TenDVT"), ValidateName, secondLabel, secondTextBox, null, null));
      form.Fields.Add(form.CreateField("GhiChu", source.PendingAction == EditMode.Add ? "" : source.GetSelectedValue("GhiChu"), form.AcceptAny, noteLabel, noteTextBox, null, null));
      form.Build();
    }

    /// <summary>
    /// Holding Shift opens the RecordEditWindow31 picker; otherwise a two-column lookup dialog
    /// opens. The method returns true in both cases.
    /// </summary>
    private bool LookupCode() {
      if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
        RecordEditWindow31 picker = new RecordEditWindow31(null) {
          Owner = this,
          WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        picker.ShowDialog();

        IdentityHolder selected = picker.GetSelectedKey();

        // The picked id and its tag are copied only when the id is not null or empty, so
        // cancelling leaves the boxes unchanged.
        if (selected.Id != null && selected.Id != string.Empty) {
          idTextBox.Text = selected.Id;
          nameTextBox.Text = selected.GetTag();
        }
      } else {
        LookupDialog dialog = new LookupDialog("DONVIT", new List<string> { "MaDVT", "TenDVT" }, idTextBox, DialogMode.Lookup);

        dialog.Owner = this;

        LookupDialog lookupDialog = dialog;

        lookupDialog.ShowDialog();

        // The count is read from this window's view, but the name is taken from the second
        // definition of the dialog's query.
        if (view.Definitions.Count == 2) {
          nameTextBox.Text = lookupDialog.Query.Definitions[ 1 ].GetTag();
        }
      }

      return true;
    }

    /// <summary>
    /// Like the non-Shift path of LookupCode, but the dialog gets only the MaDVT column.
    /// </summary>
    private void BrowseButton_Click(object sender, RoutedEventArgs e) {
      LookupDialog dialog = new LookupDialog("DONVIT", new List<string> { "MaDVT" }, idTextBox, DialogMode.Lookup);

      dialog.Owner = this;

      LookupDialog lookupDialog = dialog;

      lookupDialog.ShowDialog();

      if (view.Definitions.Count == 2) {
        nameTextBox.Text = lookupDialog.Query.Definitions[ 1 ].GetTag();
      }
    }

    /// <summary>
    /// Same as the Shift path of LookupCode, started from a button.
    /// </summary>
    private void PickButton_Click(object sender, RoutedEventArgs e) {
      RecordEditWindow31 picker = new RecordEditWindow31(null) {
        Owner = this,
        WindowStartupLocation = WindowStartupLocation.CenterOwner
      };

      picker.ShowDialog();

      IdentityHolder selected = picker.GetSelectedKey();

      if (selected.Id != null && selected.Id != string.Empty) {
        idTextBox.Text = selected.Id;
        nameTextBox.Text = selected.GetTag();
      }
    }

    private bool ValidateCode() {
      List<QueryParameter> parameters = new List<QueryParameter>();

      parameters.Add(new QueryParameter { Name = "MaDVT", Value = "" });

      bool xresult = lookup.ExecuteLookupValue(
        form,
        "MaDVT",
        form.GetValue("MaDVT"),
        4,
        ValidationMode.Ignore,
        "622826798023281548",
        parameters,
        "TenDVT",
        out string xmessage
      );

      // Whatever message the lookup returns replaces nameTextBox, whether or not the check passed.
      nameTextBox.Text = xmessage;

      return xresult;
    }

    /// <summary>
    /// Passes only when ValidateCode passes and the check procedure returns no row for this MaDVT
    /// and TenDVT. A returned row fails the check and shows a localized message in the status
    /// panel.
    /// </summary>
    private bool ValidateName() {
      bool lresult = ValidateCode();

      if (lresult) {
        const string lstr = "AspMivaRaPOS_SP_DONVIT_CHECK_NEEDSELECT";

        List<QueryParameter> parameters = new List<QueryParameter>();

        parameters.Add(new QueryParameter { Name = "MaDVT", Value = idTextBox.Text });
        parameters.Add(new QueryParameter { Name = "TenDVT", Value = secondTextBox.Text });

        Shared.MyQuery query = connection.AddQuery(lstr, parameters, true);

        lresult = !query.Status;

        if (!lresult) {
          statusPanel.statusLabel.Text = localizer.Localize("622825558464085232");
        }

        query.FreeQuery();
      }

      return lresult;
    }

    private bool SaveRecord() {
      Shared.MyQuery query = null;
      DbTransaction transaction = null;

      int result = 0;

      // The same procedure name is used as query text and is passed again to Update and Delete
      // together with the key parameters.
      const string lstr = "AspMivaRaPOS_SP_DONVIT_CUD";

      List<QueryParameter> parameters = new List<QueryParameter>();

      parameters.Add(new QueryParameter { Name = "MaDVT", Value = idTextBox.Text });
      parameters.Add(new QueryParameter { Name = "TenDVT", Value = secondTextBox.Text });

      query = connection.AddQuery(
        $"EXEC {lstr}",
        parameters,
        true
      );

      transaction = connection.BeginTransaction();

      // MaDVT and TenDVT are written only in Add mode, so an edit changes only GhiChu. Any mode
      // other than Add or Edit goes to the delete branch.
      query.ClearFieldsInfo();

      if (form.Mode == EditMode.Add) {
        query.FieldPut("MaDVT", idTextBox.Text);
        query.FieldPut("TenDVT", secondTextBox.Text);
      }

      query.FieldPut("GhiChu", noteTextBox.Text);

      if (form.Mode == EditMode.Add) {
        result = query.Insert(form.TableName, transaction);
      } else if (form.Mode == EditMode.Edit) {
        result = query.Update(form.TableName, lstr, parameters, transaction);
      } else {
        result = query.Delete(form.TableName, lstr, parameters, transaction);
      }

      // A negative result is taken as failure and rolled back; zero or more commits. NeedsRefresh
      // then holds the result of the commit.
      if (result >= 0) {
        view.NeedsRefresh = connection.Commit(transaction);

        // A new record added without a source view keeps its id and name for GetRecord, and
        // NeedsRefresh is set back to false. In every other case the grid is refreshed.
        if (!(isExisting == true) && view.PendingAction == EditMode.Add) {
          record.Id = idTextBox.Text;
          record.SetTag(secondTextBox.Text);

          view.NeedsRefresh = isExisting;
        } else {
          view.RefreshGrid();
        }
      } else {
        connection.Rollback(transaction);
      }

      query.FreeQuery();

      return result >= 0;
    }

    private bool LoadRecord() {
      // Edit and Detail lock the key, the name and both picker buttons, and Detail also locks
      // every other field.
      if (form.Mode == EditMode.Edit || form.Mode == EditMode.Detail) {
        nameTextBox.Text = view.GetSelectedValue("TenDVT");

        PickButton.IsEnabled = false;
        BrowseButton.IsEnabled = false;

        form.Fields[form.IndexOf("MaDVT")].Editor.IsEnabled = false;
        form.Fields[form.IndexOf("TenDVT")].Editor.IsEnabled = false;

        if (form.Mode == EditMode.Detail) {
          foreach (InputField field in form.Fields) {
            field.Editor.IsEnabled = false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Returns an empty holder unless an add succeeded in a window opened without a source view.
    /// </summary>
    public IdentityHolder GetRecord() {
      return record;
    }
  }
}
