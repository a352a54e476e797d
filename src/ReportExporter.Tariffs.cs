/*
 * Builds numbered report rows and running summary entries from measurement records for up to four
 * items of a section and group. AppendConsumptionRows, AppendTariffRows and AppendLimitRows share
 * one pattern. Each walks the first four slots of the parallel arrays itemTypes, itemCodes and
 * items. It builds record keys with keyFormat from prefix, sectionCode, groupCode, the item code
 * and a suffix, and looks each key up with FindSortedIndex, where a negative result means no
 * record. Found values go through ApplyNumericOperation and ApplyRowOperation into per-row entries
 * of rows and fixed entries of summary. AppendLimitRows also reads a limit per item with a
 * database query run through the shared connection inside the caller's transaction.
 */
using Shared;

using System;
using System.Collections.Generic;


public sealed partial class ReportExporter
{

    #region Private Methods
#pragma warning disable IDE0060 // Odebrat nepoužitý parametr
    /// <summary>
    /// Emits one row for each qualifying item among the four slots and fills that row's fields from
    /// the item's records. Values from several records are combined here, for example summed
    /// deductions, a net amount, and a limit capped by an available amount. A few of these values
    /// are also applied to fixed summary entries. Each of itemTypes, itemCodes and items must hold
    /// at least four entries, because the loop indexes 0 to 3 without checking their lengths.
    /// </summary>
    private void AppendConsumptionRows(DbTransaction transaction, List<ProfileInfo> summary, List<ProfileInfo> rows, List<MeasurementRecord> records, string sectionCode, string groupCode, MyQuery header, string prefix, string valueColumn, string summaryColumn, string altColumn, string rowColumn, string orderColumn, DateTime dateFrom, DateTime dateTo, string[] itemTypes, string[] itemCodes, string keyFormat, MyQuery[] items, double factor)
    {
        // c always holds the result of the most recent lookup and is reused throughout, so every
        // `0 <= c` test and every records[c] read refers to whichever lookup ran just before it.
        int c, d;
        // Counts the rows actually emitted, so row numbers stay consecutive even when slots are
        // skipped. For example, if slots 0 and 2 qualify, they become rows 1 and 2.
        int index = 0;

        // The loop bound is fixed at four, so any array entries beyond index 3 are never read.
        for (d = 0; d < 4; d++)
        {
            // A slot is skipped entirely when its type is empty, when one item field parses to 46
            // through formatter.ParseIntOrZero, or when that same field equals a given constant.
            if (itemTypes[d] != String.Empty &&
                formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598156704))) != 46 &&
                items[d].FieldGet(StringTable.akd(-598156704)) != StringTable.akd(-598177621))
            {
                // Format with two placeholders: the padded row number and a field suffix.
                // Formatting it with an empty suffix gives the row's base key, which FillRowFields
                // receives.
                string rowFormat = StringTable.akd(-598179176);
                int otherIndex;
                double total;
                double deduction;
                int advanceIndex;
                double limit;
                int remainderIndex;
                string rowKey;

                // Reset for every slot, so a mark found for one item never carries over to the
                // next.
                bool isMarked = false;

                // This is the full branch. It requires a type outside two excluded values, a
                // second item field that parses to a positive number, and a third field that
                // parses to neither 8 nor 7. Slots that fail this test can still reach the else-if
                // branch at the bottom.
                if (itemTypes[d] != StringTable.akd(-598180484) && itemTypes[d] != StringTable.akd(-598194769) &&
                    formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598164755))) > 0 &&
                    formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598156736))) != 8 &&
                    formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598156736))) != 7)
                {
                    // These three lookups only decide whether the item has any of the three
                    // records; a row is emitted only if at least one of them exists. Their results
                    // are looked up again further down before use.
                    otherIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598198743) }));
                    advanceIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598178670) }));
                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157275) }));

                    if (c >= 0 || otherIndex >= 0 || advanceIndex >= 0)
                    {
                        index++;
                        // The row number passes through formatter.PadNumber with width 4, and that
                        // padded form appears in every key of this row, so all of the row's fields
                        // share one prefix.
                        rowKey = string.Format(rowFormat, formatter.PadNumber(index, 4), string.Empty);
                        // Called once per emitted row, before any of the row's fields are written,
                        // with the row number formatted by FormatFixed with zero decimals as the
                        // order value.
                        FillRowFields(rowKey, rows, items[d], rowColumn, orderColumn, formatter.FormatFixed(index, 0));

                        if (itemTypes[d] != StringTable.akd(-598194769))
                        {
                            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598156770) }));
                            // isMarked records whether the marker record exists. It later gates
                            // the detailed breakdown, together with the positive-value check.
                            isMarked = 0 <= c;
                            // Uses a second format that takes only the row number, and writes one
                            // of two constant strings depending on whether the marker record was
                            // found.
                            ApplyRowOperation(rows, string.Format(StringTable.akd(-598179159), formatter.PadNumber(index, 4)), valueColumn, 0 <= c ? StringTable.akd(-598180542) : StringTable.akd(-598201720));

                            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598178670) }));
                            if (0 <= c)
                            {
                                // The same value goes to this row's field and to a fixed summary
                                // entry that does not depend on the row, so every emitted row
                                // applies its value to that one summary entry.
                                ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179144)), valueColumn, records[c].GetMinimum(), false);
                                ApplyNumericOperation(summary, StringTable.akd(-598179146), summaryColumn, records[c].GetMinimum(), false);
                            }

                            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598198743) }));
                            if (0 <= c)
                            {
                                // total starts at zero for each item, so a record missing below
                                // simply adds nothing.
                                total = 0;
                                // Tests membership in a separator-delimited list by wrapping the
                                // field value in the separator on both sides. This keeps a short
                                // value from matching inside a longer entry. The branch is also
                                // taken when a different field equals a specific constant.
                                if (StringTable.akd(-598178863).Contains(string.Concat(StringTable.akd(-598177987), items[d].FieldGet(StringTable.akd(-598156736)), StringTable.akd(-598177987))) ||
                                    items[d].FieldGet(StringTable.akd(-598156704)) == StringTable.akd(-598179494))
                                {
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179499)), valueColumn, records[c].GetMinimum(), false);
                                    int secondExtra, thirdExtra;
                                    // Sums up to three optional records. For example, values 10
                                    // and 5 with the middle record absent give total 15.
                                    int firstExtra = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598198750) }));
                                    if (0 <= firstExtra) { total += records[firstExtra].GetMinimum(); }
                                    secondExtra = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598176121) }));
                                    if (0 <= secondExtra) { total += records[secondExtra].GetMinimum(); }
                                    thirdExtra = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179485) }));
                                    if (0 <= thirdExtra) { total += records[thirdExtra].GetMinimum(); }
                                    // The sum is written twice: to one field in valueColumn and to
                                    // the field written just above, this time in altColumn.
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179460)), valueColumn, total, false);
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179499)), altColumn, total, false);
                                }
                                else
                                {
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179574)), valueColumn, records[c].GetMinimum(), false);
                                }
                            }

                            // Everything from here up to the else-if depends on this record
                            // existing with a positive value.
                            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194745) }));
                            // If this test fails, c still holds this lookup's result. The else-if
                            // below therefore runs when the record exists but its value is zero or
                            // negative.
                            if (0 <= c && 0 < records[c].GetMinimum())
                            {
                                c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598198743) }));
                                if (0 <= c) { ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179499)), valueColumn, records[c].GetMinimum(), false); }

                                // Reuses otherIndex as a plain existence check for another record.
                                // It is reassigned to a different key immediately inside the
                                // block.
                                otherIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179560) }));
                                // The non-short-circuit & evaluates both operands, but neither has
                                // side effects, so the result is the same as with &&.
                                if (otherIndex >= 0 & isMarked)
                                {
                                    otherIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179307) }));
                                    if (0 <= otherIndex) { ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179563)), valueColumn, records[otherIndex].GetMinimum(), false); }

                                    // If this record is found and the flag field equals the
                                    // constant, a further record's value is also written into the
                                    // field that the next step targets again.
                                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179268) }));
                                    if (0 <= c)
                                    {
                                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179549)), valueColumn, records[c].GetMinimum(), false);
                                        if (items[d].FieldGet(StringTable.akd(-598179535)) == StringTable.akd(-598180542))
                                        {
                                            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157229) }));
                                            if (0 <= c) { ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179377)), valueColumn, records[c].GetMinimum(), false); }
                                        }
                                    }

                                    // Looks up the same key again because c may have been
                                    // overwritten by the nested lookup above. This c also supplies
                                    // the comment written further down.
                                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179268) }));
                                    if (0 <= c)
                                    {
                                        if (items[d].FieldGet(StringTable.akd(-598179535)) == StringTable.akd(-598180542))
                                        {
                                            // limit falls back to 0 when its record is absent, so
                                            // the capped value becomes 0 unless available is
                                            // negative.
                                            otherIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157229) }));
                                            if (0 <= otherIndex) { limit = records[otherIndex].GetMinimum(); } else { limit = 0; }
                                            double available = records[c].GetMinimum();
                                            // Scales the limit by factor and then takes the
                                            // smaller of it and the available amount. For example,
                                            // limit 400 with factor 0.5 gives 200; with available
                                            // 150, the value written is 150.
                                            limit *= factor;
                                            double capped;
                                            if (limit > available) { capped = available; } else { capped = limit; }

                                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179377)), valueColumn, capped, false);
                                        }
                                        else
                                        {
                                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179377)), valueColumn, records[c].GetMinimum(), false);
                                        }
                                    }

                                    // Positive values are written normally. A missing or
                                    // non-positive record writes 0 with the final flag set to
                                    // true. The summary entry still receives the raw value, or 0
                                    // when the record is absent.
                                    advanceIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179101) }));
                                    if (0 <= advanceIndex && records[advanceIndex].GetMinimum() > 0)
                                    {
                                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179363)), valueColumn, records[advanceIndex].GetMinimum(), false);
                                    }
                                    else
                                    {
                                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179363)), valueColumn, 0, true);
                                    }
                                    ApplyNumericOperation(summary, StringTable.akd(-598179349), summaryColumn, 0 <= advanceIndex ? records[advanceIndex].GetMinimum() : 0, false);

                                    // Same key as the gating lookup before the marked block, so
                                    // this record is known to exist here. The conditional defaults
                                    // to 0 anyway.
                                    remainderIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194745) }));
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179329)), valueColumn, 0 <= remainderIndex ? records[remainderIndex].GetMinimum() : 0, false);

                                    // c here comes from the lookup done before the flag-dependent
                                    // write, so the comment comes from that record, or is an empty
                                    // string if it is absent.
                                    ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179443)), valueColumn, 0 <= c ? records[c].GetComment() : String.Empty);

                                    // The remainder is added to the summary only for items whose
                                    // field does not parse to 46 and whose value, wrapped in the
                                    // separator, is not in the listed set.
                                    if (formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598156704))) != 46 && !StringTable.akd(-598179429).Contains(string.Concat(StringTable.akd(-598177987), items[d].FieldGet(StringTable.akd(-598156704)), StringTable.akd(-598177987))))
                                    {
                                        ApplyNumericOperation(summary, StringTable.akd(-598179264), summaryColumn, 0 <= remainderIndex ? records[remainderIndex].GetMinimum() : 0, false);
                                    }
                                }
                                else if (0 <= c)
                                {
                                    // Fallback when the gating record exists with a non-positive
                                    // value: its value is written with the flag set and its
                                    // comment goes onto the row.
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179329)), valueColumn, records[c].GetMinimum(), true);
                                    ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179443)), valueColumn, records[c].GetComment());

                                    if (formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598156704))) != 46 && !StringTable.akd(-598179429).Contains(string.Concat(StringTable.akd(-598177987), items[d].FieldGet(StringTable.akd(-598156704)), StringTable.akd(-598177987))))
                                    {
                                        ApplyNumericOperation(summary, StringTable.akd(-598179264), summaryColumn, records[c].GetMinimum(), false);
                                    }
                                }
                            }

                            // Deduction block: it runs only when this record exists, and c is
                            // reused for every lookup inside it.
                            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157275) }));
                            if (0 <= c)
                            {
                                deduction = 0;
                                // Same delimited-list membership test as above. For listed items
                                // the raw value is written as is, without any deduction.
                                if (!StringTable.akd(-598179399).Contains(string.Concat(StringTable.akd(-598177987), items[d].FieldGet(StringTable.akd(-598156736)), StringTable.akd(-598177987))))
                                {
                                    int secondPart, thirdPart;
                                    // deduction sums the same three optional records used for
                                    // total. For example, with 100 as this record's value and
                                    // parts 20 and 5, the deduction field gets 25 and the net
                                    // field gets 75.
                                    int firstPart = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598198750) }));
                                    if (0 <= firstPart) { deduction += records[firstPart].GetMinimum(); }
                                    secondPart = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598176121) }));
                                    if (0 <= secondPart) { deduction += records[secondPart].GetMinimum(); }
                                    thirdPart = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179485) }));
                                    if (0 <= thirdPart) { deduction += records[thirdPart].GetMinimum(); }
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179761)), valueColumn, deduction, false);
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179747)), valueColumn, records[c].GetMinimum() - deduction, false);
                                }
                                else
                                {
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179733)), valueColumn, records[c].GetMinimum(), false);
                                }

                                // Prefers the first key and falls back to the second only when the
                                // first is absent. Both write the same two row fields.
                                c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157250) }));
                                if (c >= 0)
                                {
                                    ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179719)), valueColumn, records[c].GetComment());
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179721)), valueColumn, records[c].GetMinimum(), false);
                                }
                                else
                                {
                                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194736) }));
                                    if (c >= 0)
                                    {
                                        ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179719)), valueColumn, records[c].GetComment());
                                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179721)), valueColumn, records[c].GetMinimum(), false);
                                    }
                                }

                                c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179307) }));
                                if (0 <= c) { ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179563)), valueColumn, records[c].GetMinimum(), false); }

                                c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157085) }));
                                if (0 <= c) { ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179835)), valueColumn, records[c].GetMinimum(), false); }

                                c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179268) }));
                                if (0 <= c)
                                {
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179549)), valueColumn, records[c].GetMinimum(), false);
                                    // The same value is written to two fields, the second of which
                                    // is the field the advance step also targets.
                                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179363)), valueColumn, records[c].GetMinimum(), false);
                                    if (items[d].FieldGet(StringTable.akd(-598179535)) == StringTable.akd(-598180542))
                                    {
                                        otherIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157229) }));
                                        if (0 <= otherIndex)
                                        {
                                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179377)), valueColumn, records[otherIndex].GetMinimum(), false);
                                        }
                                    }
                                }

                                c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194736) }));
                                if (0 <= c) { ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179821)), valueColumn, records[c].GetMinimum(), false); }
                            }
                        }

                        // When the record is absent, both fields are written as 0 with the flag
                        // set, so every emitted row has them.
                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179807) }));
                        if (0 <= c)
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179782)), valueColumn, records[c].GetMinimum(), false);
                            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598179640) }));
                            if (0 <= c)
                            {
                                ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179643)), valueColumn, records[c].GetComment());
                                ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179629)), valueColumn, records[c].GetMinimum(), false);
                            }
                        }
                        else
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179782)), valueColumn, 0, true);
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179629)), valueColumn, 0, true);
                        }

                        // Runs last, after every write to that field. It is limited to items that
                        // have the deduction record.
                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157275) }));
                        if (0 <= c) { ClearZeroValue(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179363))); }
                    }
                }
                else if (itemTypes[d] != StringTable.akd(-598194769) && header.FieldGet(StringTable.akd(-598156736)) != StringTable.akd(-598183884))
                {
                    index++;
                    rowKey = string.Format(rowFormat, formatter.PadNumber(index, 4), string.Empty);
                    FillRowFields(rowKey, rows, items[d], rowColumn, orderColumn, formatter.FormatFixed(index, 0));

                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598156770) }));
                    // isMarked is set here for consistency with the full branch, but only the
                    // written flag uses the lookup.
                    isMarked = 0 <= c;
                    ApplyRowOperation(rows, string.Format(StringTable.akd(-598179159), formatter.PadNumber(index, 4)), valueColumn, 0 <= c ? StringTable.akd(-598180542) : StringTable.akd(-598201720));

                    // Writes four fields as 0 with the flag set, so these rows carry the same
                    // value fields as rows from the full branch.
                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179747)), valueColumn, 0, true);
                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179721)), valueColumn, 0, true);
                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179782)), valueColumn, 0, true);
                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179629)), valueColumn, 0, true);
                }
            }
        }
    }
