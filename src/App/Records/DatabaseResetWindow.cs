/*
 * Resets application data after a password check. The reset button opens one transaction, passes
 * each of a list of setting keys to ReportBuilder.QueryTrimmedField with an empty value, deletes
 * the rows of a list of tables, runs four further fixed statements and commits. One of those
 * statements embeds a number derived from a stored value. An exception rolls the transaction back
 * and shows the error text; otherwise a localized completion message appears.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Shared;

namespace App.Records;

public sealed partial class DatabaseResetWindow : BaseWindow
{
    #region private

    private readonly ReportBuilder reports = new ReportBuilder();
    private readonly CommonHelpers helpers = new CommonHelpers();
    /// <summary>
    /// Shared connection from the application-wide value store. Every statement in the reset goes
    /// through it.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    /// <summary>
    /// Localizer built from another shared string value. It supplies the titles and the text of
    /// both result messages.
    /// </summary>
    private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

    #endregion

    /// <summary>
    /// The constructor ignores all of its arguments. The window is owned by the main window and
    /// shown modelessly straight away.
    /// </summary>
    public DatabaseResetWindow(string screen, string code, string subject, string parameters, int flags)
    {
        Owner = Application.Current.MainWindow;
        InitializeComponent();
        Show();
    }

    private void OnResetClick(object sender, RoutedEventArgs e)
    {
        // A wrong password returns silently, before any transaction is opened and without any
        // message.
        if (PasswordInput.Password != reports.SaveEntry(StringTable.Get(-598180885), null, null, null))
            return;

        // Declared outside the try block so the catch block can roll back only when
        // BeginTransaction actually returned.
        DbTransaction transaction = null;
        try
        {
            transaction = connection.BeginTransaction();
            // Each key is passed to QueryTrimmedField inside the transaction with an empty third
            // argument, and the return values are discarded. The list includes the key whose
            // stored value the password is checked against.
            var settingKeys = new[]
            {
                StringTable.Get(-598086755),
                StringTable.Get(-598130992),
                StringTable.Get(-598130958),
                StringTable.Get(-598162092),
                StringTable.Get(-598130973),
                StringTable.Get(-598162073),
                StringTable.Get(-598131007),
                StringTable.Get(-598189037),
                StringTable.Get(-598082716),
                StringTable.Get(-598087745),
                StringTable.Get(-598086946),
                StringTable.Get(-598195154),
                StringTable.Get(-598195140),
                StringTable.Get(-598195030),
                StringTable.Get(-598194956),
                StringTable.Get(-598194981),
                StringTable.Get(-598194997),
                StringTable.Get(-598162210),
                StringTable.Get(-598162226),
                StringTable.Get(-598082697),
                StringTable.Get(-598133051),
                StringTable.Get(-598131067),
                StringTable.Get(-598131033),
                StringTable.Get(-598162478),
                StringTable.Get(-598162489),
                StringTable.Get(-598162488),
                StringTable.Get(-598087095),
                StringTable.Get(-598087098),
                StringTable.Get(-598087082),
                StringTable.Get(-598087065),
                StringTable.Get(-598087049),
                StringTable.Get(-598087134),
                StringTable.Get(-598132760),
                StringTable.Get(-598132774),
                StringTable.Get(-598087118),
                StringTable.Get(-598082809),
                StringTable.Get(-598188247),
                StringTable.Get(-598162058),
                StringTable.Get(-598188168),
                StringTable.Get(-598131104),
                StringTable.Get(-598180885),
                StringTable.Get(-598131119),
                StringTable.Get(-598169920),
                StringTable.Get(-598082793),
                StringTable.Get(-598155308),
                StringTable.Get(-598192009),
                StringTable.Get(-598170064),
                StringTable.Get(-598130766),
                StringTable.Get(-598130722),
                StringTable.Get(-598130816),
                StringTable.Get(-598130704),
                StringTable.Get(-598130719),
                StringTable.Get(-598131151),
                StringTable.Get(-598169901),
                StringTable.Get(-598123722),
                StringTable.Get(-598205294),
                StringTable.Get(-598130781),
                StringTable.Get(-598130800),
                StringTable.Get(-598131183),
                StringTable.Get(-598192124),
                StringTable.Get(-598188806),
                StringTable.Get(-598082777)
            };
            // Each name is substituted into deleteFormat. The list includes the table that
            // CommissionWindow writes its summaries into, and one name appears twice, so its
            // statement runs twice.
            var tables = new[]
            {
                StringTable.Get(-598129717),
                StringTable.Get(-598204694),
                StringTable.Get(-598086683),
                StringTable.Get(-598118776),
                StringTable.Get(-598086883),
                StringTable.Get(-598086890),
                StringTable.Get(-598086877),
                StringTable.Get(-598128004),
                StringTable.Get(-598118310),
                StringTable.Get(-598115096),
                StringTable.Get(-598128119),
                StringTable.Get(-598175689),
                StringTable.Get(-598142416),
                StringTable.Get(-598082763),
                StringTable.Get(-598082623),
                StringTable.Get(-598082598),
                StringTable.Get(-598082601),
                StringTable.Get(-598127954),
                StringTable.Get(-598174450),
                StringTable.Get(-598082592),
                StringTable.Get(-598082563),
                StringTable.Get(-598082570),
                StringTable.Get(-598082685),
                StringTable.Get(-598082660),
                StringTable.Get(-598082647),
                StringTable.Get(-598082654),
                StringTable.Get(-598082625),
                StringTable.Get(-598083000),
                StringTable.Get(-598083003),
                StringTable.Get(-598180850),
                StringTable.Get(-598128916),
                StringTable.Get(-598082978),
                StringTable.Get(-598082965),
                StringTable.Get(-598127789),
                StringTable.Get(-598086852),
                StringTable.Get(-598128681),
                StringTable.Get(-598086718),
                StringTable.Get(-598086689),
                StringTable.Get(-598082972),
                StringTable.Get(-598082959),
                StringTable.Get(-598086680),
                StringTable.Get(-598083062),
                StringTable.Get(-598083065),
                StringTable.Get(-598083056),
                StringTable.Get(-598180850)
            };
            var deleteFormat = StringTable.Get(-598086665);
            // Built before the loops run, so it uses the value as stored beforehand, minus one and
            // passed to PadNumber with width 4. A stored 15 yields 14, and an unparseable value
            // yields 0 - 1 = -1.
            var str1 = string.Format(
             StringTable.Get(-598083027),
             helpers.PadNumber(helpers.ParseIntOrZero(reports.QueryTrimmedField(transaction, StringTable.Get(-598187662), null)) - 1, 4)
            );
            var str2 = StringTable.Get(-598082847);
            var str3 = StringTable.Get(-598082939);
            var str4 = StringTable.Get(-598083243);
            foreach (var key in settingKeys)
                reports.QueryTrimmedField(transaction, key, string.Empty);

            // Execute results are ignored here. Only an exception stops the sequence and leads to
            // the rollback.
            foreach (var table in tables)
                connection.Execute(string.Format(deleteFormat, table), new List<QueryParameter>(), transaction);

            // The four fixed statements run after all deletes, in the order listed.
            connection.Execute(str1, new List<QueryParameter>(), transaction);
            connection.Execute(str2, new List<QueryParameter>(), transaction);
            connection.Execute(str3, new List<QueryParameter>(), transaction);
            connection.Execute(str4, new List<QueryParameter>(), transaction);
            // The commit result is not checked, so the success message follows whenever no
            // exception was thrown.
            connection.Commit(transaction);
            DialogService.ShowMessage(
             this,
             strings.Localize(StringTable.Get(-598180837)),
             strings.Localize(StringTable.Get(-598083285)),
             MessageIcon.Information
            );
        }
        catch (Exception ex)
        {
            // The rollback runs only if a transaction was begun. The failure message shows the
            // exception text with the information icon.
            if (transaction != null)
                connection.Rollback(transaction);

            DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Information);
        }
    }
}
