/*
 * Builds a dialog that adds, edits or deletes one record identified by two string keys. The
 * constructor runs drawMyForm, which either opens a query on the existing row or, when adding,
 * fetches default numbers through ReportBuilder. It then registers sixteen numeric fields with a
 * FormController, along with load and save callbacks. Three UpdateGroup methods are set as field
 * validators, and each writes the sum of a group of fields into that group's total field.
 * SaveRecord writes every registered field inside a transaction and commits or rolls back by the
 * result, while LoadRecord fills the key and description boxes and locks the editors in mode 2.
 */
using Shared;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Data;
using System.Windows;

namespace App.Records
{
    public sealed partial class RecordEditWindow18 : BaseWindow
    {
        //This will allow us to access the MyConnect class in the Shared project
        Shared.MyConnect myConn = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        /// <summary>
        /// Used only to localize the captions that make up the window title.
        /// </summary>
        LocalizedStrings myLang = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// Supplies the query on the existing row, the default values used when adding, and the
        /// description lookup in LoadRecord.
        /// </summary>
        ReportBuilder p_db = new ReportBuilder();

        /// <summary>
        /// Together with gMasterMSGL, this forms the two-part key: it filters the query, is written
        /// as a column on insert and is shown in the key boxes.
        /// </summary>
        string gHospID;
        string gMasterMSGL;
        /// <summary>
        /// Passed to the FormController as its mode, and its integer value picks the title caption
        /// from mytit.
        /// </summary>
        EditMode gEditOrAdd;
        /// <summary>
        /// Assigned only in drawMyForm, and every validator and callback reads it, so none of them
        /// can run before the form is drawn.
        /// </summary>
        FormController myObjUtil;

        public RecordEditWindow18(string NG, string MM, EditMode pEditOrAdd)
        {
            InitializeComponent();

            gHospID = NG;
            gMasterMSGL = MM;
            gEditOrAdd = pEditOrAdd;

            // Must follow InitializeComponent, because drawMyForm hands the generated label and
            // box controls to each field, and those controls are not assigned before
            // InitializeComponent runs.
            drawMyForm();
        }

