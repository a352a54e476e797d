/*
 * Builds one settlement document for each checked item for a chosen year and month, saves each as
 * an .odt file in the output folder, and offers to open the last one saved. A single MarkupTree is
 * set up once with a settings branch and a fields branch. For each checked item the field, search
 * and compare lists are emptied and refilled from database queries, then the tree is saved under a
 * name built from the period. The tenant row's TypVyuctovani picks the layout: a single-month
 * layout, a per-month layout over up to three months, or a range layout over the same months.
 * Amounts come from QueryRangeValues, QueryTripleValues and QueryPairValues, which all write into
 * four shared ref values. Unless an exception is caught, the method returns true when at least one
 * file was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using System.IO;
using System.Windows;
using System.Collections.ObjectModel;
using App.Records;

public sealed partial class ReportExporter
{
	/// <summary>
	/// Exports one file per checked entry in items. year and month are strings that
	/// formatter.ParseIntOrZero turns into numbers, so month "3" and "03" give the same periods.
	/// owner is the parent for every dialog shown. The result starts false, becomes true only when
	/// createdCount is above zero after the loop, and keeps its last value if an exception reaches
	/// the outer catch.
	/// </summary>
	public bool ExportMonthlyReport(Window owner, ObservableCollection <ProbeResult> items, string year, string month, string outputFolder)
	{
		// One tree is reused for every item. Only the field, search and compare lists are emptied
		// between items, so the root, category and settings nodes are built once and written into
		// every saved file.
		MarkupTree document;
		List <TreeNode> fieldsNode;
		string sectionName;
		string groupName;
		MyQuery tenant;
		MyQuery readings;
		MyQuery rent;
		double amount;
		DateTime date;
		List <QueryParameter> parameters;
		QueryParameter parameter;
		string prefix;
		string index;
		string monthText;
		string fromMonth;
		string toMonth;
		int monthNumber;
		string landlord;
		double sumRent;
		double sumCompare;
		double sumRange;
		string fileName;
		bool hasWd;
		// Starts false so a failure before the loop, or a run where no item is checked, reports
		// nothing exported.
		bool result = false;
		try
		{
			DateTime periodEnd;
			string billingTitle;
			DateTime periodStart;
			bool hasNd;
			bool hasSd;
			List <TreeNode> settingsNode;
			// Used both for the ContentServerPattern setting and as the first part of every output
			// file name.
			string documentName = "Vyuctuvani";
			// sectionName and groupName are passed unchanged to every field node, so all fields
			// written below share the same section and group and differ only by their key.
			sectionName = "Vyuctovani";
			groupName = "Podnajemnik";
			document = new MarkupTree();
			configReader.SaveEntry("CrtCentrum", null, null, null);
			List <TreeNode> searchNode;
			string rentQueryName;
			string firstPart;
			string secondPart;
			int createdCount;
			int basePrice;
			int headerIndex;
			int rowNumber;
			double advanceTotal;
			double dueTotal;
			int readingNumber;
			List <TreeNode> categoryNode;
			List <TreeNode> compareNode;
			double value1;
			string billingAddress;
			string objectNameWithSeat;
			string leadingCode;
			string debtMonths;
			string removedPeriods;
			double vatRate;
			double value2;
			double value3;
			double value4;
			string serialNumber;
			string registryNumber;
			string basePriceText;
			string fileUrl;
			List <TreeNode> rootNode;
			// Query names passed to connection.AddQuery. The price query gives the tenant row, the
			// rent query gives billing-period rows, and the consumption and compare queries give
			// reading rows.
			string priceQueryName = "CenyCentrum";
			rentQueryName = "Najemne";
			string consumptionQueryName = "Spotreby";
			string compareQueryName = "Porovnavani";
			// Holds the last file name built in the loop. After the loop it is the name shown in
			// the confirmation dialog and the file that gets opened, so only the last item's file
			// is offered.
			fileName = string.Empty;
			createdCount = 0;
			// This setting value becomes the last dash-separated part of every file name, after
			// formatter.ConvertSymbols and the swap of spaces for underscores.
			removedPeriods = configReader.SaveEntry("CrtOdstranenaNajemnaObdobi", null, null, null);
			// The rate is a percentage, read once for the whole run. It is parsed with the
			// locale-aware parser and later applied as amount / 100 * vatRate.
			vatRate = formatter.ParseLocaleDouble(configReader.LookupValue("CrtDPH", null));
			parameters = new List <QueryParameter>();
			// Default period: the first to the last day of the selected month. For month "02"
			// DaysInMonth gives 28 or 29, so the period ends on the last day of February. The
			// non-payer and range branches replace these two values per item.
			periodStart = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(month), 1);
			periodEnd = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(month), DateTime.DaysInMonth(periodStart.Year, periodStart.Month));
			// Read once before the loop and reused as the title field in every layout and as the
			// DatZacVyuctovani search value.
			billingTitle = StripSeparators(configReader.SaveEntry("CrtSlovyVyuctovani", null, null, null));
			objectNameWithSeat = StripSeparators(configReader.SaveEntry("CrtNazevObjektuSeSidlem", null, null, null));
			// Written into Textbox_8 only when not empty, so an empty setting leaves the field
			// out.
			debtMonths = configReader.SaveEntry("CrtDluzneMesice", null, null, null);
			document.ParseCharset("ExisterDluzniMesice");
			document.SetTitle("TiskVyuctovani");
			// Tree layout: root, then a category node. Under the category sit a settings node and
			// the Destinace fields node. The settings node holds the document pattern, the reader
			// name and the search and compare lists.
			rootNode = document.AddNode(null, new TreeNode("VlozPrazdnouKategorii", null));
			categoryNode = document.AddNode(rootNode, new TreeNode("PodkategorieSVyplnenymId", null));
			settingsNode = document.AddNode(categoryNode, new TreeNode("TestRungride", null));
			document.AddNode(settingsNode, new TreeNode("ContentServerPattern", documentName, null));
			document.AddNode(settingsNode, new TreeNode("aCtenoStrankaContentServer", "LibreOffice", null));
			// searchNode, compareNode and fieldsNode keep the lists returned by AddNode. Later
			// nodes are added to them as parents, and they are emptied at the start of each item.
			searchNode = document.AddNode(settingsNode, new TreeNode("RngZalozkaHledani", null));
			compareNode = document.AddNode(settingsNode, new TreeNode("Porovnavat", null));
			fieldsNode = document.AddNode(categoryNode, new TreeNode("Destinace", null));
			// Unchecked entries are skipped. Each checked entry runs its own tenant query and, if
			// that query returns a row, produces its own file.
			foreach (ProbeResult item in items)
			{
				if (item.Checked)
				{
					// Emptying the parameter list and the three node lists first keeps the
					// previous item's query parameters and fields out of this item's query and
					// saved file.
					parameters.Clear();
					fieldsNode.Clear();
					searchNode.Clear();
					compareNode.Clear();
					parameter = new QueryParameter();
					parameter.Name = "MajetekID";
					parameter.Value = item.Id;
					parameters.Add(parameter);
					parameter = new QueryParameter();
					parameter.Name = "ObdobiR";
					parameter.Value = year;
					parameters.Add(parameter);
					// Tenant row for this item and year. If Status is false, nothing is written or
					// saved for this item and the loop only frees the query.
					tenant = connection.AddQuery(priceQueryName, parameters, true);
					if (tenant.Status)
					{
						landlord = tenant.FieldGet("NazevPronajimatele");
						// The literal "n/a" becomes an empty landlord before separators are
						// stripped. The same landlord text is reused in every later layout.
						if (landlord == "n/a")
						{
							landlord = string.Empty;
						}
						landlord = StripSeparators(landlord);
						billingAddress = StripSeparators(tenant.FieldGet("NazevUctovaneAdresy"));
						StripSeparators(tenant.FieldGet("NazevUctovane"));
						// Header fields common to every layout come first. After that,
						// TypVyuctovani decides which extra fields follow.
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_1", billingTitle, null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_2", landlord, null));
						// The address-detail and billing-address fields are added only when the
						// trimmed value is not empty, so blank lines do not show up in the
						// document.
						if (tenant.FieldGet("UpresneniAdresyUctovane").Trim() != string.Empty)
						{
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_14", tenant.FieldGet("UpresneniAdresyUctovane").Trim(), null));
						}
						if (billingAddress.Trim() != string.Empty)
						{
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_12", billingAddress.Trim(), null));
						}
						// The three outputs are reset before the first SplitLeadingCode call. The
						// two later calls reuse them without a reset.
						leadingCode = string.Empty;
						firstPart = string.Empty;
						secondPart = string.Empty;
						SplitLeadingCode(tenant.FieldGet("NazevUhrazujiciho").Trim(), ref leadingCode, ref firstPart, ref secondPart);
						// Textbox_10 is written only when a leading code was split off the payer
						// name. Textbox_4 and Textbox_7 always get the two remaining parts, even
						// if they are empty.
						if (leadingCode != string.Empty)
						{
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_10", leadingCode.Trim(), null));
						}
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_4", firstPart.Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_7", secondPart.Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_16", tenant.FieldGet("CisloBO"), null));
						// Chooses the text for the second split from the JmenoVeVyuctovani value.
						// Its two parts go to Textbox_13 and Textbox_11.
						SplitLeadingCode(tenant.FieldGet("JmenoVeVyuctovani").Trim() != string.Empty ? tenant.FieldGet("NazevUhrazujiciho").Trim() : tenant.FieldGet("JmenoVeVyuctovani").Trim(), ref leadingCode, ref firstPart, ref secondPart);
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_13", firstPart.Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_11", secondPart.Trim(), null));
						// Maps the stored boolean text "True" to the payer label and any other
						// value, including empty, to the non-payer label.
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_15", tenant.FieldGet("IsRegisteredInVAT") == "True" ? "Plátce DPH" : "Neplátce DPH", null));
						SplitLeadingCode(tenant.FieldGet("Adresa").Trim(), ref leadingCode, ref firstPart, ref secondPart);
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_18", firstPart.Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_3", secondPart.Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_6", tenant.FieldGet("Dispozice").Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_20", formatter.FormatDateDotted(tenant.FieldGetDate("ZacatekPosledniObd")), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_19", tenant.FieldGet("UrcujiciBunka").Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_17", tenant.FieldGet("JmenoObyvatele").Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_5", tenant.FieldGet("EvC").Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_9", tenant.FieldGet("ZnameCislo").Trim(), null));
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_0", tenant.FieldGet("DoplnujiciUdaj").Trim(), null));
						// Optional fields from settings read before the loop. Each is skipped when
						// its setting is empty.
						if (debtMonths != string.Empty)
						{
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_8", debtMonths, null));
						}
						if (objectNameWithSeat != string.Empty)
						{
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_21", objectNameWithSeat, null));
						}
						document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_23", tenant.FieldGet("NazevObjektu"), null));
						// The single-month layout for one billing type. It uses the selected month
						// only, and the rent query gets the item id, the year and the month.
						if (tenant.FieldGet("TypVyuctovani") == "Plátce DPH")
						{
							parameters.Clear();
							parameter = new QueryParameter();
							parameter.Name = "ID";
							parameter.Value = item.Id;
							parameters.Add(parameter);
							parameter = new QueryParameter();
							parameter.Name = "ObdobiR";
							parameter.Value = year;
							parameters.Add(parameter);
							parameter = new QueryParameter();
							parameter.Name = "ObdobiM";
							parameter.Value = month;
							parameters.Add(parameter);
							parameter = new QueryParameter();
							parameter.Name = "ObdobiM";
							parameter.Value = month;
							parameters.Add(parameter);
							// The parameters are ID, ObdobiR and two ObdobiM entries, both set to
							// the selected month. The rent row gives the billing start and end
							// dates that fill several date fields below.
							rent = connection.AddQuery(rentQueryName, parameters, true);
							if (rent.Status)
							{
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_24", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_25", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_27", "Essential", null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_22", "analýzu projektu Essential", null));
								// The extra Textbox_26 and the Textbox_28 value from settings are
								// written only when the TIS_VLASTNIK setting is exactly "Centrum".
								if (configReader.SaveEntry("TIS_VLASTNIK", null, null, null) == "Centrum")
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_26", "analýzu projektu Essential", null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_28", StripSeparators(configReader.SaveEntry("TIS_CENTRUM_WWW", null, null, null)), null));
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_29", billingTitle, null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_31", landlord, null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_33", "Plátce DPH", null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_35", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_37", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_39", rent.FieldGet("VyrobniCislo"), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_41", rent.FieldGet("EvCislo"), null));
								// The base price goes through ParseIntOrZero into an int and is
								// written with the "C2" format, which uses the current culture's
								// currency with two decimals.
								basePrice = formatter.ParseIntOrZero(rent.FieldGet("VychoziCenaBezDPH"));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_43", basePrice.ToString("C2"), null));
								// The four ref values are zeroed before the first amount query.
								// All later QueryRangeValues calls for this item pass the same
								// variables.
								value1 = 0;
								value2 = 0;
								value3 = 0;
								value4 = 0;
								// Each flag is true when its query returns more than zero. hasWd
								// also guards the remainder calculation further down.
								hasWd = QueryRangeValues(year, month, "RozpisMesickyCelkemWD", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
								hasNd = QueryRangeValues(year, month, "RozpisMesickyCelkemND", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
								hasSd = QueryRangeValues(year, month, "RozpisMesickyCelkemSD", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_45", hasWd ? "Ano" : "Ne", null));
								// Textbox_47 and Textbox_51 are written only for tenants whose
								// IsRegisteredInVAT is not "True". Textbox_45 and Textbox_49 are
								// always written.
								if (tenant.FieldGet("IsRegisteredInVAT") != "True")
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_47", tenant.FieldGet("JeDPH") == "Ano" ? "Ano" : "Ne", null));
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_49", hasNd ? "Ano" : "Ne", null));
								if (tenant.FieldGet("IsRegisteredInVAT") != "True")
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_51", hasSd ? "Ano" : "Ne", null));
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_53", tenant.FieldGet("PPV") == "Ano" ? "Ano" : "Ne", null));
								// The deposit amount goes to Textbox_55. Then the same variable is
								// turned into its VAT share: an amount of 1000 at a rate of 21
								// gives 1000 / 100 * 21 = 210, which goes to Textbox_75.
								amount = QueryRangeValues(year, month, "RozpisMesickyCenaNaZalohy", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_55", formatter.FormatFixed(amount, 0), null));
								amount = amount / 100 * vatRate;
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_75", formatter.FormatFixed(amount, 0), null));
								// The recalculation amounts and their period dates are added only
								// when the rent row's PrepocetovaniMezi is above zero.
								if (rent.FieldGetDouble("PrepocetovaniMezi") > 0)
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_77", formatter.FormatFixed(QueryRangeValues(year, month, "RozpisMesickyCenaNaZalohyPrepoctovani", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_80", formatter.FormatFixed(QueryRangeValues(year, month, "RozpisMesickyCenaNaZalohyZaPrepoctovaniObd", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_97", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_92", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
								}
								// The breakdown block runs only when the WD total is positive.
								// sumRent adds up the ND, SD, rate and rate-years amounts, each
								// also written to its own field.
								if (QueryRangeValues(year, month, "RozpisMesickyCelkemWD", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0)
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_90", formatter.FormatFixed(QueryRangeValues(year, month, "RozpisMesickyCenaNaSrazky", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
									sumRent = amount = QueryRangeValues(year, month, "RozpisMesickyCelkemND", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_88", formatter.FormatFixed(amount, 0), null));
									amount = QueryRangeValues(year, month, "RozpisMesickyCelkemSD", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
									sumRent += amount;
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_86", formatter.FormatFixed(amount, 0), null));
									amount = QueryRangeValues(year, month, "RozpisMesickyCenaNaZalohyPrSazby", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
									sumRent += amount;
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_84", formatter.FormatFixed(amount, 0), null));
									amount = QueryRangeValues(year, month, "RozpisMesickyCenaNaZalohyPrSazbyPocetRoku", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
									sumRent += amount;
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_82", formatter.FormatFixed(amount, 0), null));
									// The remainder is TotalDumPrSum minus sumRent plus
									// RodDumPrSum, clamped at zero. A total of 5000 against parts
									// summing to 4200 writes 800. Parts summing to 5600 write 0
									// instead of a negative amount.
									if (hasWd)
									{
										sumRent += QueryRangeValues(year, month, "RozpisMesickyRodDumPrSum", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
										amount = QueryRangeValues(year, month, "RozpisMesickyTotalDumPrSum", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
										amount -= sumRent;
										if (amount < 0)
										{
											amount = 0;
										}
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_68", formatter.FormatFixed(QueryRangeValues(year, month, "RozpisMesickyRodDumPrSum2", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_66", formatter.FormatFixed(amount, 0), null));
									}
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_64", formatter.FormatFixed(QueryRangeValues(year, month, "RozpisMesickyCelkemPlatby", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
								// When something has been paid, Textbox_60 shows the paid total
								// and Textbox_61 the debt months. Otherwise Textbox_60 shows the
								// DoNtez value and Textbox_61 is not written.
								amount = QueryRangeValues(year, month, "RozpisMesickyCelkemZaplaceno", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
								if (amount > 0)
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_60", formatter.FormatFixed(QueryRangeValues(year, month, "RozpisMesickyCelkemZaplaceno", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_61", formatter.FormatFixed(QueryRangeValues(year, month, "RozpisMesickyDluzneMesice2", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
								}
								else
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_60", formatter.FormatFixed(QueryRangeValues(year, month, "RozpisMesickyDluzneMesiceDoNtez", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
								}
							}
							// These three fields are added whether or not the rent query returned
							// a row.
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_63", billingTitle, null));
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_57", landlord, null));
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_59", "Plátce DPH", null));
							// The consumption query is keyed by the tenant row's MajetekID, not
							// item.Id, plus the year and the selected month.
							parameters.Clear();
							parameter = new QueryParameter();
							parameter.Name = "RSMajetekID";
							parameter.Value = tenant.FieldGet("MajetekID");
							parameters.Add(parameter);
							parameter = new QueryParameter();
							parameter.Name = "ObdobiR";
							parameter.Value = year;
							parameters.Add(parameter);
							parameter = new QueryParameter();
							parameter.Name = "ObdobiM";
							parameter.Value = month;
							parameters.Add(parameter);
							readings = connection.AddQuery(consumptionQueryName, parameters, true);
							if (readings.Status)
							{
								// Reading fields are written only when the row has a billing
								// subject or a payment number. A row with both empty adds nothing.
								if (readings.FieldGet("PredmetVyuctovani") != string.Empty || readings.FieldGet("CisloPLatby") != string.Empty)
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_138", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_137", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_136", rent.FieldGet("VyrobniCislo"), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_148", rent.FieldGet("EvCislo"), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_146", rent.FieldGet("VychoziCenaBezDPH"), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_140", readings.FieldGet("PredmetVyuctovani"), null));
									// Reading dates are stored as text whose first two characters
									// are the month and the next two the day, combined with the
									// selected year. For example, "0715" gives 15 July of that
									// year. Shorter values are skipped. A month or day outside the
									// calendar makes the DateTime constructor throw, which reaches
									// the outer catch and stops the whole run.
									if (readings.FieldGet("DatumZaplaceni").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumZaplaceni").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumZaplaceni").Substring(2, 2)));
										// When the year is 1, the field gets an empty string
										// instead of a formatted date. The same test is repeated
										// for every parsed reading date below.
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_130", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									if (readings.FieldGet("DatumPoslednihoZa").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPoslednihoZa").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPoslednihoZa").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_128", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_134", readings.FieldGet("KolikaJenNovejsi"), null));
									if (readings.FieldGet("DatumPocatMerPrUc").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPocatMerPrUc").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPocatMerPrUc").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_126", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									if (readings.FieldGet("DatumPostihnutiUb").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPostihnutiUb").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPostihnutiUb").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_120", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_132", readings.FieldGet("CisloPLatby")));
									if (readings.FieldGet("DatumPlatby").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPlatby").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPlatby").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_124", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									if (readings.FieldGet("DatumPosledniUhrady").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPosledniUhrady").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPosledniUhrady").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_118", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_116", readings.FieldGet("CisloLeuRozp")));
									if (readings.FieldGet("DatumVystaveniLeu").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumVystaveniLeu").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumVystaveniLeu").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_114", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									if (readings.FieldGet("DatumPreplatku").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPreplatku").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPreplatku").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_112", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_110", readings.FieldGet("DatumVybraniSesk"), null));
									if (readings.FieldGet("DatumVymeny").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumVymeny").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumVymeny").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_108", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									if (readings.FieldGet("DatumPoslednihoCte").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPoslednihoCte").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPoslednihoCte").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_102", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_106", readings.FieldGet("KolikaJenNovejsiVc"), null));
									if (readings.FieldGet("DatumPrvnihoZapo").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPrvnihoZapo").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPrvnihoZapo").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_100", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									if (readings.FieldGet("DatExpirLim1Datum").Length >= 4)
									{
										date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatExpirLim1Datum").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatExpirLim1Datum").Substring(2, 2)));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_122", date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
									}
									// When CtiHpaKw is "Ano", nodes with the Textbox_126 and
									// Textbox_106 keys are added again after the earlier ones,
									// this time holding the rent period's start and end dates.
									if (readings.FieldGet("CtiHpaKw") == "Ano")
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_126", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_106", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
									}
								}
							}
							// The readings query is freed here, before the rent row is read again
							// below. The rent query is freed only after its VV/FV fields are
							// written.
							readings.FreeQuery();
							if (rent.Status)
							{
								// Only billing types VV and FV get the extra meter fields. The
								// meter block is added only when FindByKey finds no ExisterBojlery
								// node under the field list.
								if (rent.FieldGet("VyuctovaniTyp") == "VV" || rent.FieldGet("VyuctovaniTyp") == "FV")
								{
									if (document.FindByKey(fieldsNode, "ExisterBojlery") == null)
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_138", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_137", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_136", rent.FieldGet("VyrobniCislo"), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_148", rent.FieldGet("EvCislo"), null));
										// The same base price as above, here written as a plain
										// integer string rather than in the "C2" currency format.
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_146", formatter.ParseIntOrZero(rent.FieldGet("VychoziCenaBezDPH")).ToString(), null));
									}
									// FV writes its period into Textbox_142 and Textbox_138. VV
									// writes into Textbox_154 and Textbox_150.
									if (rent.FieldGet("VyuctovaniTyp") == "FV")
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_142", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_138", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
									}
									else if (rent.FieldGet("VyuctovaniTyp") == "VV")
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_154", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_150", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
									}
								}
							}
							rent.FreeQuery();
						}
						else if (tenant.FieldGet("TypVyuctovani") == "Neplátce DPH")
						{
							// One header per month of the period, chosen by headerIndex. The
							// period spans at most three months, since it starts at month minus
							// two but not before month 1, so headerIndex stays within the three
							// entries.
							string[] headerFormats = new string[3] {"Vyhodnoceni za obdobi od {0} do ", "Rozpis plateb a plánu za obdobi od {0} do ", "Rozpis nákladů za objekt za obdobi od {0} do "};
							// The period starts two months back, but never before January. Month
							// "05" gives the 1st of month 3 through the last day of month 5. Month
							// "01" or "02" starts on the 1st of January.
							periodStart = new DateTime(formatter.ParseIntOrZero(year), Math.Max(formatter.ParseIntOrZero(month) - 2, 1), 1);
							periodEnd = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(month), DateTime.DaysInMonth(periodStart.Year, formatter.ParseIntOrZero(month)));
							// advanceTotal and dueTotal are summed across every month of the
							// period before any per-month rows are written.
							advanceTotal = 0;
							dueTotal = 0;
							value1 = 0;
							value2 = 0;
							value3 = 0;
							value4 = 0;
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_24", formatter.FormatDateDotted(periodStart), null));
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_25", formatter.FormatDateDotted(periodEnd), null));
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_27", "Ne", null));
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_191", "analýzu projektu Essential", null));
							// Loops from the start month to the end month inclusive, zero-padding
							// each month to two digits for the query. For month "05" it queries
							// months 03, 04 and 05.
							monthNumber = periodStart.Month;
							for (; monthNumber <= periodEnd.Month; monthNumber++)
							{
								advanceTotal += QueryRangeValues(year, formatter.PadNumber(monthNumber, 2), "RozpisMesickyCenaNaSrazky", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
								dueTotal += QueryRangeValues(year, formatter.PadNumber(monthNumber, 2), "RozpisMesickyCelkemKUhrade", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
							}
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_192", formatter.FormatFixed(advanceTotal, 0), null));
							document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_160", formatter.FormatFixed(dueTotal, 0), null));
							// headerIndex moves forward once per month, together with monthNumber,
							// so the first month uses the first header format.
							headerIndex = 0;
							monthNumber = periodStart.Month;
							while (monthNumber <= periodEnd.Month)
							{
								// rowNumber restarts for each month, so the row part of the prefix
								// counts from one within every month's header.
								rowNumber = 0;
								parameters.Clear();
								parameter = new QueryParameter();
								parameter.Name = "ID";
								parameter.Value = item.Id;
								parameters.Add(parameter);
								parameter = new QueryParameter();
								parameter.Name = "ObdobiR";
								parameter.Value = year;
								parameters.Add(parameter);
								parameter = new QueryParameter();
								parameter.Name = "ObdobiM";
								parameter.Value = formatter.PadNumber(monthNumber, 2);
								parameters.Add(parameter);
								parameter = new QueryParameter();
								parameter.Name = "ObdobiM";
								parameter.Value = formatter.PadNumber(monthNumber, 2);
								parameters.Add(parameter);
								// Same parameter shape as the single-month rent query, but with
								// this loop's month in both ObdobiM entries. Every rent row the
								// query returns gets its own prefixed block of fields.
								rent = connection.AddQuery(rentQueryName, parameters, true);
								while (rent.Status)
								{
									rowNumber++;
									// The prefix fills {0} in the month's header with the row
									// number padded to four places and is put in front of each
									// field key. The same Textbox number therefore gives a
									// separate field for each month and row.
									prefix = string.Format(headerFormats[headerIndex], formatter.PadNumber(rowNumber, 4));
									monthText = formatter.PadNumber(monthNumber, 2);
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_6", billingTitle, null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_8", landlord, null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_10", "Plátce DPH", null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_12", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_14", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_16", rent.FieldGet("VyrobniCislo"), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_32", rent.FieldGet("EvCislo"), null));
									basePrice = formatter.ParseIntOrZero(rent.FieldGet("VychoziCenaBezDPH"));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_42", basePrice.ToString("C2"), null));
									// QueryTripleValues also gets the current rent row's
									// RozpisyME_MajetekID, so these amounts are looked up per rent
									// row, not per tenant alone.
									hasWd = QueryTripleValues(year, monthText, "RozpisMesickyCelkemWD", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
									hasNd = QueryTripleValues(year, monthText, "RozpisMesickyCelkemND", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
									hasSd = QueryTripleValues(year, monthText, "RozpisMesickyCelkemSD", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_154", hasWd ? "Ano" : "Ne", null));
									if (tenant.FieldGet("IsRegisteredInVAT") != "True")
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_150", tenant.FieldGet("JeDPH") == "Ano" ? "Ano" : "Ne", null));
									}
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_158", hasNd ? "Ano" : "Ne", null));
									if (tenant.FieldGet("IsRegisteredInVAT") != "True")
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_162", hasSd ? "Ano" : "Ne", null));
									}
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_164", tenant.FieldGet("PPV") == "Ano" ? "Ano" : "Ne", null));
									amount = QueryTripleValues(year, monthText, "RozpisMesickyCenaNaZalohy", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4);
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_172", formatter.FormatFixed(amount, 0), null));
									// Same VAT share as the single-month layout: the deposit
									// divided by 100 and multiplied by the rate.
									amount = amount / 100 * vatRate;
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_174", formatter.FormatFixed(amount, 0), null));
									if (rent.FieldGetDouble("PrepocetovaniMezi") > 0)
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_176", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyCenaNaZalohyPrepoctovani", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_112", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyCenaNaZalohyZaPrepoctovaniObd", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_98", formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_93", formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
									}
									// Per-row breakdown. sumCompare adds up the ND, SD, rate and
									// rate-years amounts. When hasWd is set, it also adds
									// RodDumPrSum and writes TotalDumPrSum minus that sum, clamped
									// at zero.
									if (QueryTripleValues(year, monthText, "RozpisMesickyCelkemWD", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0)
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_91", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyCelkemKUhrade", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_114", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyCenaNaSrazky", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
										sumCompare = amount = QueryTripleValues(year, monthText, "RozpisMesickyCelkemND", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4);
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_116", formatter.FormatFixed(amount, 0), null));
										amount = QueryTripleValues(year, monthText, "RozpisMesickyCelkemSD", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4);
										sumCompare += amount;
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_102", formatter.FormatFixed(amount, 0), null));
										amount = QueryTripleValues(year, monthText, "RozpisMesickyCenaNaZalohyPrSazby", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4);
										sumCompare += amount;
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_118", formatter.FormatFixed(amount, 0), null));
										amount = QueryTripleValues(year, monthText, "RozpisMesickyCenaNaZalohyPrSazbyPocetRoku", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4);
										sumCompare += amount;
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_104", formatter.FormatFixed(amount, 0), null));
										if (hasWd)
										{
											sumCompare += QueryTripleValues(year, monthText, "RozpisMesickyRodDumPrSum", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4);
											amount = QueryTripleValues(year, monthText, "RozpisMesickyTotalDumPrSum", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4);
											amount -= sumCompare;
											if (amount < 0)
											{
												amount = 0;
											}
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_106", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyRodDumPrSum2", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_108", formatter.FormatFixed(amount, 0), null));
										}
									}
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_110", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyCelkemPlatby", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
									amount = QueryTripleValues(year, monthText, "RozpisMesickyCelkemZaplaceno", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4);
									// The paid-or-debt choice matches the single-month layout, but
									// the keys carry this row's prefix.
									if (amount > 0)
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_112", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyCelkemZaplaceno", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_114", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyDluzneMesice2", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
									}
									else
									{
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, prefix + "webo:Textbox_112", formatter.FormatFixed(QueryTripleValues(year, monthText, "RozpisMesickyDluzneMesiceDoNtez", tenant.FieldGet("MajetekID"), rent.FieldGet("RozpisyME_MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
									}
									// Skip moves to the next rent row, and the while loop stops
									// once Status turns false. The query is freed once per month
									// after its rows have been written.
									rent.Skip();
								}
								rent.FreeQuery();
								monthNumber++;
								headerIndex++;
							}
						}
						else if (tenant.FieldGet("TypVyuctovani") == "PureRP" || tenant.FieldGet("TypVyuctovani") == "ExtdNaj")
						{
							// Range layout: fromMonth is two months back, but not before month 1,
							// padded to two digits. toMonth is passed exactly as given, without
							// padding. Month "05" gives fromMonth "03" and toMonth "05".
							fromMonth = formatter.PadNumber(Math.Max(formatter.ParseIntOrZero(month) - 2, 1), 2);
							toMonth = month;
							parameters.Clear();
							parameter = new QueryParameter();
							parameter.Name = "ID";
							parameter.Value = item.Id;
							parameters.Add(parameter);
							parameter = new QueryParameter();
							parameter.Name = "ObdobiR";
							parameter.Value = year;
							parameters.Add(parameter);
							parameter = new QueryParameter();
							parameter.Name = "ObdobiM";
							parameter.Value = fromMonth;
							parameters.Add(parameter);
							parameter = new QueryParameter();
							parameter.Name = "ObdobiM";
							parameter.Value = toMonth;
							parameters.Add(parameter);
							// The rent query covers fromMonth to toMonth. Nothing below, including
							// the compare readings, is written when it returns no row.
							rent = connection.AddQuery(rentQueryName, parameters, true);
							if (rent.Status)
							{
								// The first row gives the start date, meter numbers and base
								// price. The loop then walks to the last row so periodEnd holds
								// the last row's end date. After the loop, Status is false.
								periodStart = rent.FieldGetDate("DatZacUcto");
								periodEnd = rent.FieldGetDate("DatKonUcto");
								serialNumber = rent.FieldGet("VyrobniCislo");
								registryNumber = rent.FieldGet("EvCislo");
								basePrice = formatter.ParseIntOrZero(rent.FieldGet("VychoziCenaBezDPH"));
								basePriceText = basePrice.ToString("C2");
								while (rent.Status)
								{
									periodEnd = rent.FieldGetDate("DatKonUcto");
									rent.Skip();
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_24", formatter.FormatDateDotted(periodStart), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_25", formatter.FormatDateDotted(periodEnd), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_27", "Ne", null));
								// The two billing types differ only in which field gets the
								// project text: Textbox_202 for PureRP, Textbox_228 for ExtdNaj.
								if (tenant.FieldGet("TypVyuctovani") == "PureRP")
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_202", "analýzu projektu Essential", null));
								}
								else
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_228", "analýzu projektu Essential", null));
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_32", billingTitle, null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_8", landlord, null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_10", "Plátce DPH", null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_12", formatter.FormatDateDotted(periodStart), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_14", formatter.FormatDateDotted(periodEnd), null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_16", serialNumber, null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_42", registryNumber, null));
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_52", basePriceText, null));
								value1 = 0;
								value2 = 0;
								value3 = 0;
								value4 = 0;
								// QueryPairValues gets the from and to months, so every flag and
								// amount in this layout covers the whole range rather than one
								// month.
								hasWd = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemWD", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
								hasNd = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemND", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
								hasSd = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemSD", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0;
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_34", hasWd ? "Ano" : "Ne", null));
								if (tenant.FieldGet("IsRegisteredInVAT") != "True")
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_30", tenant.FieldGet("JeDPH") == "Ano" ? "Ano" : "Ne", null));
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_48", hasNd ? "Ano" : "Ne", null));
								if (tenant.FieldGet("IsRegisteredInVAT") != "True")
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_50", hasSd ? "Ano" : "Ne", null));
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_56", tenant.FieldGet("PPV") == "Ano" ? "Ano" : "Ne", null));
								amount = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCenaNaSrazky", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_68", formatter.FormatFixed(amount, 0), null));
								// Same remainder rule as the other layouts: TotalDumPrSum minus
								// the ND, SD, rate, rate-years and RodDumPrSum amounts, never
								// below zero.
								if (QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemWD", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4) > 0)
								{
									sumRange = amount = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemND", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_70", formatter.FormatFixed(amount, 0), null));
									amount = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemSD", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
									sumRange += amount;
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_66", formatter.FormatFixed(amount, 0), null));
									amount = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCenaNaZalohyPrSazby", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
									sumRange += amount;
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_62", formatter.FormatFixed(amount, 0), null));
									amount = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCenaNaZalohyPrSazbyPocetRoku", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
									sumRange += amount;
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_60", formatter.FormatFixed(amount, 0), null));
									if (hasWd)
									{
										sumRange += QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyRodDumPrSum", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
										amount = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyTotalDumPrSum", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
										amount -= sumRange;
										if (amount < 0)
										{
											amount = 0;
										}
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_44", formatter.FormatFixed(QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyRodDumPrSum2", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_36", formatter.FormatFixed(amount, 0), null));
									}
								}
								document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_38", formatter.FormatFixed(QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemPlatby", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
								// Textbox_38 already holds the payments total, and nodes with the
								// same key are added again here for the paid total or the DoNtez
								// value.
								amount = QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemZaplaceno", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4);
								if (amount > 0)
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_38", formatter.FormatFixed(QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyCelkemZaplaceno", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_40", formatter.FormatFixed(QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyDluzneMesice2", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
								}
								else
								{
									document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, "webo:Textbox_38", formatter.FormatFixed(QueryPairValues(year, fromMonth, toMonth, "RozpisMesickyDluzneMesiceDoNtez", tenant.FieldGet("MajetekID"), ref value1, ref value2, ref value3, ref value4), 0), null));
								}
								// readingNumber counts every compare row, including rows skipped
								// by the filter below, so the four-digit index suffixes on field
								// keys can have gaps.
								readingNumber = 1;
								parameters.Clear();
								parameter = new QueryParameter();
								parameter.Name = "RSMajetekID";
								parameter.Value = tenant.FieldGet("MajetekID");
								parameters.Add(parameter);
								parameter = new QueryParameter();
								parameter.Name = "ObdobiR";
								parameter.Value = year;
								parameters.Add(parameter);
								parameter = new QueryParameter();
								parameter.Name = "ObdobiM";
								parameter.Value = fromMonth;
								parameters.Add(parameter);
								parameter = new QueryParameter();
								parameter.Name = "ObdobiM";
								parameter.Value = toMonth;
								parameters.Add(parameter);
								// The compare query uses the tenant's MajetekID and the same month
								// range. Each qualifying row writes a block of fields whose keys
								// end in that row's index.
								readings = connection.AddQuery(compareQueryName, parameters, true);
								while (readings.Status)
								{
									if (readings.FieldGet("PredmetVyuctovani") != string.Empty || readings.FieldGet("CisloPLatby") != string.Empty)
									{
										index = formatter.PadNumber(readingNumber, 4);
										// Each reading block repeats the title, landlord, period
										// and meter values found earlier, so every indexed block
										// is complete on its own.
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_35.{0}", index), billingTitle, null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_34.{0}", index), landlord, null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_20.{0}", index), readingNumber.ToString(), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_19.{0}", index), formatter.FormatDateDotted(periodStart), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_18.{0}", index), formatter.FormatDateDotted(periodEnd), null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_17.{0}", index), serialNumber, null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_16.{0}", index), registryNumber, null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_15.{0}", index), basePriceText, null));
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_14.{0}", index), readings.FieldGet("PredmetVyuctovani"), null));
										// Same four-character month-and-day date parsing as the
										// single-month readings, with the selected year and the
										// year-1 check that leaves the field empty.
										if (readings.FieldGet("DatumZaplaceni").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumZaplaceni").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumZaplaceni").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_13.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										if (readings.FieldGet("DatumPoslednihoZa").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPoslednihoZa").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPoslednihoZa").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_12.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_11.{0}", index), readings.FieldGet("KolikaJenNovejsi"), null));
										if (readings.FieldGet("DatumPocatMerPrUc").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPocatMerPrUc").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPocatMerPrUc").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_10.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										if (readings.FieldGet("DatumPostihnutiUb").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPostihnutiUb").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPostihnutiUb").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_21.{0}.2", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_9.{0}", index), readings.FieldGet("CisloPLatby")));
										if (readings.FieldGet("DatumPlatby").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPlatby").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPlatby").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_8.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										if (readings.FieldGet("DatumPosledniUhrady").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPosledniUhrady").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPosledniUhrady").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_7.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_6.{0}", index), readings.FieldGet("CisloLeuRozp")));
										if (readings.FieldGet("DatumVystaveniLeu").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumVystaveniLeu").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumVystaveniLeu").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_5.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										if (readings.FieldGet("DatumPreplatku").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPreplatku").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPreplatku").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_4.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_3.{0}", index), readings.FieldGet("DatumVybraniSesk"), null));
										if (readings.FieldGet("DatumVymeny").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumVymeny").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumVymeny").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox_2.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										if (readings.FieldGet("DatumPoslednihoCte").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPoslednihoCte").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPoslednihoCte").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox13.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox11.{0}", index), readings.FieldGet("KolikaJenNovejsiVc"), null));
										if (readings.FieldGet("DatumPrvnihoZapo").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatumPrvnihoZapo").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatumPrvnihoZapo").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox10.{0}", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										if (readings.FieldGet("DatExpirLim1Datum").Length >= 4)
										{
											date = new DateTime(formatter.ParseIntOrZero(year), formatter.ParseIntOrZero(readings.FieldGet("DatExpirLim1Datum").Substring(0, 2)), formatter.ParseIntOrZero(readings.FieldGet("DatExpirLim1Datum").Substring(2, 2)));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox2.{0}.2", index), date.Year != 1 ? formatter.FormatDateDotted(date) : string.Empty, null));
										}
										// When CtiHpaKw is "Ano", the two keys are added again
										// with dates read from rent, which the row loop above has
										// already moved past its last row.
										if (readings.FieldGet("CtiHpaKw") == "Ano")
										{
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox13.{0}", index), formatter.FormatDateDotted(rent.FieldGetDate("DatZacUcto")), null));
											document.AddNode(fieldsNode, new TreeNode(sectionName, groupName, string.Format("webo:Textbox11.{0}", index), formatter.FormatDateDotted(rent.FieldGetDate("DatKonUcto")), null));
										}
									}
									// The counter and the cursor move for every row, whether or
									// not it passed the filter.
									readingNumber++;
									readings.Skip();
								}
								readings.FreeQuery();
							}
							// Runs only inside the rent-row check, so a range item with no rent
							// row frees neither query here.
							rent.FreeQuery();
						}
						// The search values are the payer name, the title and the landlord. The
						// compare values are the period dates, taken from whichever branch last
						// assigned periodStart and periodEnd.
						document.AddNode(searchNode, new TreeNode("MajetekID", tenant.FieldGet("NazevUhrazujiciho"), null));
						document.AddNode(searchNode, new TreeNode("DatZacVyuctovani", billingTitle, null));
						document.AddNode(searchNode, new TreeNode("Pronajimatel_RSJmenoAdresa", landlord, null));
						document.AddNode(compareNode, new TreeNode("Porovnavani_DatZacVyuctovani", formatter.FormatDateDotted(periodStart), null));
						document.AddNode(compareNode, new TreeNode("Porovnavani_DatKonVyuctovani", formatter.FormatDateDotted(periodEnd), null));
						// The multi-month layouts put both months in the file name. Month "05"
						// gives Vyuctuvani-year-03-05-suffix.odt, where the suffix comes from the
						// removed-periods setting and spaces in the name become underscores. Other
						// billing types use a single padded month.
						if (tenant.FieldGet("TypVyuctovani") == "Neplátce DPH" || tenant.FieldGet("TypVyuctovani") == "PureRP" || tenant.FieldGet("TypVyuctovani") == "ExtdNaj")
						{
							fileName = Path.Combine(outputFolder, string.Format("{0}-{1}-{2}-{3}-{4}.odt", new object[5] {documentName, year, formatter.PadNumber(Math.Max(formatter.ParseIntOrZero(month) - 2, 1), 2), formatter.PadNumber(formatter.ParseIntOrZero(month), 2), formatter.ConvertSymbols(removedPeriods)}).Replace(' ', '_'));
						}
						else
						{
							fileName = Path.Combine(outputFolder, string.Format("{0}-{1}-{2}-{3}.odt", documentName, year, formatter.PadNumber(formatter.ParseIntOrZero(month), 2), formatter.ConvertSymbols(removedPeriods)).Replace(' ', '_'));
						}
						// The save is attempted only when TryDeleteFile reports success. Each
						// outcome shows its own error dialog, and the loop moves on to the next
						// item either way.
						result = FileSystemHelper.TryDeleteFile(fileName);
						if (result)
						{
							result = document.SaveFile(fileName, true);
							if (result)
							{
								// Only successful saves are counted. The final result depends on
								// this count, not on the last item's result.
								createdCount++;
							}
							else
							{
								DialogService.ShowMessage(owner, messages.Localize("kInformace"), string.Format(messages.Localize("kZaznamVeDbaseNIelzeAktuaizovatUvedenimVytvorenehoSouboru"), fileName), MessageIcon.Chyba);
							}
						}
						else
						{
							DialogService.ShowMessage(owner, messages.Localize("kInformace"), string.Format(messages.Localize("kDoNastaveniNeniUvedenaCestaKsouboruKterehoMaBytVlozenJehoNazevAbyloMozneUvestCestuAzaznam"), fileName), MessageIcon.Chyba);
						}
					}
					// The tenant query is freed for every checked item, whether or not it returned
					// a row.
					tenant.FreeQuery();
				}
			}
			// Overwrites the per-item result: the export counts as successful when any file was
			// saved, even if later items failed.
			result = createdCount > 0;
			{
				if (result)
				{
					if (DialogService.ConfirmMessage(owner, messages.Localize("kVypovedNahledQQQVytvorenychvyuctovanichU"), string.Format(messages.Localize("kVypovedNahledQQQVytvorenychvyuctovanichUv"), fileName), MessageIcon.Uzasvedomeni))
					{
						// The working directory is saved before the launch and restored after it,
						// even when the launch throws, so later relative paths resolve the same
						// way.
						string currentDirectory = Directory.GetCurrentDirectory();
						fileUrl = string.Format("\"file:///{0}\"", fileName);
						try
						{
							LaunchProcess(owner, fileUrl);
						}
						catch (Exception processError)
						{
							DialogService.ShowMessage(owner, messages.Localize("kInformace"), processError.Message + " " + fileUrl, MessageIcon.Chyba);
						}
						Directory.SetCurrentDirectory(currentDirectory);
					}
				}
				else
				{
					// Shown when no file was saved, including when no item was checked or every
					// tenant query returned no row.
					DialogService.ShowMessage(owner, messages.Localize("kVypovedNahledQQQVytvorenychvyuctovanichU"), messages.Localize("kExportNelzeProvestNeboBylPrerusenUzivatelem"), MessageIcon.Uzasvedomeni);
				}
			}
		}
		catch (Exception ex)
		{
			// Any exception from parsing, a query or a save ends the whole run here. Only its
			// message is shown, and the method returns whatever result held at that moment.
			DialogService.ShowMessage(owner, messages.Localize("kInformace"), ex.Message, MessageIcon.Chyba);
		}
		return result;
	}
}
