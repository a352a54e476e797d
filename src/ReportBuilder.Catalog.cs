using System;
using System.Collections.Generic;

public sealed partial class ReportBuilder
{
    public List<ReportRow2> BuildCatalog(DateTime date)
    {
        List<ReportRow2> rows = new List<ReportRow2>();
        ReportRow2 row;

        row = new ReportRow2 { Id = StringTable.akd(-598180885) };
        row.SetValue(SaveEntry(StringTable.akd(-598180885), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598188806) };
        row.SetValue(SaveEntry(StringTable.akd(-598188806), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192124) };
        row.SetValue(SaveEntry(StringTable.akd(-598192124), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192009) };
        row.SetValue(SaveEntry(StringTable.akd(-598192009), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130722) };
        row.SetValue(SaveEntry(StringTable.akd(-598130722), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130719) };
        row.SetValue(SaveEntry(StringTable.akd(-598130719), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130704) };
        row.SetValue(SaveEntry(StringTable.akd(-598130704), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130816) };
        row.SetValue(SaveEntry(StringTable.akd(-598130816), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130800) };
        row.SetValue(SaveEntry(StringTable.akd(-598130781), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598188168) };
        row.SetValue(SaveEntry(StringTable.akd(-598188168), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598188247) };
        row.SetValue(SaveEntry(StringTable.akd(-598188247), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598123722) };
        row.SetValue(SaveEntry(StringTable.akd(-598123722), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130766) };
        row.SetValue(SaveEntry(StringTable.akd(-598130766), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598162058) };
        row.SetValue(SaveEntry(StringTable.akd(-598162058), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131136) };
        row.SetValue(SaveEntry(StringTable.akd(-598131136), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598170064) };
        row.SetValue(SaveEntry(StringTable.akd(-598170064), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598169920) };
        row.SetValue(SaveEntry(StringTable.akd(-598169920), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598169901) };
        row.SetValue(SaveEntry(StringTable.akd(-598169901), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131119) };
        row.SetValue(SaveEntry(StringTable.akd(-598131119), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131104) };
        row.SetValue(SaveEntry(StringTable.akd(-598131104), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598167841) };
        row.SetValue(SaveEntry(StringTable.akd(-598167841), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131085) };
        row.SetValue(SaveEntry(StringTable.akd(-598131085), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131199) };
        row.SetValue(SaveEntry(StringTable.akd(-598131199), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131183) };
        row.SetValue(SaveEntry(StringTable.akd(-598131183), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131154) };
        row.SetValue(SaveEntry(StringTable.akd(-598131154), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205294) };
        row.SetValue(SaveEntry(StringTable.akd(-598205294), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131151) };
        row.SetValue(SaveEntry(StringTable.akd(-598131151), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598162370) };
        row.SetValue(SaveEntry(StringTable.akd(-598162370), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131007) };
        row.SetValue(SaveEntry(StringTable.akd(-598131007), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130992) };
        row.SetValue(SaveEntry(StringTable.akd(-598130992), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130973) };
        row.SetValue(SaveEntry(StringTable.akd(-598130973), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130958) };
        row.SetValue(SaveEntry(StringTable.akd(-598130958), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131067) };
        row.SetValue(SaveEntry(StringTable.akd(-598131067), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131052) };
        row.SetValue(SaveEntry(StringTable.akd(-598131052), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131033) };
        row.SetValue(SaveEntry(StringTable.akd(-598131033), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131018) };
        row.SetValue(SaveEntry(StringTable.akd(-598131018), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598204929) };
        row.SetValue(string.Format(StringTable.akd(-598203503), SaveEntry(StringTable.akd(-598188806), null, null, null), formatter.FormatDate(date)));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131367) };
        row.SetValue(string.Format(StringTable.akd(-598130575), SaveEntry(StringTable.akd(-598192009), null, null, null), SaveEntry(StringTable.akd(-598188806), null, null, null), SaveEntry(StringTable.akd(-598192124), null, null, null)));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598195034) };
        row.SetValue(labels.Localize(StringTable.akd(-598195034)));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192960) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598180562) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598155853) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598212024) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192598) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192612) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598209589) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192388) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192484) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192470) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192456) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598193081) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192643) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598191976) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131350) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131336) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131338) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192626) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131452) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192418) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598197804) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192877) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205231) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598118369) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138783) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598171901) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138753) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598135498) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114962) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598200428) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192743) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598201656) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131438) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138867) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598179859) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131424) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115036) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115050) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598127529) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131394) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598179535) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598179615) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131252) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131238) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598118918) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598155777) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598155821) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598155807) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598119023) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131224) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598123986) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205405) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598123815) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598123817) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115766) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114948) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115062) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115048) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131226) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114880) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115022) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598167205) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131212) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131326) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131312) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131282) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598167105) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115998) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131268) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598156453) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131638) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205433) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205419) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598118399) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598156089) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598156057) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598156153) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205431) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131624) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131626) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131612) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598163127) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598118187) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598167179) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114992) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131598) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598127501) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131712) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598202092) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205331) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192843) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131682) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131668) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192930) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192788) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192687) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131654) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131512) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131514) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192547) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131500) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131486) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131472) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598116424) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131570) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114540) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598201405) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192711) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131556) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131542) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131528) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131530) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131900) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598200968) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205374) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131886) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598187592) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205278) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138646) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205257) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205597) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131872) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131955) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131948) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131919) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205602) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131752) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131736) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131720) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131832) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131816) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131800) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131784) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598132152) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598132136) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598132120) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598176558) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205509) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138684) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192774) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205868) };
        row.SetValue(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130848) };
        row.SetValue(string.Empty);
        rows.Add(row);

        return rows;
    }
}