        void drawMyForm()
        {
            MyQuery qryPatients;
            double cleftlip_int = 0;
            double defVal2 = 0;
            double defVal3 = 0;

            // Indexed by the mode value, so modes 0, 1 and 2 select the first, second and third
            // caption, and any other value would throw IndexOutOfRangeException.
            string[] mytit = { myLang.Localize(StringTable.Get(-598084967)), myLang.Localize(StringTable.Get(-598084972)), myLang.Localize(StringTable.Get(-598084957)) };

            qryPatients = null;
            // Only an existing row can be read, so qryPatients stays null when adding and the
            // defaults below are fetched instead.
            if ((int)gEditOrAdd != (int)EditMode.ADD) qryPatients = p_db.BuildPairQuery(gHospID, gMasterMSGL);
            else
            {
                // cleftlip_int becomes the starting value of the second field, defVal2 of the
                // third and defVal3 of the eighth when the mode value is 0.
                cleftlip_int = p_db.GetDoubleValue(gHospID, gMasterMSGL, StringTable.Get(-598116191), StringTable.Get(-598116191), StringTable.Get(-598196904));
                defVal2 = p_db.GetDoubleValue(gHospID, gMasterMSGL, StringTable.Get(-598055217), StringTable.Get(-598055217), StringTable.Get(-598196904));
                p_db.GetDoubleValue(gHospID, gMasterMSGL, StringTable.Get(-598116107), StringTable.Get(-598116197), StringTable.Get(-598196904));
                defVal3 = p_db.GetDoubleValue(gHospID, gMasterMSGL, StringTable.Get(-598055208), StringTable.Get(-598055208), StringTable.Get(-598196904));
                p_db.GetDoubleValue(gHospID, gMasterMSGL, StringTable.Get(-598116107), StringTable.Get(-598116197), StringTable.Get(-598055211));
            }

            Title = myLang.Localize(StringTable.Get(-598055200)) + StringTable.Get(-598194988) + mytit[(int)gEditOrAdd];

            // Wires this window's LoadRecord and SaveRecord into the controller and gives it the
            // table name and mode that SaveRecord later reads back.
            myObjUtil = new FormController
            {
                TableName = StringTable.Get(-598082570),
                HostWindow = this,
                OnLoad = LoadRecord,
                Mode = gEditOrAdd,
                OnSave = SaveRecord,
                InfoPanel = itemSelector,
                SaveButton = saveButton
            };

            // Each field's starting value is either 0 (or a fetched default) in mode 0, or the
            // same-named column of the existing row. The first field uses DefaultValidate because
            // it is the total of fields two to six: for example, fields two to six holding 1, 2,
            // 3, 4 and 5 give 15.
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166434), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166434)), myObjUtil.DefaultValidate, Field1Label, Field1Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166416), gEditOrAdd == 0 ? cleftlip_int : qryPatients.FieldGetDouble(StringTable.Get(-598166416)), UpdateGroup1Total, Field2Label, Field2Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166510), gEditOrAdd == 0 ? defVal2 : qryPatients.FieldGetDouble(StringTable.Get(-598166510)), UpdateGroup1Total, Field3Label, Field3Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166476), gEditOrAdd == 0 ? 0.0f : qryPatients.FieldGetDouble(StringTable.Get(-598166476)), UpdateGroup1Total, Field4Label, Field4Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166314), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166314)), UpdateGroup1Total, Field5Label, Field5Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166392), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166392)), UpdateGroup1Total, Field6Label, Field6Box, (List<ShortcutBinding2>)null, (TextBox)null));
            // The seventh field is the total of fields eight to thirteen, kept by
            // UpdateGroup2Total rather than typed in.
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166358), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166358)), myObjUtil.DefaultValidate, Field7Label, Field7Box, (List<ShortcutBinding2>)null, (TextBox)null));

            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166708), gEditOrAdd == 0 ? defVal3 : qryPatients.FieldGetDouble(StringTable.Get(-598166708)), UpdateGroup2Total, Field8Label, Field8Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166674), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166674)), UpdateGroup2Total, Field9Label, Field9Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166784), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166784)), UpdateGroup2Total, Field10Label, Field10Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166750), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166750)), UpdateGroup2Total, Field11Label, Field11Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166588), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166588)), UpdateGroup2Total, Field12Label, Field12Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166554), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166554)), UpdateGroup2Total, Field13Label, Field13Box, (List<ShortcutBinding2>)null, (TextBox)null));

            // The fourteenth field holds the sum of the fifteenth and sixteenth, written by
            // UpdateGroup3Total.
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166632), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166632)), myObjUtil.DefaultValidate, Field14Label, Field14Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166598), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166598)), UpdateGroup3Total, Field15Label, Field15Box, (List<ShortcutBinding2>)null, (TextBox)null));
            myObjUtil.Fields.Add(myObjUtil.CreateField(StringTable.Get(-598166948), gEditOrAdd == 0 ? 0 : qryPatients.FieldGetDouble(StringTable.Get(-598166948)), UpdateGroup3Total, Field16Label, Field16Box, (List<ShortcutBinding2>)null, (TextBox)null));

            // Called only after all sixteen fields are added, so the controller sees the complete
            // list.
            myObjUtil.Initialize();
            // The row has already been copied into the fields, so the query can be released here.
            // The null check covers add mode, where no query was opened.
            qryPatients?.FreeQuery();
        }

        /// <summary>
        /// Adds the fifteenth and sixteenth fields into the fourteenth, so 2.5 and 4 give 6.5. It
        /// returns true, so it never rejects an entry.
        /// </summary>
        bool UpdateGroup3Total()
        {
            double val5 = myObjUtil.GetNumber(StringTable.Get(-598166598));
            val5 += myObjUtil.GetNumber(StringTable.Get(-598166948));

            myObjUtil.SetValue(StringTable.Get(-598166632), val5, 0);

            return true;
        }

        /// <summary>
        /// Sums fields eight to thirteen into the seventh field each time one of them is validated,
        /// always returning true.
        /// </summary>
        bool UpdateGroup2Total()
        {
            double val4;

            val4 = myObjUtil.GetNumber(StringTable.Get(-598166708));
            val4 += myObjUtil.GetNumber(StringTable.Get(-598166674));
            val4 += myObjUtil.GetNumber(StringTable.Get(-598166784));
            val4 += myObjUtil.GetNumber(StringTable.Get(-598166750));
            val4 += myObjUtil.GetNumber(StringTable.Get(-598166588));
            val4 += myObjUtil.GetNumber(StringTable.Get(-598166554));

            myObjUtil.SetValue(StringTable.Get(-598166358), val4, 0);

            return true;
        }
        /// <summary>
        /// Sums fields two to six into the first field, so the total stays current whenever any of
        /// the five parts is validated.
        /// </summary>
        bool UpdateGroup1Total()
        {
            double val3;

            val3 = myObjUtil.GetNumber(StringTable.Get(-598166416));
            val3 += myObjUtil.GetNumber(StringTable.Get(-598166510));
            val3 += myObjUtil.GetNumber(StringTable.Get(-598166476));
            val3 += myObjUtil.GetNumber(StringTable.Get(-598166314));
            val3 += myObjUtil.GetNumber(StringTable.Get(-598166392));

            myObjUtil.SetValue(StringTable.Get(-598166434), val3, 0);

            return true;
        }

        /// <summary>
        /// Both key values go into lstcond, which serves as the query filter and as the row
        /// condition for update and delete.
        /// </summary>
        bool SaveRecord()
        {
            int ResVal;
            string mycmd1 = StringTable.Get(-598055171);
            List<QueryParameter> lstcond = new List<QueryParameter>
                {
                     new QueryParameter { Name = StringTable.Get(-598166094), Value = gHospID },
                     new QueryParameter { Name = StringTable.Get(-598166464), Value = gMasterMSGL },
            };

            MyQuery myQry = myConn.AddQuery(StringTable.Get(-598055277) + mycmd1, lstcond, true);

            DbTransaction myTransaction = myConn.BeginTransaction();

            myQry.ClearFieldsInfo();

            // A new row needs its key columns written explicitly, whereas edit and delete locate
            // the row through lstcond instead.
            if ((int)myObjUtil.Mode == 0) //add we are inserting a new row
            {
                myQry.FieldPut(StringTable.Get(-598166094), gHospID);
                myQry.FieldPut(StringTable.Get(-598166464), gMasterMSGL);
            }
            // Every registered field is written, including the three totals, so saved totals
            // always match what the form computed.
            foreach (InputField items in myObjUtil.Fields)
            {
                myQry.FieldPut(items.Name, myObjUtil.GetValue(items.Name), 0, false);
            }
            // Mode 0 inserts, EditMode.EDIT updates, and any other mode deletes, all within the
            // same transaction.
            if ((int)myObjUtil.Mode == 0) ResVal = myQry.Insert(myObjUtil.TableName, myTransaction);
            else if (myObjUtil.Mode == EditMode.EDIT) ResVal = myQry.Update(myObjUtil.TableName, mycmd1, lstcond, myTransaction);
            else ResVal = myQry.Delete(myObjUtil.TableName, mycmd1, lstcond, myTransaction);

            // A negative result from Insert, Update or Delete rolls back the transaction, and any
            // zero or positive result commits it.
            if (ResVal >= 0)
            {
                myConn.Commit(myTransaction);
            }
            else
            {
                myConn.Rollback(myTransaction);
            }

            // Runs on both the commit and rollback paths, so the query is released either way.
            myQry.FreeQuery();

            // The controller receives true only when the transaction was committed.
            return ResVal >= 0;
        }

        bool LoadRecord()
        {
            // Shows the two keys read-only context, and the description is looked up using
            // gMasterMSGL.
            PrimaryKeyBox.Text = gHospID;
            SecondaryKeyBox.Text = gMasterMSGL;

            DescriptionBox.Text = p_db.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), gMasterMSGL, StringTable.Get(-598187530), (DbTransaction)null);


            if ((int)myObjUtil.Mode == 1 || (int)myObjUtil.Mode == 2)
            {       //EDIT or Delete

                // In mode 2 every field editor is disabled, so the values being deleted cannot be
                // changed first; mode 1 leaves them editable.
                if ((int)myObjUtil.Mode == 2)
                {
                    foreach (InputField ct in myObjUtil.Fields)
                    {
                        ct.Editor.IsEnabled = false;
                    }

                }

            }
            // Always succeeds, since nothing here can reject the load.
            return true;
        }

    }
}
