using System;
using System.Collections.Generic;

public sealed partial class ReportBuilder
{
    public List<ReportRow2> BuildCatalog(DateTime date)
    {
        List<ReportRow2> rows = new List<ReportRow2>();
        ReportRow2 row;

        row = new ReportRow2 { Id = StringTable.akd(-598180885) };
        row.cto(SaveEntry(StringTable.akd(-598180885), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598188806) };
        row.cto(SaveEntry(StringTable.akd(-598188806), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192124) };
        row.cto(SaveEntry(StringTable.akd(-598192124), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192009) };
        row.cto(SaveEntry(StringTable.akd(-598192009), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130722) };
        row.cto(SaveEntry(StringTable.akd(-598130722), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130719) };
        row.cto(SaveEntry(StringTable.akd(-598130719), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130704) };
        row.cto(SaveEntry(StringTable.akd(-598130704), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130816) };
        row.cto(SaveEntry(StringTable.akd(-598130816), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130800) };
        row.cto(SaveEntry(StringTable.akd(-598130781), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598188168) };
        row.cto(SaveEntry(StringTable.akd(-598188168), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598188247) };
        row.cto(SaveEntry(StringTable.akd(-598188247), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598123722) };
        row.cto(SaveEntry(StringTable.akd(-598123722), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130766) };
        row.cto(SaveEntry(StringTable.akd(-598130766), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598162058) };
        row.cto(SaveEntry(StringTable.akd(-598162058), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131136) };
        row.cto(SaveEntry(StringTable.akd(-598131136), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598170064) };
        row.cto(SaveEntry(StringTable.akd(-598170064), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598169920) };
        row.cto(SaveEntry(StringTable.akd(-598169920), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598169901) };
        row.cto(SaveEntry(StringTable.akd(-598169901), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131119) };
        row.cto(SaveEntry(StringTable.akd(-598131119), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131104) };
        row.cto(SaveEntry(StringTable.akd(-598131104), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598167841) };
        row.cto(SaveEntry(StringTable.akd(-598167841), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131085) };
        row.cto(SaveEntry(StringTable.akd(-598131085), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131199) };
        row.cto(SaveEntry(StringTable.akd(-598131199), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131183) };
        row.cto(SaveEntry(StringTable.akd(-598131183), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131154) };
        row.cto(SaveEntry(StringTable.akd(-598131154), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205294) };
        row.cto(SaveEntry(StringTable.akd(-598205294), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131151) };
        row.cto(SaveEntry(StringTable.akd(-598131151), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598162370) };
        row.cto(SaveEntry(StringTable.akd(-598162370), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131007) };
        row.cto(SaveEntry(StringTable.akd(-598131007), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130992) };
        row.cto(SaveEntry(StringTable.akd(-598130992), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130973) };
        row.cto(SaveEntry(StringTable.akd(-598130973), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130958) };
        row.cto(SaveEntry(StringTable.akd(-598130958), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131067) };
        row.cto(SaveEntry(StringTable.akd(-598131067), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131052) };
        row.cto(SaveEntry(StringTable.akd(-598131052), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131033) };
        row.cto(SaveEntry(StringTable.akd(-598131033), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131018) };
        row.cto(SaveEntry(StringTable.akd(-598131018), null, null, null));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598204929) };
        row.cto(string.Format(StringTable.akd(-598203503), SaveEntry(StringTable.akd(-598188806), null, null, null), formatter.FormatDate(date)));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131367) };
        row.cto(string.Format(StringTable.akd(-598130575), SaveEntry(StringTable.akd(-598192009), null, null, null), SaveEntry(StringTable.akd(-598188806), null, null, null), SaveEntry(StringTable.akd(-598192124), null, null, null)));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598195034) };
        row.cto(labels.col(StringTable.akd(-598195034)));
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192960) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598180562) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598155853) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598212024) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192598) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192612) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598209589) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192388) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192484) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192470) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192456) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598193081) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192643) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598191976) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131350) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131336) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131338) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192626) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131452) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192418) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598197804) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192877) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205231) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598118369) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138783) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598171901) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138753) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598135498) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114962) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598200428) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192743) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598201656) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131438) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138867) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598179859) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131424) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115036) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115050) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598127529) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131394) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598179535) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598179615) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131252) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131238) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598118918) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598155777) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598155821) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598155807) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598119023) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131224) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598123986) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205405) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598123815) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598123817) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115766) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114948) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115062) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115048) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131226) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114880) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115022) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598167205) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131212) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131326) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131312) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131282) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598167105) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598115998) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131268) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598156453) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131638) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205433) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205419) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598118399) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598156089) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598156057) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598156153) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205431) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131624) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131626) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131612) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598163127) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598118187) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598167179) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114992) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131598) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598127501) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131712) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598202092) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205331) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192843) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131682) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131668) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192930) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192788) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192687) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131654) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131512) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131514) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192547) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131500) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131486) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131472) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598116424) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131570) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598114540) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598201405) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192711) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131556) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131542) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131528) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131530) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131900) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598200968) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205374) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131886) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598187592) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205278) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138646) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205257) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205597) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131872) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131955) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131948) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131919) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205602) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131752) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131736) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131720) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131832) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131816) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131800) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598131784) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598132152) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598132136) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598132120) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598176558) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205509) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598138684) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598192774) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598205868) };
        row.cto(string.Empty);
        rows.Add(row);

        row = new ReportRow2 { Id = StringTable.akd(-598130848) };
        row.cto(string.Empty);
        rows.Add(row);

        return rows;
    }
}
