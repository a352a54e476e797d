/*
 * Fills report cells for up to four items of one group, code and sub-code. The items are entries 0
 * to 3 of the parallel arrays itemCodes, itemKeys and itemQueries. AppendQueryRows runs a
 * parameterised detail query per qualifying item and copies its fields into row cells;
 * AppendQueryDetails and AppendSummaryRows read MeasurementRecord values found by FindSortedIndex
 * under keys built from keyFormat. Each method numbers its emitted rows from 1 and seeds each row
 * through FillRowFields. It then writes the row's cells into targetColumn, and sometimes altColumn
 * or summaryFields, with ApplyRowOperation or ApplyNumericOperation. AppendQueryDetails takes only
 * items whose item field parses to 46, and AppendSummaryRows takes only items whose same field
 * does not.
 */
using System;

using System.Collections.Generic;
using Shared;

public sealed partial class ReportExporter
{
    /// <summary>
    /// For each qualifying item, runs querySql with four parameters and writes the result into one
    /// numbered row of rowFields under targetColumn. The written fields include text cells,
    /// code-prefixed cells, a numeric cell, a limit flag computed from records and threshold, and
    /// period dates. The itemCodes, itemKeys and itemQueries arrays must hold at least four
    /// entries, since the loop reads indexes 0 to 3 unconditionally. Skipped items consume no row
    /// number, so row numbers stay consecutive.
    /// </summary>
    private void AppendQueryRows(DbTransaction transaction, List<ProfileInfo> summaryFields, List<ProfileInfo> rowFields, List<MeasurementRecord> records, string code, string subCode, MyQuery mainQuery, string groupCode, string targetColumn, string summaryColumn, string altColumn, string firstField, string secondField, DateTime fromDate, DateTime toDate, string[] itemCodes, string[] itemKeys, string keyFormat, string querySql, MyQuery[] itemQueries, double threshold, bool includeAll)
    {
        int index = 0;
        // Counts only rows actually started, so skipped items leave no gaps: if items 0 and 2
        // qualify, they become rows 1 and 2.
        int rowNumber = 0;
        MyQuery detailQuery;
        string rowFormat;
        // One list is reused for every item's query, which is why it is cleared before each set of
        // parameters is added.
        List<QueryParameter> parameters = new List<QueryParameter>();
        // The inclusive bound 3 means exactly four items are visited; shorter arrays throw
        // IndexOutOfRangeException.
        for (index = 0; index <= 3; index++)
        {
            // Only items whose own query succeeded and whose checked field differs from the given
            // string-table value are considered at all.
            if ((itemQueries[index].Status) && (itemQueries[index].FieldGet(StringTable.Get(-598177635)) != StringTable.Get(-598180542)))
            {
                // Trace of the skip rules: an empty item code is always skipped, because the inner
                // test needs a non-empty code. A non-empty code whose item field equals the
                // compared value is skipped unless includeAll is true. Any other item falls
                // through to processing.
                if ((!(itemCodes[index] != string.Empty)) || (!(itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598177621))))
                {
                    if (!(((itemCodes[index] != string.Empty) && (itemQueries[index].FieldGet(StringTable.Get(-598156704)) == StringTable.Get(-598177621))) && includeAll))
                    {
                        continue;
                    }
                }

                // Declared per item; both are only assigned in the limit-flag branch further down.
                int recordIndex;
                double minimum;
                string itemType = itemQueries[index].FieldGet(StringTable.Get(-598170226));
                // Both settings are read through configReader using the item's type field as part
                // of the lookup and inside the caller's transaction. Both are compared later with
                // the same string-table value to enable optional output.
                string checkLimit = configReader.ReadQueryValue(StringTable.Get(-598170137), StringTable.Get(-598170128), itemType, StringTable.Get(-598177627), transaction);
                string showPeriod = configReader.ReadQueryValue(StringTable.Get(-598170137), StringTable.Get(-598170128), itemType, StringTable.Get(-598177613), transaction);
                // Further gates: the item code must not be either of two excluded values, another
                // item field must parse to more than zero, and the item field must differ from two
                // more values.
                if ((itemCodes[index] != StringTable.Get(-598180484)) && (itemCodes[index] != StringTable.Get(-598180119)) && (formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598164755))) > 0) && (itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598177983)) && (itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598177960)))
                {
                    // Only one combination is rejected here: an item field parsing to 53 while the
                    // second field does not parse to 8. For example, 53 with 8 passes, 53 with 3
                    // is skipped, and 12 with anything passes. includeAll overrides the rejection.
                    if (((formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598156704))) != 53) || ((formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598156704))) == 53) && (formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598156736))) == 8))) || (includeAll))
                    {
                        // The number advances before the query runs, so an item whose detail query
                        // fails still uses up a row number.
                        rowNumber = (rowNumber + 1);
                        rowFormat = StringTable.Get(-598177966);
                        // Clearing drops the previous item's four parameters; without it the list
                        // would grow by four entries per item.
                        parameters.Clear();
                        parameters.Add(new QueryParameter
                        {
                            Name = StringTable.Get(-598198701),
                            Value = groupCode
                        });
                        parameters.Add(new QueryParameter
                        {
                            Name = StringTable.Get(-598198687),
                            Value = code
                        });
                        parameters.Add(new QueryParameter
                        {
                            Name = StringTable.Get(-598157150),
                            Value = subCode
                        });
                        parameters.Add(new QueryParameter
                        {
                            Name = StringTable.Get(-598198657),
                            Value = itemKeys[index]
                        });
                        // The query binds group code, code, sub-code and this item's key; the
                        // returned object must be released, which happens after the Status branch
                        // below.
                        detailQuery = connection.AddQuery(querySql, parameters, true, transaction);
                        if (detailQuery.Status)
                        {
                            // The base row key passes an empty second argument; every cell key
                            // below uses the same format and number but a string-table suffix in
                            // that position.
                            string rowKey = string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), string.Empty);
                            FillRowFields(rowKey, rowFields, itemQueries[index], firstField, secondField, formatter.FormatFixed(rowNumber, 0));
                            // Indexing the first character requires the item field to be
                            // non-empty; an empty value would throw IndexOutOfRangeException. The
                            // fixed cell is written when that character is 'I' or when the second
                            // field matches one of three values.
                            if ((itemQueries[index].FieldGet(StringTable.Get(-598177949))[0] == 'I') || (itemQueries[index].FieldGet(StringTable.Get(-598156736)) == StringTable.Get(-598188449)) || (itemQueries[index].FieldGet(StringTable.Get(-598156736)) == StringTable.Get(-598183884)) || (itemQueries[index].FieldGet(StringTable.Get(-598156736)) == StringTable.Get(-598183732)))
                            {
                                ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598177935)), targetColumn, StringTable.Get(-598163151));
                            }

                            // Period cells are only written when the configuration value read into
                            // showPeriod matches the enabling value.
                            if (showPeriod == StringTable.Get(-598201720))
                            {
                                // The two period-mode values tested here are the same two that
                                // select which date cells are written after the query is freed.
                                if ((itemQueries[index].FieldGet(StringTable.Get(-598157902)) == StringTable.Get(-598181677)) || (itemQueries[index].FieldGet(StringTable.Get(-598157902)) == StringTable.Get(-598162555)))
                                {
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178035)), targetColumn, StringTable.Get(-598194948));
                                }
                                else if ((itemQueries[index].FieldGet(StringTable.Get(-598177949)) == StringTable.Get(-598177983)) || (itemQueries[index].FieldGet(StringTable.Get(-598177949)) == StringTable.Get(-598178023)) || (itemQueries[index].FieldGet(StringTable.Get(-598177949)) == StringTable.Get(-598178032)))
                                {
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178035)), targetColumn, StringTable.Get(-598183876));
                                }
                            }

                            // Membership test: the item field, wrapped on both sides with the same
                            // string-table delimiter, is searched for inside a string-table list.
                            // Items in that list skip all the paired text cells below.
                            if (!(StringTable.Get(-598178006).Contains(StringTable.Get(-598177987) + itemQueries[index].FieldGet(StringTable.Get(-598156704)) + StringTable.Get(-598177987))))
                            {
                                // Each block follows one pattern: if a detail column is non-blank
                                // after trimming, write a companion column as is, then that column
                                // and a second one each prefixed with code.
                                if (detailQuery.FieldGet(StringTable.Get(-598198771)).Trim() != string.Empty)
                                {
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598177995)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598177853)));
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598177839)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598198771)));
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598177809)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598198757)));
                                }

                                if (detailQuery.FieldGet(StringTable.Get(-598177795)).Trim() != string.Empty)
                                {
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598177909)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598177895)));
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598177897)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598177795)));
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598177883)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598177869)));
                                }

                                // A second list, nested inside the first, further removes items
                                // from the numeric blocks and the five text blocks that follow.
                                if (!(StringTable.Get(-598178239).Contains(StringTable.Get(-598177987) + itemQueries[index].FieldGet(StringTable.Get(-598156704)) + StringTable.Get(-598177987))))
                                {
                                    // One further item value is excluded from just the two numeric
                                    // blocks, while the five text blocks after them still apply.
                                    if (itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598178197))
                                    {
                                        // Besides a non-blank detail column, the main query's item
                                        // field must differ from the given value; then one numeric
                                        // cell and two code-prefixed cells are written.
                                        if ((detailQuery.FieldGet(StringTable.Get(-598178206)).Trim() != string.Empty) && (mainQuery.FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598177960)))
                                        {
                                            ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178192)), targetColumn, detailQuery.FieldGetDouble(StringTable.Get(-598178290)), false);
                                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178276)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598178206)));
                                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178262)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598178248)));
                                        }

                                        if ((detailQuery.FieldGet(StringTable.Get(-598178250)).Trim() != string.Empty) && (mainQuery.FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598177960)))
                                        {
                                            ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178108)), targetColumn, detailQuery.FieldGetDouble(StringTable.Get(-598178094)), false);
                                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178080)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598178250)));
                                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178050)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598178164)));
                                        }
                                    }

                                    // The remaining five blocks repeat the three-cell pattern with
                                    // different column pairs and do not depend on the main query.
                                    if (detailQuery.FieldGet(StringTable.Get(-598157366)).Trim() != string.Empty)
                                    {
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178150)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598157136)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178136)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157366)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178138)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157332)));
                                    }

                                    if (detailQuery.FieldGet(StringTable.Get(-598157408)).Trim() != string.Empty)
                                    {
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178124)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598157422)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178494)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157408)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178480)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157758)));
                                    }

                                    if (detailQuery.FieldGet(StringTable.Get(-598157818)).Trim() != string.Empty)
                                    {
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178450)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598157816)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178436)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157818)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178550)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157768)));
                                    }

                                    if (detailQuery.FieldGet(StringTable.Get(-598157572)).Trim() != string.Empty)
                                    {
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178536)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598157586)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178538)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157572)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178524)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157666)));
                                    }

                                    if (detailQuery.FieldGet(StringTable.Get(-598157998)).Trim() != string.Empty)
                                    {
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178510)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598158012)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178368)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157998)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178338)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157964)));
                                    }

                                    if (detailQuery.FieldGet(StringTable.Get(-598157880)).Trim() != string.Empty)
                                    {
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178324)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598158022)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178310)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157880)));
                                        ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178424)), targetColumn, code + detailQuery.FieldGet(StringTable.Get(-598157846)));
                                    }
                                }
                            }

                            // Written for every successful detail query, whatever the list checks
                            // above decided.
                            ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178426)), targetColumn, detailQuery.FieldGetDouble(StringTable.Get(-598178412)), false);
                            // Items not in this list get a limit-flag cell; the minimum feeding it
                            // is looked up first.
                            if (!(StringTable.Get(-598178398).Contains(StringTable.Get(-598177987) + itemQueries[index].FieldGet(StringTable.Get(-598156704)) + StringTable.Get(-598178689))))
                            {
                                // The minimum comes from the record under the first suffix,
                                // falling back to the record under a second suffix. For example,
                                // if only the second-suffix record exists, its minimum is used.
                                recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598198743)));
                                if (recordIndex >= 0)
                                {
                                    minimum = records[recordIndex].GetMinimum();
                                }
                                else
                                {
                                    recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598157275)));
                                    if (recordIndex >= 0)
                                    {
                                        minimum = records[recordIndex].GetMinimum();
                                    }
                                    else
                                    {
                                        // With neither record present the minimum is 0, so any
                                        // positive threshold counts it as below the limit.
                                        minimum = 0;
                                    }
                                }

                                // An empty flag column in the detail query means the flag is
                                // computed here; otherwise the query's own value is copied into
                                // the cell.
                                if (detailQuery.FieldGet(StringTable.Get(-598178697)) == string.Empty)
                                {
                                    // Item values listed in this and the next two conditions get
                                    // no flag cell at all when the query leaves it empty.
                                    if ((itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598201302)) && (itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598178811)) && (itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598178788)))
                                    {
                                        if ((itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598178793)) && (itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598178770)) && (itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598178759)))
                                        {
                                            if ((itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598148101)))
                                            {
                                                // The flag takes the first value only when the
                                                // checkLimit setting is enabled and the minimum is
                                                // strictly below threshold. With threshold 5, a
                                                // minimum of 3 gives the first value, while 5 or 7
                                                // gives the second.
                                                if ((checkLimit == StringTable.Get(-598201720)) && (minimum < threshold))
                                                {
                                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178768)), targetColumn, StringTable.Get(-598180542));
                                                }
                                                else
                                                {
                                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178768)), targetColumn, StringTable.Get(-598201720));
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178768)), targetColumn, detailQuery.FieldGet(StringTable.Get(-598178697)));
                                }
                            }

                            // When the detail query's column matches the given value, the
                            // requested report period is written as the row's from and to dates.
                            if (detailQuery.FieldGet(StringTable.Get(-598157940)) == StringTable.Get(-598180542))
                            {
                                ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178610)), targetColumn, formatter.FormatDateDotted(fromDate));
                                ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178596)), targetColumn, formatter.FormatDateDotted(toDate));
                            }
                        }

                        // Freed whether or not the query succeeded, because this call sits outside
                        // the Status branch.
                        detailQuery.FreeQuery();
                        // These date cells come from the item query, not the detail query, so they
                        // are written even when the detail query failed and the row was not
                        // seeded.
                        if (itemQueries[index].FieldGet(StringTable.Get(-598157902)) == StringTable.Get(-598181677))
                        {
                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178582)), targetColumn, formatter.FormatDateDotted(itemQueries[index].FieldGetDate(StringTable.Get(-598200361))));
                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178568)), targetColumn, formatter.FormatDateDotted(itemQueries[index].FieldGetDate(StringTable.Get(-598200347))));
                        }
                        else if (itemQueries[index].FieldGet(StringTable.Get(-598157902)) == StringTable.Get(-598162555))
                        {
                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178570)), targetColumn, formatter.FormatDateDotted(itemQueries[index].FieldGetDate(StringTable.Get(-598200361))));
                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178684)), targetColumn, formatter.FormatDateDotted(itemQueries[index].FieldGetDate(StringTable.Get(-598200347))));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes one numbered row per item whose item field parses to 46, taking every value from
    /// MeasurementRecord entries rather than from a query. A row is started only when at least one
    /// of three reference records exists for the item. Several record values are also written into
    /// summaryFields under fixed keys in summaryColumn. The arrays must hold at least four entries.
    /// </summary>
    private void AppendQueryDetails(DbTransaction transaction, List<ProfileInfo> summaryFields, List<ProfileInfo> rowFields, List<MeasurementRecord> records, string code, string subCode, MyQuery mainQuery, string groupCode, string targetColumn, string summaryColumn, string altColumn, string firstField, string secondField, DateTime fromDate, DateTime toDate, string[] itemCodes, string[] itemKeys, string keyFormat, MyQuery[] itemQueries)
    {
        int recordIndex;
        int index;
        int rowNumber = 0;
        for (index = 0; index <= 3; index++)
        {
            // An item qualifies when it has a non-empty code, an item field parsing to 46, and a
            // code outside two excluded values. Its other item field must also parse to more than
            // zero.
            if ((itemCodes[index] != string.Empty) && (formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598156704))) == 46) && (itemQueries[index].FieldGet(StringTable.Get(-598156704)) != StringTable.Get(-598177621)) && (itemCodes[index] != StringTable.Get(-598180484)) && (itemCodes[index] != StringTable.Get(-598194769)) && (formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598164755))) > 0))
            {
                string rowFormat;
                // Three lookups decide whether the item has any data; FindSortedIndex returns a
                // negative index when the key is absent, as every caller tests for zero or more.
                int firstIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598198743)));
                int secondIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598178670)));
                recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598178641)));
                // If all three keys are missing, the item gets no row and rowNumber does not move.
                if ((recordIndex >= 0) || (firstIndex >= 0) || (secondIndex >= 0))
                {
                    rowNumber++;
                    rowFormat = StringTable.Get(-598178632);
                    // The base row key, seeded by FillRowFields, uses an empty second argument;
                    // cell keys below put a string-table suffix in that position.
                    string rowKey = string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), string.Empty);
                    FillRowFields(rowKey, rowFields, itemQueries[index], firstField, secondField, formatter.FormatFixed(rowNumber, 0));
                    if (itemCodes[index] != StringTable.Get(-598194769))
                    {
                        // When this record exists, its minimum goes to two cells with its comment
                        // between them, and also into a fixed summary key.
                        recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598194707)));
                        if (recordIndex >= 0)
                        {
                            ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178999)), targetColumn, records[recordIndex].GetMinimum(), false);
                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179001)), targetColumn, records[recordIndex].GetComment());
                            ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178987)), targetColumn, records[recordIndex].GetMinimum(), false);
                            if (formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598156704))) == 46)
                            {
                                ApplyNumericOperation(summaryFields, StringTable.Get(-598178973), summaryColumn, records[recordIndex].GetMinimum(), false);
                            }
                        }
                        // The follow-up lookup runs only when the record just searched was found;
                        // recordIndex is reused, so this test depends on the lookup directly above
                        // it.
                        if (recordIndex >= 0)
                        {
                            recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598178641)));
                            if (recordIndex >= 0)
                            {
                                ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178953)), targetColumn, records[recordIndex].GetMinimum(), false);
                            }
                        }

                        // The same three-cell and summary pattern as above, for a second record
                        // suffix with its own cell and summary keys.
                        recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598194714)));
                        if (recordIndex >= 0)
                        {
                            ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179067)), targetColumn, records[recordIndex].GetMinimum(), false);
                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179053)), targetColumn, records[recordIndex].GetComment());
                            ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179039)), targetColumn, records[recordIndex].GetMinimum(), false);
                            if (formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598156704))) == 46)
                            {
                                ApplyNumericOperation(summaryFields, StringTable.Get(-598179009), summaryColumn, records[recordIndex].GetMinimum(), false);
                            }
                        }

                        // As before, the follow-up depends only on whether the record looked up at
                        // the previous step was found.
                        if (recordIndex >= 0)
                        {
                            recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598178641)));
                            if (recordIndex >= 0)
                            {
                                ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178877)), targetColumn, records[recordIndex].GetMinimum(), false);
                            }
                        }

                        // Membership of the item's second field in a delimited string-table list
                        // selects between two ways of filling the next cells.
                        if (StringTable.Get(-598178863).Contains(StringTable.Get(-598177987) + itemQueries[index].FieldGet(StringTable.Get(-598156736)) + StringTable.Get(-598177987)))
                        {
                            recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598198743)));
                            if (recordIndex >= 0)
                            {
                                // With the first-suffix record present, its minimum is written. If
                                // a second record also exists, that record's minimum goes to
                                // another cell and to the same cell key in altColumn.
                                ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178848)), targetColumn, records[recordIndex].GetMinimum(), false);
                                recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598198750)));
                                if (recordIndex >= 0)
                                {
                                    ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178818)), targetColumn, records[recordIndex].GetMinimum(), false);
                                    ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178848)), altColumn, records[recordIndex].GetMinimum(), false);
                                }
                            }
                            else
                            {
                                // Without the first-suffix record, two cells are written as 0 with
                                // the final flag set to true, instead of being left unwritten.
                                ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178848)), targetColumn, 0, true);
                                ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178932)), targetColumn, 0, true);
                            }
                        }
                        else
                        {
                            // Items outside that list get a single cell from the first-suffix
                            // record, and nothing when it is missing.
                            recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598198743)));
                            if (recordIndex >= 0)
                            {
                                ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178918)), targetColumn, records[recordIndex].GetMinimum(), false);
                            }
                        }

                        // This record writes its minimum with the final flag true, plus its
                        // comment, and feeds a third summary key unless the item field is in
                        // another list.
                        recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598194745)));
                        if (recordIndex >= 0)
                        {
                            ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178932)), targetColumn, records[recordIndex].GetMinimum(), true);
                            ApplyRowOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598178904)), targetColumn, records[recordIndex].GetComment());
                            if (!(StringTable.Get(-598178906).Contains(StringTable.Get(-598177987) + itemQueries[index].FieldGet(StringTable.Get(-598156704)) + StringTable.Get(-598177987))))
                            {
                                ApplyNumericOperation(summaryFields, StringTable.Get(-598179264), summaryColumn, records[recordIndex].GetMinimum(), false);
                            }
                        }

                        // When the first-suffix record exists, ClearZeroValue is applied to one
                        // cell of the row.
                        recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598198743)));
                        if (recordIndex >= 0)
                        {
                            ClearZeroValue(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179244)));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes one numbered summary row per item that has either of two total records and whose item
    /// field does not parse to 46. Each row holds a fixed text cell, a presence flag and up to six
    /// record minimums. Nothing happens when enabled is false. The arrays must hold at least four
    /// entries.
    /// </summary>
    private void AppendSummaryRows(DbTransaction transaction, List<ProfileInfo> summaryFields, List<ProfileInfo> rowFields, List<MeasurementRecord> records, string code, string subCode, MyQuery mainQuery, string groupCode, string targetColumn, string summaryColumn, string altColumn, string firstField, string secondField, DateTime fromDate, DateTime toDate, string[] itemCodes, string[] itemKeys, string keyFormat, MyQuery[] itemQueries, bool enabled)
    {
        if (enabled)
        {
            // One row format serves the whole loop; two cells below use separate one-argument
            // formats instead.
            string rowFormat = StringTable.Get(-598179230);
            int rowNumber = 0;
            int index = 0;
            int recordIndex, firstIndex, secondIndex;
            int firstTotalIndex, secondTotalIndex;
            for (index = 0; index <= 3; index++)
            {
                // Both total records are looked up for every item, before any other condition is
                // checked.
                firstTotalIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598170198)));
                secondTotalIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598170192)));
                // An empty item code or the absence of both total records excludes the item.
                if ((itemCodes[index] != string.Empty) && ((firstTotalIndex >= 0) || (secondTotalIndex >= 0)))
                {
                    // Items parsing to 46 are left to AppendQueryDetails, and two item codes are
                    // also excluded.
                    if ((formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598156704))) != 46) && (itemCodes[index] != StringTable.Get(-598180484)) && (itemCodes[index] != StringTable.Get(-598194769)))
                    {
                        if (formatter.ParseIntOrZero(itemQueries[index].FieldGet(StringTable.Get(-598164755))) > 0)
                        {
                            // As in AppendQueryDetails, a row starts only if at least one of the
                            // three reference records exists.
                            firstIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598198743)));
                            secondIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598178670)));
                            recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598178641)));
                            if ((recordIndex >= 0) || (firstIndex >= 0) || (secondIndex >= 0))
                            {
                                rowNumber++;
                                string rowKey = string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), string.Empty);
                                FillRowFields(rowKey, rowFields, itemQueries[index], firstField, secondField, formatter.FormatFixed(rowNumber, 0));
                                if (itemCodes[index] != StringTable.Get(-598194769))
                                {
                                    // These two cell keys use their own formats that take only the
                                    // padded row number.
                                    rowKey = string.Format(StringTable.Get(-598179213), formatter.PadNumber(rowNumber, 4));
                                    ApplyRowOperation(rowFields, rowKey, targetColumn, StringTable.Get(-598194948));
                                    rowKey = string.Format(StringTable.Get(-598179326), formatter.PadNumber(rowNumber, 4));
                                    recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598156770)));
                                    // The flag cell gets the first value when the record under
                                    // this suffix exists and the second value when it does not, so
                                    // it is always written.
                                    ApplyRowOperation(rowFields, rowKey, targetColumn, recordIndex >= 0 ? StringTable.Get(-598180542) : StringTable.Get(-598201720));
                                    recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598179307)));
                                    // Each of the following six lookups writes one numeric cell
                                    // only when its record exists; a missing record leaves that
                                    // cell unwritten.
                                    if (recordIndex >= 0)
                                    {
                                        ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179282)), targetColumn, records[recordIndex].GetMinimum(), false);
                                    }

                                    recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598179268)));
                                    if (recordIndex >= 0)
                                    {
                                        ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179127)), targetColumn, records[recordIndex].GetMinimum(), false);
                                    }

                                    // The two total records that qualified the item are fetched
                                    // again here to write their minimums.
                                    recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598170198)));
                                    if (recordIndex >= 0)
                                    {
                                        ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179129)), targetColumn, records[recordIndex].GetMinimum(), false);
                                    }

                                    recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598170192)));
                                    if (recordIndex >= 0)
                                    {
                                        ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179115)), targetColumn, records[recordIndex].GetMinimum(), false);
                                    }

                                    recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598179101)));
                                    if (recordIndex >= 0)
                                    {
                                        ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179076)), targetColumn, records[recordIndex].GetMinimum(), false);
                                    }

                                    recordIndex = FindSortedIndex(records, string.Format(keyFormat, groupCode, code, subCode, itemKeys[index], StringTable.Get(-598194745)));
                                    if (recordIndex >= 0)
                                    {
                                        ApplyNumericOperation(rowFields, string.Format(rowFormat, formatter.PadNumber(rowNumber, 4), StringTable.Get(-598179190)), targetColumn, records[recordIndex].GetMinimum(), false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
