/*
 * Builds the choice lists and single-value lookups used by the report code, mostly as lists of
 * LookupItem pairs: an Item value paired with a Desc text. Fixed lists are built in memory from
 * StringTable.akd codes, with only the Desc run through labels.Localize. Query-backed methods open
 * a Shared.MyQuery and read its current row while Status is true, moving on with Skip and
 * releasing the query with FreeQuery before they return. Several methods take an optional
 * DbTransaction and run inside it when it is not null. QueryTrimmedField can also write a value
 * back after reading it.
 */
using System;
using System.Collections.Generic;

public sealed partial class ReportBuilder {
    /// <summary>
    /// Packs a name and a string value into a QueryParameter so parameter lists can be built inside
    /// a single initializer. The value is stored as given, including null, without any check.
    /// </summary>
    private static QueryParameter NewQueryParameter(string dbName, string dbValue) {
        QueryParameter dbParameter = new QueryParameter();
        dbParameter.Name = dbName;
        dbParameter.Value = dbValue;
        return dbParameter;
    }

    /// <summary>
    /// Runs one query with three named parameters and copies sixteen double columns from the first
    /// returned row into the ref arguments. It uses the dbConnect passed in rather than the class's
    /// connection field. When no row comes back, every ref argument is set to 0, so a caller never
    /// keeps values from before the call. Any rows after the first are ignored.
    /// </summary>
    public void ReadBalances(Shared.MyConnect dbConnect, string dbFirst, string dbSecond, string dbThird, ref double db, ref double dd, ref double df, ref double dh, ref double dj, ref double dl, ref double dn, ref double dp, ref double dr, ref double dt, ref double dv, ref double dx, ref double dz, ref double dac, ref double dae, ref double dag) {
        string dbQuery = StringTable.akd(-598133584);

        List<QueryParameter> dbList = new List<QueryParameter>() {
            NewQueryParameter(StringTable.akd(-598192902), dbFirst), NewQueryParameter(StringTable.akd(-598193341), dbSecond), NewQueryParameter(StringTable.akd(-598193327), dbThird)
        };

        // The same trailing true is passed to every AddQuery call in this class.
        Shared.MyQuery db1 = dbConnect.AddQuery(dbQuery, dbList, true);
        // Status is true while the query has a current row, so here it tells whether at least one
        // row matched.
        if (db1.Status) {
            db = db1.FieldGetDouble(StringTable.akd(-598134035));
            dd = db1.FieldGetDouble(StringTable.akd(-598134019));
            df = db1.FieldGetDouble(StringTable.akd(-598134144));
            dh = db1.FieldGetDouble(StringTable.akd(-598197998));
            dj = db1.FieldGetDouble(StringTable.akd(-598134125));
            dl = db1.FieldGetDouble(StringTable.akd(-598197984));
            dn = db1.FieldGetDouble(StringTable.akd(-598197961));
            dp = db1.FieldGetDouble(StringTable.akd(-598197598));
            dr = db1.FieldGetDouble(StringTable.akd(-598149910));
            dt = db1.FieldGetDouble(StringTable.akd(-598197579));
            dv = db1.FieldGetDouble(StringTable.akd(-598134088));
            dx = db1.FieldGetDouble(StringTable.akd(-598197952));
            dz = db1.FieldGetDouble(StringTable.akd(-598197936));
            dac = db1.FieldGetDouble(StringTable.akd(-598197818));
            dae = db1.FieldGetDouble(StringTable.akd(-598197917));
            dag = db1.FieldGetDouble(StringTable.akd(-598197899));
        } else {
            // The chained assignment zeroes all sixteen outputs in one statement, so none keeps a
            // value from before the call.
            db = dd = df = dh = dj = dl = dn = dp = dr = dt = dv = dx = dz = dac = dae = dag = 0;
        }

        // Runs on both branches, so the query is released whether or not a row was found.
        db1.FreeQuery();
    }