#pragma warning restore IDE0060 // Odebrat nepoužitý parametr

#pragma warning disable IDE0060 // Odebrat nepoužitý parametr
    /// <summary>
    /// Emits one row for each slot whose type is non-empty, whose field does not parse to 46, and
    /// whose selector field equals a fixed constant. The row uses its own row format and its own
    /// numbering starting at 1. A flag field on the item picks one of two sets of field keys. Some
    /// record values are also applied to fixed summary entries, and which entries depends on the
    /// branch taken.
    /// </summary>
    private void AppendTariffRows(DbTransaction transaction, List<ProfileInfo> summary, List<ProfileInfo> rows, List<MeasurementRecord> records, string sectionCode, string groupCode, MyQuery header, string prefix, string valueColumn, string summaryColumn, string altColumn, string rowColumn, string orderColumn, DateTime dateFrom, DateTime dateTo, string[] itemTypes, string[] itemCodes, string keyFormat, MyQuery[] items)
    {
        int c, d;
        int index = 0;

        // Indexes slots 0 to 3, so the arrays need at least four entries.
        for (d = 0; d < 4; d++)
        {
            if (itemTypes[d] != String.Empty && formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598156704))) != 46 && items[d].FieldGet(StringTable.akd(-598179615)) == StringTable.akd(-598194769))
            {
                // index is incremented before the key is built, so the first emitted row is number
                // 1.
                index++;
                string rowFormat = StringTable.akd(-598179585);
                string rowKey = string.Format(rowFormat, formatter.PadNumber(index, 4), string.Empty);
                FillRowFields(rowKey, rows, items[d], rowColumn, orderColumn, formatter.FormatFixed(index, 0));

                // Every row gets the same constant in this field, whatever branch follows.
                ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598178035)), valueColumn, StringTable.akd(-598194948));

                // The first flag chooses between the two field layouts. Inside it, a second flag
                // only adds one constant text field.
                if (items[d].FieldGet(StringTable.akd(-598179700)) == StringTable.akd(-598180542))
                {
                    if (items[d].FieldGet(StringTable.akd(-598195122)) == StringTable.akd(-598180542))
                    {
                        ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179686)), valueColumn, StringTable.akd(-598163151));
                    }

                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194852) }));
                    if (0 <= c)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179690)), valueColumn, records[c].GetMinimum(), false);
                    }

                    // This value is applied both to the row and to a fixed summary entry.
                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194742) }));
                    if (0 <= c)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598179676)), valueColumn, records[c].GetMinimum(), false);
                        ApplyNumericOperation(summary, StringTable.akd(-598179662), summaryColumn, records[c].GetMinimum(), false);
                    }
                }
                else
                {
                    ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598177935)), valueColumn, StringTable.akd(-598163151));

                    // The second record is written only when the first exists, because its lookup
                    // sits inside the first one's check.
                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598171834) }));
                    if (0 <= c)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171821)), valueColumn, records[c].GetMinimum(), false);
                        ApplyNumericOperation(summary, StringTable.akd(-598171807), summaryColumn, records[c].GetMinimum(), false);

                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194852) }));
                        if (0 <= c)
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171787)), valueColumn, records[c].GetMinimum(), false);
                        }
                    }

                    // A third flag picks which row fields and summary entry receive the same two
                    // record values.
                    if (items[d].FieldGet(StringTable.akd(-598171901)) == StringTable.akd(-598180542))
                    {
                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194852) }));
                        if (0 <= c)
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171887)), valueColumn, records[c].GetMinimum(), false);
                        }

                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194742) }));
                        if (0 <= c)
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171857)), valueColumn, records[c].GetMinimum(), false);
                            ApplyNumericOperation(summary, StringTable.akd(-598171843), summaryColumn, records[c].GetMinimum(), false);
                        }
                    }
                    else
                    {
                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194852) }));
                        if (0 <= c)
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171711)), valueColumn, records[c].GetMinimum(), false);
                        }

                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598194742) }));
                        if (0 <= c)
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171681)), valueColumn, records[c].GetMinimum(), false);
                            ApplyNumericOperation(summary, StringTable.akd(-598171667), summaryColumn, records[c].GetMinimum(), false);
                        }

                        // This third record only exists in this layout; when it is present it also
                        // goes to its own summary entry.
                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598171663) }));
                        if (0 <= c)
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171766)), valueColumn, records[c].GetMinimum(), false);
                            ApplyNumericOperation(summary, StringTable.akd(-598171752), summaryColumn, records[c].GetMinimum(), false);
                        }
                    }
                }
            }
        }
    }
