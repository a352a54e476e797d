/*
 * Computes commission totals from three queries and stores one summary record for each query that
 * yields a positive total, all inside one database transaction. The constructor builds a
 * FormController with two input fields, and the controller's save hook is Save. Save runs
 * CalculateCommission for the first, third and second query in that order, stopping at the first
 * failure, then commits or rolls back. CalculateCommission walks a query's rows, takes a rate per
 * row from GetRate, adds up a weighted total and a row count, and then updates or inserts the
 * summary record. The F1 lookup and ValidateRate fill RateBox and ResultBox.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace App.Records;

public sealed partial class CommissionWindow : BaseWindow
{
    #region private

    /// <summary>
    /// Shared connection taken from the application-wide value store. Every query and the
    /// transaction in Save go through it, and the cast throws when the window is constructed if the
    /// stored object is not a MyConnect.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    private readonly CommonHelpers helpers = new CommonHelpers();
    private readonly ReportBuilder reports = new ReportBuilder();
    private readonly DataLookup lookup = new DataLookup();
    /// <summary>
    /// The grid view that opened this window. Save sets its NeedsRefresh flag and reloads it after
    /// a successful commit.
    /// </summary>
    private readonly QueryView view;
    private FormController form;

    #endregion

    public CommissionWindow(QueryView queryView)
    {
        InitializeComponent();
        // Assigned before InitializeForm so that Save, which is wired up there, always finds the
        // view set.
        view = queryView;
        InitializeForm(view);
    }

    private void InitializeForm(QueryView queryView)
    {
        // The controller's table is the same one that CalculateCommission updates or inserts into,
        // and its OnSave hook is what starts the commission run.
        form = new FormController
        {
            TableName = StringTable.Get(-598083065),
            OwnerWindow = this,
            OnLoad = OnFormLoad,
            Mode = queryView.PendingAction,
            OnSave = Save,
            InfoPanel = GridControl,
            CloseButton = CloseButton
        };
        // First field: its initial value comes from reports.SaveEntry, and ValidateRequired checks
        // it.
        form.Fields.Add(
         form.CreateField(
          StringTable.Get(-598165205),
          reports.SaveEntry(StringTable.Get(-598187662), null, null, null),
          form.ValidateRequired,
          AmountLabel,
          AmountBox
         )
        );
        // Second field: it starts empty and is checked by ValidateRate. F1 or HelpButton opens the
        // lookup for it.
        form.Fields.Add(
         form.CreateField(
          StringTable.Get(-598165191),
          string.Empty,
          ValidateRate,
          RateLabel,
          RateBox,
          new List<ShortcutBinding2>
          {
              new()
              {
                  key = Key.F1,
                  handler = ShowLookup,
                  trigger = HelpButton
              }
          }
         )
        );
        form.Build();
    }

    /// <summary>
    /// Opens a modal lookup whose two columns are copied into RateBox and ResultBox. It returns
    /// true whatever the user picks, so the shortcut handler never reports failure.
    /// </summary>
    private bool ShowLookup()
    {
        var dialog =
        new LookupDialog(
         StringTable.Get(-598187538),
         new List<DialogField>
         {
             new()
             {
                 FieldName = StringTable.Get(-598187528),
                 TargetBox = RateBox
             },
             new()
             {
                 FieldName = StringTable.Get(-598187530),
                 TargetBox = ResultBox
             }
         },
         DialogMode.Lookup
        )
        {
            Owner = this
        };
        dialog.ShowDialog();
        return true;
    }

    /// <summary>
    /// Looks up the current value of the rate field, passing one parameter with an empty value.
    /// Whatever text comes back is written to ResultBox even when nothing was found, and the found
    /// flag alone decides the validation result.
    /// </summary>
    private bool ValidateRate()
    {
        var parameters =
        new List<QueryParameter>
        {
            new()
            {
                Name = StringTable.Get(-598187528),
                Value = string.Empty
            }
        };

        var found = lookup.ExecuteLookupValue(
         form,
         StringTable.Get(-598165191),
         form.GetValue(StringTable.Get(-598165191)),
         2,
         ValidationMode.None,
         StringTable.Get(-598187644),
         parameters,
         StringTable.Get(-598187530),
         out var value
        );
        ResultBox.Text = value;
        return found;
    }

    /// <summary>
    /// Nothing to prepare on load, so it reports success unconditionally.
    /// </summary>
    private bool OnFormLoad()
    {
        return true;
    }

    private bool Save()
    {
        // All three queries share one format. The second and third differ only in their last
        // argument, which is also passed to CalculateCommission as the kind that picks the
        // formula.
        var format = StringTable.Get(-598061302);
        var firstQuery = string.Format(
         format,
         StringTable.Get(-598091312),
         StringTable.Get(-598091461),
         StringTable.Get(-598194948)
        );
        var secondQuery = string.Format(
         format,
         StringTable.Get(-598091321),
         StringTable.Get(-598091515),
         StringTable.Get(-598183876)
        );
        var thirdQuery = string.Format(
         format,
         StringTable.Get(-598091321),
         StringTable.Get(-598091515),
         StringTable.Get(-598183884)
        );
        // One transaction covers all three runs, so a failure in a later run also discards rows
        // written by earlier ones.
        var transaction = connection.BeginTransaction();
        var result = CalculateCommission(
         transaction,
         firstQuery,
         StringTable.Get(-598049435),
         StringTable.Get(-598194948),
         CumulativeOption.IsChecked ?? false,
         AmountBox.Text,
         RateBox.Text
        );
        // The third query runs second. Each later run is skipped once result is false.
        if (result)
            result = CalculateCommission(
             transaction,
             thirdQuery,
             StringTable.Get(-598061478),
             StringTable.Get(-598183884),
             CumulativeOption.IsChecked ?? false,
             AmountBox.Text,
             RateBox.Text
            );

        if (result)
            result = CalculateCommission(
             transaction,
             secondQuery,
             StringTable.Get(-598061478),
             StringTable.Get(-598183876),
             CumulativeOption.IsChecked ?? false,
             AmountBox.Text,
             RateBox.Text
            );

        if (result)
        {
            // NeedsRefresh records whether the commit succeeded, and the grid is reloaded only in
            // that case.
            view.NeedsRefresh = connection.Commit(transaction);
            if (view.NeedsRefresh)
                view.RefreshGrid();
        }
        else
            connection.Rollback(transaction);

        return result;
    }

    /// <summary>
    /// Sums one query's rows into a weighted total and a count, optionally writes each positive
    /// rate back, then stores the total. Returns false if any write reported a negative result.
    /// </summary>
    private bool CalculateCommission(DbTransaction transaction, string sql, string amountField, string kind, bool cumulative, string yearText, string monthText)
    {
        // Starts true and is only ever ANDed, so one failed write makes the call return false
        // while the loop still runs to the end. A query with no rows leaves it true and writes
        // nothing.
        var flag1 = true;
        var list =
        new List<QueryParameter>
        {
            new()
            {
                Name = StringTable.Get(-598192216),
                Value = yearText
            },
            new()
            {
                Name = StringTable.Get(-598193138),
                Value = monthText
            }
        };
        var query = connection.AddQuery(transaction, sql, list, true);
        if (query.Status)
        {
            // s and the ratio num3 are read from the first row only and reused for every row. For
            // example, field values 50 and 100 give num3 = 0.5.
            var s = query.FieldGet(StringTable.Get(-598118243));
            var num1 = query.FieldGetDouble(StringTable.Get(-598049063));
            var num2 = query.FieldGetDouble(StringTable.Get(-598049051));
            var num3 = num1 / num2;
            double num4;
            // num4 is the running weighted total and num5 the number of rows visited.
            var num5 = num4 = 0.0;
            while (query.Status)
            {
                var num6 = query.FieldGetDouble(amountField);
                // The extra per-row multiplier is read only when amountField is that one field.
                // Otherwise it is 1.0, so it has no effect.
                var num7 = amountField == StringTable.Get(-598061478) ? query.FieldGetDouble(StringTable.Get(-598061464)) : 1.0;
                var rate = GetRate(transaction, query, cumulative);
                // Example with amount 1000, num3 0.5, num7 2, rate 10 and a final field of 3: the
                // first kind adds 5000, the second adds 10000, and the third adds
                // 1000·0.5·2·10/100·3 = 300. A kind matching none of the three adds nothing.
                if (kind == StringTable.Get(-598194948))
                    num4 += num6 * num3 * rate;
                else if (kind == StringTable.Get(-598183876))
                    num4 += num6 * num3 * num7 * rate;
                else if (kind == StringTable.Get(-598183884))
                    num4 += num6 * num3 * num7 * rate / 100.0 * query.FieldGetDouble(StringTable.Get(-598127403));

                // Only in cumulative mode, and only for a positive rate, is the rate written back
                // for the row. It is keyed by four fields copied from that row and formatted by
                // FormatFixed with 0 as its second argument.
                if (rate > 0.0 & cumulative)
                    flag1 &= connection.Execute(
                     StringTable.Get(-598061466),
                     new List<QueryParameter>
                     {
                         new()
                         {
                             Name = StringTable.Get(-598118215),
                             Value = helpers.FormatFixed(rate, 0)
                         },
                         new()
                         {
                             Name = StringTable.Get(-598192244),
                             Value = query.FieldGet(StringTable.Get(-598192244))
                         },
                         new()
                         {
                             Name = StringTable.Get(-598192216),
                             Value = query.FieldGet(StringTable.Get(-598192216))
                         },
                         new()
                         {
                             Name = StringTable.Get(-598193138),
                             Value = query.FieldGet(StringTable.Get(-598193138))
                         },
                         new()
                         {
                             Name = StringTable.Get(-598192218),
                             Value = query.FieldGet(StringTable.Get(-598192218))
                         }
                     },
                     transaction
                    ) >= 0;

                num5++;
                // Skip advances to the next row. The loop ends when Status turns false.
                query.Skip();
            }

            // When the total is zero or negative, no summary record is written.
            if (num4 > 0.0)
            {
                // The same index text is appended to the select statement and passed to Update.
                var index = StringTable.Get(-598052623);
                var list1 = new List<QueryParameter>
                {
                    new()
                    {
                        Name = StringTable.Get(-598165205),
                        Value = AmountBox.Text
                    },
                    new()
                    {
                        Name = StringTable.Get(-598165191),
                        Value = RateBox.Text
                    },
                    new()
                    {
                        Name = StringTable.Get(-598165193),
                        Value = s
                    }
                };
                // Looks for an existing summary keyed by the two form values and the first row's
                // s.
                var query1 = connection.AddQuery(transaction, StringTable.Get(-598052679) + index, list1, true);
                // An existing record gets only its count and total replaced.
                if (query1.Status)
                {
                    query1.ClearFieldsInfo();
                    query1.FieldPut(StringTable.Get(-598165051), num5, 0);
                    query1.FieldPut(StringTable.Get(-598165037), num4, 0);
                    flag1 &= query1.Update(StringTable.Get(-598083065), index, list1, transaction) >= 0;
                }
                else
                {
                    // A new record takes its key fields from yearText and monthText, which Save
                    // fills from the same two boxes used in the lookup above.
                    query1.FieldPut(StringTable.Get(-598165205), yearText);
                    query1.FieldPut(StringTable.Get(-598165191), monthText);
                    query1.FieldPut(StringTable.Get(-598165193), s);
                    query1.FieldPut(StringTable.Get(-598165051), num5, 0);
                    query1.FieldPut(StringTable.Get(-598165037), num4, 0);
                    flag1 &= query1.Insert(StringTable.Get(-598083065), transaction) >= 0;
                }

                query1.FreeQuery();
            }
        }

        // The row query is freed on every path, including when it returned no rows.
        query.FreeQuery();
        return flag1;
    }

    /// <summary>
    /// Returns a row's rate. In cumulative mode it queries a rate covering the row's whole month;
    /// otherwise it reads it from the row itself. Returns 0 when nothing is found.
    /// </summary>
    private double GetRate(DbTransaction transaction, Shared.MyQuery record, bool cumulative)
    {
        var num = 0.0;
        if (cumulative)
        {
            // First day of the row's month. If either field parses to 0, the DateTime constructor
            // throws ArgumentOutOfRangeException.
            var dateTime = new DateTime(helpers.ParseIntOrZero(record.FieldGet(StringTable.Get(-598192216))), helpers.ParseIntOrZero(record.FieldGet(StringTable.Get(-598193138))), 1);
            // Last day of the same month, from DaysInMonth. For example, month 2 of a leap year
            // gives day 29.
            var d = new DateTime(
             dateTime.Year,
             dateTime.Month,
             DateTime.DaysInMonth(dateTime.Year, dateTime.Month)
            );
            var list =
            new List<QueryParameter>
            {
                new()
                {
                    Name = StringTable.Get(-598195073),
                    Value = record.FieldGet(StringTable.Get(-598192244))
                },
                new()
                {
                    Name = StringTable.Get(-598195187),
                    Value = helpers.FormatDateSlashed(dateTime)
                },
                new()
                {
                    Name = StringTable.Get(-598195187),
                    Value = helpers.FormatDateSlashed(d)
                }
            };
            var query = connection.AddQuery(transaction, StringTable.Get(-598061356), list, true);
            // With no matching row the rate stays 0, which also skips the write-back in
            // CalculateCommission.
            if (query.Status)
                num = query.FieldGetDouble(StringTable.Get(-598117934));

            query.FreeQuery();
        }
        else
        {
            // Uses the first rate field unless it is exactly 0, in which case the second field is
            // returned instead.
            num = record.FieldGetDouble(StringTable.Get(-598118215)) == 0.0
                ? record.FieldGetDouble(StringTable.Get(-598181738))
                : record.FieldGetDouble(StringTable.Get(-598118215));
        }

        return num;
    }
}