    /// <summary>
    /// Two fixed entries. Several lists here reuse the same Item codes, for example akd(-598183900)
    /// and akd(-598194948), with different Desc keys, so one stored value can show different text
    /// depending on the list that offers it.
    /// </summary>
    public List<LookupItem> BuildPairOptions() => new List<LookupItem> {
        new LookupItem() { Item= StringTable.akd(-598183900), Desc=labels.Localize(StringTable.akd(-598149549)) },
        new LookupItem() { Item= StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598150107)) },
    };

    /// <summary>
    /// Four fixed entries in a set order; callers that bind by position depend on that order.
    /// </summary>
    public List<LookupItem> BuildQuadOptions() => new List<LookupItem> {
        new LookupItem() { Item= StringTable.akd(-598183900), Desc=labels.Localize(StringTable.akd(-598134455)) },
        new LookupItem() { Item= StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598134436)) },
        new LookupItem() { Item= StringTable.akd(-598183876), Desc=labels.Localize(StringTable.akd(-598134429)) },
        new LookupItem() { Item= StringTable.akd(-598188449), Desc=labels.Localize(StringTable.akd(-598134410)) }
    };

    /// <summary>
    /// Runs a query with no parameters and turns each returned row into one item, in the order the
    /// rows arrive, taking Item from one column and Desc from another. No rows gives an empty list,
    /// not null.
    /// </summary>
    public List<LookupItem> ReadItemsFromQuery()
    {
        List<LookupItem> dbList = new List<LookupItem>();
        Shared.MyQuery db1;

        // The query is created and released inside this method, so the list holds only copied
        // strings once it returns.
        db1 = connection.AddQuery(StringTable.akd(-598134499), new List<QueryParameter>(), true);
        while (db1.Status)
        {
            dbList.Add(new LookupItem { Item = db1.FieldGet(StringTable.akd(-598203769)), Desc = db1.FieldGet(StringTable.akd(-598180097)) });
            db1.Skip();
        }

        db1.FreeQuery();
        return dbList;
    }

    /// <summary>
    /// Returns a fixed first entry, then one entry per query row. Each row's Item is a running
    /// number and its Desc holds two column values lined up in columns. The first entry's Item
    /// comes from StringTable and is not part of the numbering.
    /// </summary>
    public List<LookupItem> ReadNumberedReport()
    {
        int dbMyInt = 0;
        List<LookupItem> dbList = new List<LookupItem>();

        dbList.Add(new LookupItem { Item = StringTable.akd(-598195545), Desc = labels.Localize(StringTable.akd(-598134386)) });

        // The only parameter's value comes from SaveEntry called with one key and three nulls,
        // evaluated once before the query runs.
        Shared.MyQuery db1 = connection.AddQuery(StringTable.akd(-598134379), new List<QueryParameter> {
            NewQueryParameter(StringTable.akd(-598196090), SaveEntry(StringTable.akd(-598187662), null, null, null))
        }, true);

        while (db1.Status) {
            // The counter is incremented before use, so rows are numbered from 1. The first row
            // passes 1 and the third passes 3 to formatter.PadNumber with width 3.
            dbMyInt++;
            // PadRight(26) fills the first column with spaces up to 26 characters so the separator
            // and second column line up. A 10-character value gets 16 spaces. A value longer than
            // 26 characters is not cut, and it pushes the second column to the right.
            dbList.Add(new LookupItem {
                Item = formatter.PadNumber(dbMyInt, 3),
                Desc = db1.FieldGet(StringTable.akd(-598196062)).PadRight(26, ' ') + StringTable.akd(-598194988) + db1.FieldGet(StringTable.akd(-598188226))
            });
            db1.Skip();
        }
        db1.FreeQuery();

        return dbList;
    }

    /// <summary>
    /// Runs a query with no parameters and builds one item per row. Item joins two column values
    /// with no separator and Desc comes from a third column.
    /// </summary>
    public List<LookupItem> ReadConcatenatedItems() {
        Shared.MyQuery db1;
        List<LookupItem> dbList = new List<LookupItem>();

        db1 = connection.AddQuery(StringTable.akd(-598134754), new List<QueryParameter>(), true);
        while (db1.Status) {
            // Because there is no separator, different column pairs can give the same Item. For
            // example, "A1" + "02" and "A10" + "2" both give "A102".
            dbList.Add(new LookupItem {
                Item = db1.FieldGet(StringTable.akd(-598134585)) + db1.FieldGet(StringTable.akd(-598134571)),
                Desc = db1.FieldGet(StringTable.akd(-598134557))
            });
            db1.Skip();
        }

        db1.FreeQuery();
        return dbList;
    }

    /// <summary>
    /// Index 0 is an entry with both Item and Desc empty, which gives a blank choice ahead of the
    /// three coded ones.
    /// </summary>
    public List<LookupItem> BuildEmptyFirstOptions() => new List<LookupItem> {
        new LookupItem() { Item=string.Empty, Desc=string.Empty },
        new LookupItem() { Item=StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598134543)) },
        new LookupItem() { Item=StringTable.akd(-598183876), Desc=labels.Localize(StringTable.akd(-598134651)) },
        new LookupItem() { Item=StringTable.akd(-598189048), Desc=labels.Localize(StringTable.akd(-598134615)) }
    };

    /// <summary>
    /// Same layout as BuildEmptyFirstOptions, with a blank first entry and three coded entries. The
    /// last code and all Desc keys differ.
    /// </summary>
    public List<LookupItem> BuildEmptyLeadOptions() => new List<LookupItem> {
        new LookupItem() { Item=string.Empty, Desc=string.Empty },
        new LookupItem() { Item=StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598134595)) },
        new LookupItem() { Item=StringTable.akd(-598183876), Desc=labels.Localize(StringTable.akd(-598143153)) },
        new LookupItem() { Item=StringTable.akd(-598188449), Desc=labels.Localize(StringTable.akd(-598143151)) }
    };
    /// <summary>
    /// Two entries whose Item codes are not shared with the other fixed lists here.
    /// </summary>
    public List<LookupItem> BuildBinaryOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598143133), Desc=labels.Localize(StringTable.akd(-598143107)) },
        new LookupItem() { Item=StringTable.akd(-598143231), Desc=labels.Localize(StringTable.akd(-598143205)) },
    };
    /// <summary>
    /// Four fixed entries whose codes are drawn from a different set than most of the lists around
    /// it.
    /// </summary>
    public List<LookupItem> BuildFourOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598162014), Desc=labels.Localize(StringTable.akd(-598143185)) },
        new LookupItem() { Item=StringTable.akd(-598194793), Desc=labels.Localize(StringTable.akd(-598143170)) },
        new LookupItem() { Item=StringTable.akd(-598206497), Desc=labels.Localize(StringTable.akd(-598143039)) },
        new LookupItem() { Item=StringTable.akd(-598180119), Desc=labels.Localize(StringTable.akd(-598143024)) },
    };
    /// <summary>
    /// Three fixed entries, with codes shared with BuildPairOptions and BuildQuadOptions but their
    /// own Desc keys.
    /// </summary>
    public List<LookupItem> BuildThreeOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598183900), Desc=labels.Localize(StringTable.akd(-598143005)) },
        new LookupItem() { Item=StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598143092)) },
        new LookupItem() { Item=StringTable.akd(-598183876), Desc=labels.Localize(StringTable.akd(-598143063)) }
    };
    /// <summary>
    /// Two fixed entries, in the order akd(-598194948) then akd(-598183876).
    /// </summary>
    public List<LookupItem> BuildTwoOptionsAlt() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598143054)) },
        new LookupItem() { Item=StringTable.akd(-598183876), Desc=labels.Localize(StringTable.akd(-598143419)) },
    };
    /// <summary>
    /// Five fixed entries. Their order differs from BuildFiveLabelOptions even where the codes
    /// overlap.
    /// </summary>
    public List<LookupItem> BuildFiveOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598183900), Desc=labels.Localize(StringTable.akd(-598143404)) },
        new LookupItem() { Item=StringTable.akd(-598183876), Desc=labels.Localize(StringTable.akd(-598143385)) },
        new LookupItem() { Item=StringTable.akd(-598188449), Desc=labels.Localize(StringTable.akd(-598143370)) },
        new LookupItem() { Item=StringTable.akd(-598189048), Desc=labels.Localize(StringTable.akd(-598143463)) },
        new LookupItem() { Item=StringTable.akd(-598188158), Desc=labels.Localize(StringTable.akd(-598143448)) }
    };
    /// <summary>
    /// Always returns the first four entries. When dbMyBool is false, it appends five more after
    /// them, for nine in total. The extra entries always come after the first four, whatever their
    /// codes.
    /// </summary>
    public List<LookupItem> BuildChoiceOptions(bool dbMyBool)
    {
        List<LookupItem> dbList =
            new List<LookupItem>() {
                new LookupItem() { Item=StringTable.akd(-598183900), Desc=labels.Localize(StringTable.akd(-598143429)) }
            };
        dbList.Add(new LookupItem() { Item = StringTable.akd(-598183876), Desc = labels.Localize(StringTable.akd(-598143288)) });
        dbList.Add(new LookupItem() { Item = StringTable.akd(-598183884), Desc = labels.Localize(StringTable.akd(-598143271)) });
        dbList.Add(new LookupItem() { Item = StringTable.akd(-598183732), Desc = labels.Localize(StringTable.akd(-598143274)) });
        // Only the false case adds entries. Passing true gives the shorter four-item list.
        if (dbMyBool == false) {
            dbList.Add(new LookupItem() { Item = StringTable.akd(-598194948), Desc = labels.Localize(StringTable.akd(-598143257)) });
            dbList.Add(new LookupItem() { Item = StringTable.akd(-598188449), Desc = labels.Localize(StringTable.akd(-598143351)) });
            dbList.Add(new LookupItem() { Item = StringTable.akd(-598189048), Desc = labels.Localize(StringTable.akd(-598143333)) });
            dbList.Add(new LookupItem() { Item = StringTable.akd(-598188158), Desc = labels.Localize(StringTable.akd(-598143315)) });
            dbList.Add(new LookupItem() { Item = StringTable.akd(-598176771), Desc = labels.Localize(StringTable.akd(-598143297)) });
        }
        return dbList;
    }

    /// <summary>
    /// Nine fixed entries. The order differs from the nine-entry result of
    /// BuildChoiceOptions(false), and so does the first code.
    /// </summary>
    public List<LookupItem> BuildNineOptions() => new List<LookupItem> {
        new LookupItem { Item = StringTable.akd(-598193052), Desc = labels.Localize(StringTable.akd(-598143679)) },
        new LookupItem { Item = StringTable.akd(-598194948), Desc = labels.Localize(StringTable.akd(-598143664)) },
        new LookupItem { Item = StringTable.akd(-598183876), Desc = labels.Localize(StringTable.akd(-598143645)) },
        new LookupItem { Item = StringTable.akd(-598188449), Desc = labels.Localize(StringTable.akd(-598143630)) },
        new LookupItem { Item = StringTable.akd(-598189048), Desc = labels.Localize(StringTable.akd(-598143739)) },
        new LookupItem { Item = StringTable.akd(-598188158), Desc = labels.Localize(StringTable.akd(-598143724)) },
        new LookupItem { Item = StringTable.akd(-598176771), Desc = labels.Localize(StringTable.akd(-598143705)) },
        new LookupItem { Item = StringTable.akd(-598183884), Desc = labels.Localize(StringTable.akd(-598143690)) },
        new LookupItem { Item = StringTable.akd(-598183732), Desc = labels.Localize(StringTable.akd(-598143527)) },
    };

    /// <summary>
    /// Four fixed entries, each with its own Item code and its own localized Desc.
    /// </summary>
    public List<LookupItem> BuildFourLabelOptions() => new List<LookupItem> {
        new LookupItem { Item = StringTable.akd(-598143512), Desc = labels.Localize(StringTable.akd(-598143517)) },
        new LookupItem { Item = StringTable.akd(-598172372), Desc = labels.Localize(StringTable.akd(-598143502)) },
        new LookupItem { Item = StringTable.akd(-598143611), Desc = labels.Localize(StringTable.akd(-598143588)) },
        new LookupItem { Item = StringTable.akd(-598178023), Desc = labels.Localize(StringTable.akd(-598143569))}
    };

    /// <summary>
    /// Same two Item codes as BuildPairOptions but with different Desc keys, so the shown text
    /// differs.
    /// </summary>
    public List<LookupItem> BuildTwoLabelOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598183900), Desc=labels.Localize(StringTable.akd(-598143554)) },
        new LookupItem() { Item=StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598143933)) },
    };

    /// <summary>
    /// Five fixed entries that start with the same three codes as BuildQuadOptions.
    /// </summary>
    public List<LookupItem> BuildFiveLabelOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598183900), Desc=labels.Localize(StringTable.akd(-598143916)) },
        new LookupItem() { Item=StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598143900)) },
        new LookupItem() { Item=StringTable.akd(-598183876), Desc=labels.Localize(StringTable.akd(-598143884)) },
        new LookupItem() { Item=StringTable.akd(-598188449), Desc=labels.Localize(StringTable.akd(-598143996)) },
        new LookupItem() { Item=StringTable.akd(-598189048), Desc=labels.Localize(StringTable.akd(-598143980)) },
    };

    /// <summary>
    /// Four fixed entries whose codes also appear in BuildSevenOptions and in the code table of
    /// LoadTargetCollection.
    /// </summary>
    public List<LookupItem> BuildFourStatusOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598166877), Desc=labels.Localize(StringTable.akd(-598143964)) },
        new LookupItem() { Item=StringTable.akd(-598180484), Desc=labels.Localize(StringTable.akd(-598143948)) },
        new LookupItem() { Item=StringTable.akd(-598194769), Desc=labels.Localize(StringTable.akd(-598143804)) },
        new LookupItem() { Item=StringTable.akd(-598200993), Desc=labels.Localize(StringTable.akd(-598143788)) },
    };
    /// <summary>
    /// Four fixed entries. The second code, akd(-598143611), is shared with BuildFourLabelOptions.
    /// </summary>
    public List<LookupItem> BuildFourCodeOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598183900), Desc=labels.Localize(StringTable.akd(-598143772)) },
        new LookupItem() { Item=StringTable.akd(-598143611), Desc=labels.Localize(StringTable.akd(-598143753)) },
        new LookupItem() { Item=StringTable.akd(-598143866), Desc=labels.Localize(StringTable.akd(-598143855)) },
        new LookupItem() { Item=StringTable.akd(-598143840), Desc=labels.Localize(StringTable.akd(-598143813)) },
    };
    /// <summary>
    /// Two fixed entries whose codes also appear in BuildSixOptions.
    /// </summary>
    public List<LookupItem> BuildTwoCodeOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598156223), Desc=labels.Localize(StringTable.akd(-598144182)) },
        new LookupItem() { Item=StringTable.akd(-598201720), Desc=labels.Localize(StringTable.akd(-598144163)) },
    };
    /// <summary>
    /// Two fixed entries, each with its own Item code and localized Desc.
    /// </summary>
    public List<LookupItem> BuildTwoOptionsB() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598167475), Desc=labels.Localize(StringTable.akd(-598144148)) },
        new LookupItem() { Item=StringTable.akd(-598144129), Desc=labels.Localize(StringTable.akd(-598144247)) },
    };
    /// <summary>
    /// A blank entry first, then two coded entries, for three in total.
    /// </summary>
    public List<LookupItem> BuildEmptyThreeOptions() => new List<LookupItem> {
        new LookupItem() { Item=string.Empty, Desc=string.Empty },
        new LookupItem() { Item=StringTable.akd(-598206497), Desc=labels.Localize(StringTable.akd(-598206490)) },
        new LookupItem() { Item=StringTable.akd(-598180484), Desc=labels.Localize(StringTable.akd(-598206505)) }
    };
    /// <summary>
    /// Fourteen fixed entries, kept in this order. A caller that relies on their position depends
    /// on this sequence.
    /// </summary>
    public List<LookupItem> BuildFourteenOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598144232), Desc=labels.Localize(StringTable.akd(-598144238)) },
        new LookupItem() { Item=StringTable.akd(-598209575), Desc=labels.Localize(StringTable.akd(-598144223)) },
        new LookupItem() { Item=StringTable.akd(-598209584), Desc=labels.Localize(StringTable.akd(-598144196)) },
        new LookupItem() { Item=StringTable.akd(-598209557), Desc=labels.Localize(StringTable.akd(-598144053)) },
        new LookupItem() { Item=StringTable.akd(-598209566), Desc=labels.Localize(StringTable.akd(-598144058)) },
        new LookupItem() { Item=StringTable.akd(-598209539), Desc=labels.Localize(StringTable.akd(-598144043)) },
        new LookupItem() { Item=StringTable.akd(-598210330), Desc=labels.Localize(StringTable.akd(-598144032)) },
        new LookupItem() { Item=StringTable.akd(-598209545), Desc=labels.Localize(StringTable.akd(-598144001)) },
        new LookupItem() { Item=StringTable.akd(-598209638), Desc=labels.Localize(StringTable.akd(-598144118)) },
        new LookupItem() { Item=StringTable.akd(-598209644), Desc=labels.Localize(StringTable.akd(-598144103)) },
        new LookupItem() { Item=StringTable.akd(-598209618), Desc=labels.Localize(StringTable.akd(-598144108)) },
        new LookupItem() { Item=StringTable.akd(-598209608), Desc=labels.Localize(StringTable.akd(-598144093)) },
        new LookupItem() { Item=StringTable.akd(-598209614), Desc=labels.Localize(StringTable.akd(-598144066)) },
        new LookupItem() { Item=StringTable.akd(-598209664), Desc=labels.Localize(StringTable.akd(-598144435)) },
    };
    /// <summary>
    /// The first entry has an empty Item but a localized Desc. Unlike the fully blank entries
    /// elsewhere, this empty choice still shows text.
    /// </summary>
    public List<LookupItem> BuildSevenOptions() => new List<LookupItem> {
        new LookupItem() { Item=string.Empty, Desc=labels.Localize(StringTable.akd(-598144424)) },
        new LookupItem() { Item=StringTable.akd(-598180484), Desc=labels.Localize(StringTable.akd(-598144405)) },
        new LookupItem() { Item=StringTable.akd(-598166877), Desc=labels.Localize(StringTable.akd(-598144387)) },
        new LookupItem() { Item=StringTable.akd(-598200993), Desc=labels.Localize(StringTable.akd(-598144497)) },
        new LookupItem() { Item=StringTable.akd(-598194769), Desc=labels.Localize(StringTable.akd(-598144496)) },
        new LookupItem() { Item=StringTable.akd(-598163151), Desc=labels.Localize(StringTable.akd(-598144467)) },
        new LookupItem() { Item=StringTable.akd(-598194793), Desc=labels.Localize(StringTable.akd(-598144454)) }
    };
    /// <summary>
    /// Six fixed entries drawn from codes also used in several other lists.
    /// </summary>
    public List<LookupItem> BuildSixOptions() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598194769), Desc=labels.Localize(StringTable.akd(-598144305)) },
        new LookupItem() { Item=StringTable.akd(-598166861), Desc=labels.Localize(StringTable.akd(-598144290)) },
        new LookupItem() { Item=StringTable.akd(-598156223), Desc=labels.Localize(StringTable.akd(-598144287)) },
        new LookupItem() { Item=StringTable.akd(-598189048), Desc=labels.Localize(StringTable.akd(-598144272)) },
        new LookupItem() { Item=StringTable.akd(-598188158), Desc=labels.Localize(StringTable.akd(-598144381)) },
        new LookupItem() { Item=StringTable.akd(-598201720), Desc=labels.Localize(StringTable.akd(-598144366)) },
    };
    /// <summary>
    /// Like BuildSevenOptions, the first entry pairs an empty Item with a localized Desc, followed
    /// by three coded entries.
    /// </summary>
    public List<LookupItem> BuildFourOptionsB() => new List<LookupItem> {
        new LookupItem() { Item=string.Empty, Desc=labels.Localize(StringTable.akd(-598144347)) },
        new LookupItem() { Item=StringTable.akd(-598194948), Desc=labels.Localize(StringTable.akd(-598144332)) },
        new LookupItem() { Item=StringTable.akd(-598183876), Desc=labels.Localize(StringTable.akd(-598144697)) },
        new LookupItem() { Item=StringTable.akd(-598188449), Desc=labels.Localize(StringTable.akd(-598144682)) }
    };
    /// <summary>
    /// Five fixed entries, sharing their first code with BuildNineOptions.
    /// </summary>
    public List<LookupItem> BuildFiveOptionsB() => new List<LookupItem> {
        new LookupItem() { Item=StringTable.akd(-598193052), Desc=labels.Localize(StringTable.akd(-598144647)) },
        new LookupItem() { Item=StringTable.akd(-598189048), Desc=labels.Localize(StringTable.akd(-598144760)) },
        new LookupItem() { Item=StringTable.akd(-598188158), Desc=labels.Localize(StringTable.akd(-598144741)) },
        new LookupItem() { Item=StringTable.akd(-598176771), Desc=labels.Localize(StringTable.akd(-598144726)) },
        new LookupItem() { Item=StringTable.akd(-598183884), Desc=labels.Localize(StringTable.akd(-598144707)) },
    };

    /// <summary>
    /// Reads one field of the first matching row and returns it as a string. A null dbMyID returns
    /// an empty string without running any query, and so does a query that finds no row.
    /// </summary>
    public string ReadQueryValue(string dbMyString, string dbKeyField, string dbMyID, string dbFieldName, DbTransaction dbTempConnect)
    {
        string dbResult = string.Empty;
        if (dbMyID != null) {
            List<QueryParameter> dbList =
                new List<QueryParameter>
                {
                    NewQueryParameter(dbKeyField, dbMyID)
                };

            // dbFieldName, dbMyString and dbKeyField are placed directly into the command text
            // between fixed StringTable pieces, while only dbMyID travels as a parameter. The
            // three names must therefore form valid text for the query. The parameter is named
            // after dbKeyField, so the text and the parameter share that name.
            string dbQuery =
                string.Format(StringTable.akd(-598144564) + dbFieldName + StringTable.akd(-598144547) + dbMyString + StringTable.akd(-598144533) + dbKeyField + StringTable.akd(-598144520));

            Shared.MyQuery query;
            // With no transaction the plain overload is used. Otherwise the query runs inside
            // dbTempConnect, so it can see rows the caller has not yet committed.
            if (dbTempConnect == null) {
                query = connection.AddQuery(dbQuery, dbList, true);
            } else {
                query = connection.AddQuery(dbTempConnect, dbQuery, dbList, true);
            }
            if (query.Status) {
                // The field is read by dbFieldName, the same name placed into the command text.
                dbResult = query.FieldGet(dbFieldName);
            }
            query.FreeQuery();
        }
        return dbResult;
    }

    /// <summary>
    /// Builds the same command as ReadQueryValue but reads the field as a double. It returns 0 both
    /// when dbMyID is null and when no row matches, so a 0 result cannot tell a missing row from a
    /// stored zero.
    /// </summary>
    public double ReadQueryDouble(string dbMyString, string dbKeyField, string dbMyID, string dbFieldName, DbTransaction dbTempConnect) {
        double dbResult = 0;
        if (dbMyID != null) {
            List<QueryParameter> dbList =
                new List<QueryParameter>
                {
                    NewQueryParameter(dbKeyField, dbMyID)
                };

            string dbQuery =
                string.Format(StringTable.akd(-598144564) + dbFieldName + StringTable.akd(-598144547) + dbMyString + StringTable.akd(-598144533) + dbKeyField + StringTable.akd(-598144520));

            Shared.MyQuery query;
            if (dbTempConnect == null) {
                query = connection.AddQuery(dbQuery, dbList, true);
            } else {
                query = connection.AddQuery(dbTempConnect, dbQuery, dbList, true);
            }

            if (query.Status) {
                dbResult = query.FieldGetDouble(dbFieldName);
            }
            query.FreeQuery();
        }

        return dbResult;
    }

    /// <summary>
    /// Builds the command from a base text with dbMyString filling its {0} placeholder. A non-empty
    /// dbTableNumber adds a fixed fragment followed by dbTableNumber itself. A non-empty
    /// dbStrNumber then adds a second fragment formatted with it. The result is one item per row,
    /// with Item from dbValueField[0] and Desc from dbValueField[1].
    /// </summary>
    public List<LookupItem> LoadFilteredItems(string dbMyString, string dbStrNumber, string dbTableNumber, List<QueryParameter> dbParams, string[] dbValueField, bool dbAllRows) {
        string dbQuery;
        Shared.MyQuery dbPointerQuery;
        var dbList = new List<LookupItem>();

        dbQuery = StringTable.akd(-598118993);
        string dbText1 = StringTable.akd(-598144526);
        string dbText2 = StringTable.akd(-598115099);
        dbQuery = string.Format(dbQuery, dbMyString);
        // The checks compare with string.Empty, so a null argument counts as non-empty and its
        // fragment is still appended.
        if (dbTableNumber != string.Empty) {
            dbQuery = dbQuery + dbText2;
            dbQuery = dbQuery + dbTableNumber;
        }

        if (dbStrNumber != string.Empty) {
            dbQuery = dbQuery + string.Format(dbText1, dbStrNumber);
        }

        // When dbAllRows is true, the list starts with an entry that has an empty Item and a fixed
        // Desc. That Desc is not passed through labels.Localize.
        if (dbAllRows) {
            dbList.Add(new LookupItem() { Item = string.Empty, Desc = StringTable.akd(-598144616) });
        }

        // dbParams comes from the caller unchanged and must match whatever placeholders the built
        // text contains.
        dbPointerQuery = connection.AddQuery(dbQuery, dbParams, true);

        while (dbPointerQuery.Status) {
            // dbValueField needs at least two elements. It is only read when a row exists, so a
            // short array fails only when the query returns rows.
            dbList.Add(new LookupItem() {
                Item = dbPointerQuery.FieldGet(dbValueField[0]),
                Desc = dbPointerQuery.FieldGet(dbValueField[1])
            });
            dbPointerQuery.Skip();
        }
        dbPointerQuery.FreeQuery();

        return dbList;
    }

    /// <summary>
    /// Builds the command the same way as LoadFilteredItems. The difference is that the leading
    /// entry is always added, with an empty Item and the caller's dbDescription as Desc,
    /// unlocalized.
    /// </summary>
    public List<LookupItem> LoadFilteredItemsWithTitle(string dbMyString, string dbStrNumber, string dbTableNumber, List<QueryParameter> dbParams, string[] dbValueField, string dbDescription) {
        string strCommand;
        Shared.MyQuery pointerCommand;
        List<LookupItem> lstResults = new List<LookupItem>();

        strCommand = StringTable.akd(-598118993);
        string strAnd1 = StringTable.akd(-598144526);
        string strAnd2 = StringTable.akd(-598115099);

        strCommand = String.Format(strCommand, dbMyString);
        if (dbTableNumber != string.Empty) {
            strCommand = strCommand + strAnd2;
            strCommand = strCommand + dbTableNumber;
        }

        if (dbStrNumber != string.Empty) {
            strCommand = strCommand + String.Format(strAnd1, dbStrNumber);
        }

        // The title entry goes in before the query runs, so the list has at least one item even
        // when no rows match.
        lstResults.Add(new LookupItem { Item = string.Empty, Desc = dbDescription });

        pointerCommand = connection.AddQuery(strCommand, dbParams, true);
        while (pointerCommand.Status) {
            lstResults.Add(new LookupItem { Item = pointerCommand.FieldGet(dbValueField[0]), Desc = pointerCommand.FieldGet(dbValueField[1]) });
            pointerCommand.Skip();
        }
        pointerCommand.FreeQuery();

        return lstResults;
    }

    /// <summary>
    /// Lists the direct subdirectories of dbMyString without going into nested ones. Each entry has
    /// the full path as Item and the last path segment as Desc. Any exception, such as a missing
    /// folder, denied access or a null path, returns an empty list, so an error looks the same as a
    /// folder with no subdirectories.
    /// </summary>
    public List<LookupItem> ListDirectoryEntries(string dbMyString) {
        try {
            List<string> dbList = new List<string>(System.IO.Directory.EnumerateDirectories(dbMyString));
            var dbMyList = new List<LookupItem>();
            string dbName;

            foreach (string dbPoiner in dbList) {
                // Takes the text after the last separator, so "base/reports" gives "reports" where
                // the separator is '/'. If no separator is found, LastIndexOf returns -1, the +1
                // makes it 0, and the whole string is kept.
                dbName = dbPoiner.Substring(dbPoiner.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                dbMyList.Add(new LookupItem() {
                    Item = dbPoiner,
                    Desc = dbName
                });
            };

            return dbMyList;
        } catch {
            return new List<LookupItem>();
        }
    }

    /// <summary>
    /// Builds one item per query row with the parsed numeric id as Item. At the same time, it
    /// records in privateIndex the row position at which each value of privateMyValues was found.
    /// privateIndex must be at least as long as privateMyValues. Slots whose value never matches
    /// keep whatever they held before.
    /// </summary>
    public List<LookupItem> MatchIndexedItems(string[] privateMyValues, int[] privateIndex) {
        int dbI;
        Shared.MyQuery dbQuery;
        int dbMyInt1 = 0;
        int dbMyInt2 = 0;
        int dbMyID;
        var dbList = new List<LookupItem>();

        dbMyInt1 = 0;
        dbMyInt2 = 0;
        // Rows are read in the order the query returns them. The matching below depends on that
        // order.
        dbQuery = connection.AddQuery(StringTable.akd(-598144617), new List<QueryParameter>(), true);
        while (dbQuery.Status) {
            // TryParse leaves dbMyID at 0 when the column is not numeric, so such a row gets Item
            // "0".
            int.TryParse(dbQuery.FieldGet(StringTable.akd(-598144983)), out dbMyID);
            dbList.Add(new LookupItem() { Item = dbMyID.ToString(), Desc = dbQuery.FieldGet(StringTable.akd(-598144986)) });
            // The scan starts at dbMyInt1, which moves forward by one per match, not past the
            // matched slot. With values ["5","9"] and row ids 3, 5, 9, the result is
            // privateIndex[0]=1 and privateIndex[1]=2. With ["9","5"] and rows 5, 9, row 5 fills
            // slot 1 and the start moves to 1, so row 9 is never checked against slot 0 and that
            // slot stays unset.
            for (dbI = dbMyInt1; dbI < privateMyValues.Length; dbI++) {
                int.TryParse(privateMyValues[dbI], out int dbID);
                if (dbMyID == dbID) {
                    privateIndex[dbI] = dbMyInt2;
                    dbMyInt1++;
                    break;
                }
            }
            // dbMyInt2 counts every row, matched or not, so it equals the row's index in the
            // returned list.
            dbMyInt2++;
            dbQuery.Skip();
        }
        dbQuery.FreeQuery();

        return dbList;
    }

    /// <summary>
    /// Chooses the command text and parameters by dbTypeProduct, runs the query and turns each row
    /// into a ProbeResult with Checked set to dbMyBool. The results are returned in an
    /// ObservableCollection so bound views can see later changes. When dbMyString is empty, the
    /// product and presentation descriptions each fall back to their own StringTable value.
    /// Otherwise both use dbMyString.
    /// </summary>
    public System.Collections.ObjectModel.ObservableCollection<ProbeResult> LoadTargetCollection(CategoryKind dbTypeProduct, string dbMyString, bool dbMyBool) {
        Shared.MyQuery dbQuery;
        List<QueryParameter> dbList;
        string dbStr;
        var dbMyList = new System.Collections.ObjectModel.ObservableCollection<ProbeResult>();
        string dbDescProduct = dbMyString == string.Empty ? StringTable.akd(-598187976) : dbMyString;
        string dbDescPresentation = dbMyString == string.Empty ? StringTable.akd(-598187979) : dbMyString;
        // Kinds that reach the default branch pick their method value from this array by the
        // enum's integer value, so those kinds need numeric values from 0 to 5. Index 1 holds an
        // empty string.
        var dbMethodOutExist = new string[]
            {StringTable.akd(-598166877), string.Empty, StringTable.akd(-598180484), StringTable.akd(-598200993), StringTable.akd(-598194769), StringTable.akd(-598163151)};

        dbList = new List<QueryParameter>();
        switch (dbTypeProduct) {
            case CategoryKind.Todos:
                dbStr = StringTable.akd(-598144969);
                break;
            case CategoryKind.TodosConsumibles:
                dbStr = StringTable.akd(-598144876);
                dbList.Add(NewQueryParameter(StringTable.akd(-598192930), SaveEntry(StringTable.akd(-598187662), null, null, null)));
                break;
            case CategoryKind.TodosPrestamos:
                dbStr = StringTable.akd(-598145078);
                dbList.Add(NewQueryParameter(StringTable.akd(-598192930), SaveEntry(StringTable.akd(-598187662), null, null, null)));
                // Besides the SaveEntry value, this kind also passes one fixed StringTable value.
                dbList.Add(NewQueryParameter(StringTable.akd(-598119023), StringTable.akd(-598180542)));
                break;
            default:
                dbStr = StringTable.akd(-598145432);
                dbList.Add(NewQueryParameter(StringTable.akd(-598192930), SaveEntry(StringTable.akd(-598187662), null, null, null)));
                dbList.Add(NewQueryParameter(StringTable.akd(-598179615), dbMethodOutExist[(int)dbTypeProduct]));
                break;
        }
        // Both description parameters are added under the same name, product first and
        // presentation second, after the branch-specific ones.
        dbList.Add(NewQueryParameter(StringTable.akd(-598179859), dbDescProduct));
        dbList.Add(NewQueryParameter(StringTable.akd(-598179859), dbDescPresentation));

        dbQuery = connection.AddQuery(dbStr, dbList, true);
        while (dbQuery.Status) {
            // Source formats the numeric column with a StringTable format under InvariantCulture,
            // then TrimStart removes any leading spaces the format produces. The same column is
            // read again for SetWeight.
            ProbeResult dbItem = new ProbeResult() {
                Id = dbQuery.FieldGet(StringTable.akd(-598192960)),
                Name = dbQuery.FieldGet(StringTable.akd(-598180562)),
                Section = dbQuery.FieldGet(StringTable.akd(-598212024)),
                Caption = dbQuery.FieldGet(StringTable.akd(-598192388)),
                Group = dbQuery.FieldGet(StringTable.akd(-598193081)),
                Method = dbQuery.FieldGet(StringTable.akd(-598179615)),
                Source = dbQuery.FieldGetDouble(StringTable.akd(-598192743)).ToString(StringTable.akd(-598192888), System.Globalization.CultureInfo.InvariantCulture)
                    .TrimStart()
            };
            dbItem.SetWeight(dbQuery.FieldGetDouble(StringTable.akd(-598192743)));
            dbItem.Checked = dbMyBool;
            dbMyList.Add(dbItem);
            dbQuery.Skip();
        }
        dbQuery.FreeQuery();

        return dbMyList;
    }

    /// <summary>
    /// Looks up one record by id and maps the same columns as LoadTargetCollection. It returns null
    /// when no row matches.
    /// </summary>
    public ProbeResult FindRecord(string dbMyID) {
        Shared.MyQuery dbQuery;
        string dbStr;
        ProbeResult dbItem;
        List<QueryParameter> dbParams = new List<QueryParameter>();

        dbStr = StringTable.akd(-598171482);
        dbParams.Add(NewQueryParameter(StringTable.akd(-598192960), dbMyID));

        dbItem = null;
        dbQuery = connection.AddQuery(dbStr, dbParams, true);
        if (dbQuery.Status) {
            dbItem = new ProbeResult() {
                Id = dbQuery.FieldGet(StringTable.akd(-598192960)),
                Name = dbQuery.FieldGet(StringTable.akd(-598180562)),
                Section = dbQuery.FieldGet(StringTable.akd(-598212024)),
                Caption = dbQuery.FieldGet(StringTable.akd(-598192388)),
                Group = dbQuery.FieldGet(StringTable.akd(-598193081)),
                Method = dbQuery.FieldGet(StringTable.akd(-598179615)),
                Source = dbQuery.FieldGetDouble(StringTable.akd(-598192743)).ToString()
            };
            // The item is already built, so this Skip does not affect what is returned.
            dbQuery.Skip();
        }
        dbQuery.FreeQuery();
        return dbItem;
    }

    /// <summary>
    /// Reads one record by dbID, optionally inside dbTempConnect. It always returns a new
    /// AccountRecord, so a missing row gives an object with nothing set rather than null.
    /// </summary>
    public AccountRecord LoadRecordDetails(DbTransaction dbTempConnect, string dbID) {
        Shared.MyQuery query;
        string instruction;
        AccountRecord dbResult = new AccountRecord();

        instruction = StringTable.akd(-598145292);
        List<QueryParameter> paramsInstruction = new List<QueryParameter> {
                NewQueryParameter(StringTable.akd(-598187948), dbID)
            };

        if (dbTempConnect == null) {
            query = connection.AddQuery(instruction, paramsInstruction, true);
        } else {
            query = connection.AddQuery(dbTempConnect, instruction, paramsInstruction, true);
        }
        // When a row exists, its fourteen columns are passed one by one to the record's methods in
        // this order. One column is read with FieldGetBool and the rest as strings.
        if (query.Status) {
            dbResult.cbv(query.FieldGet(StringTable.akd(-598187948)));
            dbResult.cbw(query.FieldGet(StringTable.akd(-598145371)));
            dbResult.cbx(query.FieldGet(StringTable.akd(-598145358)));
            dbResult.cby(query.FieldGet(StringTable.akd(-598145725)));
            dbResult.cbz(query.FieldGet(StringTable.akd(-598145712)));
            dbResult.cca(query.FieldGet(StringTable.akd(-598145695)));
            dbResult.ccb(query.FieldGet(StringTable.akd(-598145666)));
            dbResult.ccc(query.FieldGet(StringTable.akd(-598145777)));
            dbResult.ccd(query.FieldGet(StringTable.akd(-598145764)));
            dbResult.cbv(query.FieldGetBool(StringTable.akd(-598145747)));
            dbResult.cce(query.FieldGet(StringTable.akd(-598145734)));
            dbResult.ccf(query.FieldGet(StringTable.akd(-598187920)));
            dbResult.ccg(query.FieldGet(StringTable.akd(-598145589)));
            dbResult.cch(query.FieldGet(StringTable.akd(-598145576)));
        }
        query.FreeQuery();
        return dbResult;
    }

    public string QueryTrimmedField(DbTransaction dbTempConnect, string dbID, string dbAddress) {
        // The connection comes from a shared value rather than the connection field. The cast
        // throws if the stored object is not a Shared.MyConnect.
        Shared.MyConnect dbConnection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        string dbResult;
        Shared.MyQuery dbQuery;
        string dbStr;
        List<QueryParameter> dbParams = new List<QueryParameter>();

        // The command text is a single StringTable entry. string.Format is called without
        // arguments.
        dbStr = string.Format(StringTable.akd(-598145559));

        dbParams.Add(NewQueryParameter(StringTable.akd(-598145658), dbID));

        // This method always uses the transaction overload, passing dbTempConnect even when it is
        // null.
        dbQuery = dbConnection.AddQuery(dbTempConnect, dbStr, dbParams, true);
        if (dbQuery.Status) {
            // The parameter list is cleared and reused for the optional write, with the two
            // parameters added in the order dbAddress then dbID.
            dbParams.Clear();
            // The value is trimmed before being returned.
            dbResult = dbQuery.FieldGet(StringTable.akd(-598145641)).Trim();
            // When dbAddress is not null, a second command stores dbAddress for the same dbID
            // inside the same transaction. The method still returns the value that was read before
            // this write.
            if (dbAddress != null) {
                dbParams.Add(NewQueryParameter(StringTable.akd(-598145641), dbAddress));
                dbParams.Add(NewQueryParameter(StringTable.akd(-598145658), dbID));
                dbQuery.Execute(StringTable.akd(-598145628), dbParams, dbTempConnect);
            }
        } else {
            // No matching row gives an empty string, and the write step is skipped.
            dbResult = string.Empty;
        }
        dbQuery.FreeQuery();
        return dbResult;
    }
}