#pragma warning restore IDE0060 // Odebrat nepoužitý parametr

#pragma warning disable IDE0060 // Odebrat nepoužitý parametr
    /// <summary>
    /// Emits one row for each slot whose gating record exists, whose field does not parse to 46,
    /// and whose code field parses to a non-zero number. The first two characters of that code
    /// decide the layout. One kind gets fixed percentage shares. Every other kind queries
    /// limitQuery for a limit and caps amounts by it. Percent is a percentage, so values are
    /// multiplied by percent and divided by 100.
    /// </summary>
    private void AppendLimitRows(DbTransaction transaction, List<ProfileInfo> summary, List<ProfileInfo> rows, List<MeasurementRecord> records, string sectionCode, string groupCode, MyQuery header, string prefix, string valueColumn, string summaryColumn, string altColumn, string rowColumn, string orderColumn, DateTime dateFrom, DateTime dateTo, string[] itemTypes, string[] itemCodes, string keyFormat, MyQuery[] items, string limitQuery, double percent)
    {
        int c, d;
        int index = 0;
        string rowFormat;
        double amount;
        // kind is overwritten for each emitted row and stays at its last value across skipped
        // slots. It is read only inside the emitting branch.
        string kind = String.Empty;
        double limit;
        double rest;
        // Created once and cleared for each item, so each query receives only the current item's
        // parameter.
        List<QueryParameter> parameters = new List<QueryParameter>();
        MyQuery query;
        // totalIndex, usedIndex and paidIndex are only used for the remainder calculation at the
        // end.
        int totalIndex;
        int usedIndex;
        int paidIndex;

        for (d = 0; d < 4; d++)
        {
            // The gating lookup runs for every slot before the condition is evaluated, so
            // itemCodes[d] must exist even for slots whose type is empty.
            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157046) }));

            if (itemTypes[d] != String.Empty && c >= 0 && formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598156704))) != 46 && formatter.ParseIntOrZero(items[d].FieldGet(StringTable.akd(-598156952))) != 0)
            {
                // Takes the first two characters of the code field, so that field must be at least
                // two characters long whenever it parses to a non-zero number.
                kind = items[d].FieldGet(StringTable.akd(-598156952)).Substring(0, 2);

                index++;
                rowFormat = StringTable.akd(-598171732);
                string rowKey = string.Format(rowFormat, formatter.PadNumber(index, 4), string.Empty);
                FillRowFields(rowKey, rows, items[d], rowColumn, orderColumn, formatter.FormatFixed(index, 0));
                // The kind itself is written into the row.
                ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598178035)), valueColumn, kind);

                if (kind == StringTable.akd(-598201129))
                {
                    // A date whose Year is 1 is the DateTime default, and it is written as an
                    // empty string instead of a formatted date.
                    ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171715)), valueColumn, items[d].FieldGetDate(StringTable.akd(-598200361)).Year != 1 ? formatter.FormatDateDotted(items[d].FieldGetDate(StringTable.akd(-598200361))) : string.Empty);
                    ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172085)), valueColumn, items[d].FieldGetDate(StringTable.akd(-598200347)).Year != 1 ? formatter.FormatDateDotted(items[d].FieldGetDate(StringTable.akd(-598200347))) : string.Empty);

                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598156633) }));
                    if (c >= 0)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172071)), valueColumn, records[c].GetMinimum(), false);
                        // This share is the value times percent over 100. For example, 2000 with
                        // percent 15 gives 300.
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172073)), valueColumn, records[c].GetMinimum() / 100 * percent, false);
                    }

                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598172059) }));
                    if (c >= 0)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172034)), valueColumn, records[c].GetMinimum(), false);

                        // Same key as the gating lookup, so this record normally exists. The else
                        // branch only writes another record's value into the same field.
                        c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157046) }));
                        if (c >= 0)
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172148)), valueColumn, records[c].GetMinimum(), false);
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172134)), valueColumn, records[c].GetMinimum(), false);
                            // Half the percentage share. For example, 2000 with percent 15 gives
                            // 2000 / 100 / 2 * 15 = 150. The same amount also goes to a fixed
                            // summary entry.
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172120)), valueColumn, records[c].GetMinimum() / 100 / 2 * percent, false);
                            ApplyNumericOperation(summary, StringTable.akd(-598172122), summaryColumn, records[c].GetMinimum() / 100 / 2 * percent, false);
                        }
                        else
                        {
                            c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598156633) }));
                            if (c >= 0)
                            {
                                ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172148)), valueColumn, records[c].GetMinimum(), false);
                            }
                        }
                    }

                    // Reads back three entries written to rows above, using the FindSortedIndex
                    // overload on the row list, and parses them invariantly. The remaining amount
                    // is the first minus the other two. For example, 300 - 100 - 150 gives 50.
                    amount = formatter.ParseDoubleInvariant(FindSortedIndex(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172073))));
                    amount -= formatter.ParseDoubleInvariant(FindSortedIndex(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172034))));
                    amount -= formatter.ParseDoubleInvariant(FindSortedIndex(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172120))));
                    ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171958)), valueColumn, amount, true);
                }
                else
                {
                    // limit stays 0 when the query reports no success. Every comparison below then
                    // picks 0 as the cap.
                    limit = 0;
                    parameters.Clear();
                    QueryParameter parameter = new QueryParameter();
                    parameter.Name = StringTable.akd(-598171944);
                    parameter.Value = items[d].FieldGet(StringTable.akd(-598156952));
                    parameters.Add(parameter);

                    // Runs limitQuery in the caller's transaction with the item's code field as
                    // its only parameter. The query is freed right after its single value is read.
                    query = connection.AddQuery(limitQuery, parameters, true, transaction);

                    if (query.Status) { limit = query.FieldGetDouble(StringTable.akd(-598171946)); }
                    query.FreeQuery();

                    ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171932)), valueColumn, items[d].FieldGetDate(StringTable.akd(-598200361)).Year != 1 ? formatter.FormatDateDotted(items[d].FieldGetDate(StringTable.akd(-598200361))) : string.Empty);
                    ApplyRowOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171918)), valueColumn, items[d].FieldGetDate(StringTable.akd(-598200347)).Year != 1 ? formatter.FormatDateDotted(items[d].FieldGetDate(StringTable.akd(-598200347))) : string.Empty);

                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598156633) }));
                    if (c >= 0)
                    {
                        // Caps the limit by this record's value, so later comparisons never allow
                        // more than this record holds.
                        if (limit > records[c].GetMinimum())
                        {
                            limit = records[c].GetMinimum();
                        }
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172032)), valueColumn, records[c].GetMinimum(), false);
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172002)), valueColumn, records[c].GetMinimum() / 100 * percent, false);
                    }

                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157013) }));
                    if (c >= 0)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171988)), valueColumn, records[c].GetMinimum(), false);
                        // Converts the value back to a base amount by multiplying by 100 and
                        // dividing by percent, then takes the smaller of that and the limit. For
                        // example, 300 with percent 15 gives 2000, so with limit 1500 the amount
                        // is 1500.
                        if (limit < records[c].GetMinimum() * 100 / percent)
                        {
                            amount = limit;
                        }
                        else
                        {
                            amount = records[c].GetMinimum() * 100 / percent;
                        }
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598171974)), valueColumn, amount, false);
                    }

                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598172059) }));
                    if (c >= 0)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172344)), valueColumn, records[c].GetMinimum(), false);
                        // Same conversion at half the percentage. For example, 150 with percent 15
                        // gives 150 * 100 / 7.5 = 2000, which is then capped by the limit.
                        if (limit < records[c].GetMinimum() * 100 / (percent / 2))
                        {
                            amount = limit;
                        }
                        else
                        {
                            amount = records[c].GetMinimum() * 100 / (percent / 2);
                        }
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172346)), valueColumn, amount, false);
                    }

                    // This value goes to the row and then to the summary entry that matches the
                    // kind. A kind that matches none of the five constants adds nothing to the
                    // summary.
                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598172059) }));
                    if (c >= 0)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172332)), valueColumn, records[c].GetMinimum(), false);

                        if (kind == StringTable.akd(-598172318))
                        {
                            ApplyNumericOperation(summary, StringTable.akd(-598172291), summaryColumn, records[c].GetMinimum(), false);
                        }
                        else if (kind == StringTable.akd(-598172415))
                        {
                            ApplyNumericOperation(summary, StringTable.akd(-598172392), summaryColumn, records[c].GetMinimum(), false);
                        }
                        else if (kind == StringTable.akd(-598172372))
                        {
                            ApplyNumericOperation(summary, StringTable.akd(-598172377), summaryColumn, records[c].GetMinimum(), false);
                        }
                        else if (kind == StringTable.akd(-598172213))
                        {
                            ApplyNumericOperation(summary, StringTable.akd(-598172222), summaryColumn, records[c].GetMinimum(), false);
                        }
                        else if (kind == StringTable.akd(-598201099))
                        {
                            ApplyNumericOperation(summary, StringTable.akd(-598172202), summaryColumn, records[c].GetMinimum(), false);
                        }
                    }

                    // When this record exists, its value and its percentage share are written. For
                    // example, 2000 with percent 15 gives 300.
                    c = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598172166) }));
                    if (c >= 0)
                    {
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172169)), valueColumn, records[c].GetMinimum(), true);
                        ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172283)), valueColumn, records[c].GetMinimum() * percent / 100, true);
                    }
                    else
                    {
                        // Otherwise the remainder is the total minus the used and paid records,
                        // with absent records counting as 0. For example, 1000 - 300 - 200 gives
                        // 500. Without a total record, 0 is written.
                        totalIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598177103) }));
                        usedIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598157013) }));
                        paidIndex = FindSortedIndex(records, string.Format(keyFormat, new object[] { prefix, sectionCode, groupCode, itemCodes[d], StringTable.akd(-598172059) }));
                        if (totalIndex >= 0)
                        {
                            rest = records[totalIndex].GetMinimum();
                            if (usedIndex >= 0) { rest -= records[usedIndex].GetMinimum(); }
                            if (paidIndex >= 0) { rest -= records[paidIndex].GetMinimum(); }
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172283)), valueColumn, rest, true);
                        }
                        else
                        {
                            ApplyNumericOperation(rows, string.Format(rowFormat, formatter.PadNumber(index, 4), StringTable.akd(-598172283)), valueColumn, 0, true);
                        }
                    }
                }
            }
        }
    }
#pragma warning restore IDE0060 // Odebrat nepoužitý parametr
    #endregion
}
