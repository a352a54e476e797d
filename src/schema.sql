-- Database of the App.Records client (MySQL / MariaDB).
-- Create it with:  mariadb < src/schema.sql
CREATE DATABASE IF NOT EXISTS `records` CHARACTER SET utf8mb4;
USE `records`;

-- Login account of the database server (the same user and password as the program's user below).
CREATE USER IF NOT EXISTS 'sa'@'localhost' IDENTIFIED BY 'records';
GRANT ALL PRIVILEGES ON `records`.* TO 'sa'@'localhost';

CREATE TABLE `settings` (
  `SettingCode` VARCHAR(100) NOT NULL PRIMARY KEY,
  `SettingName` VARCHAR(255),
  `SettingValue` VARCHAR(100),
  `SettingNote` VARCHAR(50)
);

CREATE TABLE `users` (
  `UserCode` VARCHAR(20) NOT NULL PRIMARY KEY,
  `Password` VARCHAR(8),
  `FullName` VARCHAR(60),
  `Department` VARCHAR(40),
  `JobTitle` VARCHAR(40),
  `CachePath` VARCHAR(255),
  `Phone` VARCHAR(30),
  `Email` VARCHAR(80),
  `LanguageCode` VARCHAR(10),
  `IsActive` BIT(1),
  `UserNote` VARCHAR(255),
  `DataPath` VARCHAR(255),
  `ImageFolder` VARCHAR(60),
  `ImagePath` VARCHAR(255)
);

CREATE TABLE `menu` (
  `MenuId` INTEGER NOT NULL PRIMARY KEY,
  `MenuCode` VARCHAR(8) NOT NULL,
  `MenuTitle` VARCHAR(60),
  `MenuPrefix` VARCHAR(2),
  `Signature` VARCHAR(100),
  `IconFile` VARCHAR(100),
  `ImageFile` VARCHAR(100)
);

CREATE TABLE `rights` (
  `RightUser` VARCHAR(20) NOT NULL,
  `MenuNo` INTEGER NOT NULL,
  `Rights` VARCHAR(5),
  PRIMARY KEY (`RightUser`, `MenuNo`)
);

CREATE TABLE `LOGTABLE` (
  `CreatedAt` DATETIME,
  `CreatedDate` VARCHAR(20),
  `MachineName` VARCHAR(60),
  `UserName` VARCHAR(20),
  `Description` VARCHAR(255),
  `SyncID` VARCHAR(40)
);

CREATE TABLE `lists` (
  `ListPath` VARCHAR(60),
  `ListTitle` VARCHAR(100),
  `ListSubtitle` VARCHAR(100),
  `FromClause` VARCHAR(255),
  `WhereClause` VARCHAR(255),
  `GroupClause` VARCHAR(255),
  `OrderClause` VARCHAR(255),
  `PageSize` INTEGER,
  `LinkTemplate` VARCHAR(255),
  `ColorFunction` VARCHAR(60),
  `SelectionFunction` VARCHAR(60),
  `SearchEnabled` VARCHAR(5),
  `CloseEnabled` VARCHAR(5)
);

CREATE TABLE `listcolumns` (
  `ColumnList` VARCHAR(60),
  `ColumnNo` INTEGER,
  `ColumnDescription` VARCHAR(100),
  `ColumnWidth` INTEGER,
  `Expression` VARCHAR(255),
  `ColumnCaption` VARCHAR(60),
  `DataType` VARCHAR(1),
  `DefaultWidth` INTEGER,
  `ColumnFormat` VARCHAR(20),
  `HasTotal` INTEGER,
  `IsFilterable` INTEGER,
  `IsSortable` INTEGER,
  `ColumnMinWidth` INTEGER,
  `ColumnVisible` INTEGER
);

CREATE TABLE `listactions` (
  `ActionList` VARCHAR(60),
  `ActionCode` VARCHAR(3),
  `FunctionName` VARCHAR(60),
  `ActionCaption` VARCHAR(60),
  `ActionIcon` VARCHAR(100)
);

CREATE TABLE `listrights` (
  `RightList` VARCHAR(60),
  `RightUser` VARCHAR(20),
  `Rights` VARCHAR(5)
);

CREATE TABLE `constants` (
  `ConstName` VARCHAR(100),
  `ConstValue` VARCHAR(100),
  `ConstDescription` VARCHAR(100)
);

CREATE TABLE `items` (
  `Quantity` DECIMAL(15,2),
  `Code` VARCHAR(100),
  `Name` VARCHAR(100),
  `Caption` VARCHAR(100),
  `CompanyCode` VARCHAR(100),
  `ItemKind` VARCHAR(100),
  `Mode` VARCHAR(100),
  `TypeCode` VARCHAR(100),
  `Section` VARCHAR(100),
  `GroupCode` VARCHAR(100),
  `PartnerAccount` VARCHAR(100),
  `HistoryTime` VARCHAR(100),
  `EmpCostCenter` VARCHAR(100)
);

CREATE TABLE `ratecards` (
  `RateName` VARCHAR(100),
  `RateYear` VARCHAR(100),
  `Rate` DECIMAL(15,2),
  `RateCount` DECIMAL(15,2),
  `BaseRate` DECIMAL(15,2),
  `ExtraRate` DECIMAL(15,2)
);

CREATE TABLE `calendar` (
  `CalendarYear` INTEGER,
  `CalendarMonth` INTEGER,
  `Day01` VARCHAR(100),
  `Day02` VARCHAR(100),
  `Day03` VARCHAR(100),
  `Day04` VARCHAR(100),
  `Day05` VARCHAR(100),
  `Day06` VARCHAR(100),
  `Day07` VARCHAR(100),
  `Day08` VARCHAR(100),
  `Day09` VARCHAR(100),
  `Day10` VARCHAR(100),
  `Day11` VARCHAR(100),
  `Day12` VARCHAR(100),
  `Day13` VARCHAR(100),
  `Day14` VARCHAR(100),
  `Day15` VARCHAR(100),
  `Day16` VARCHAR(100),
  `Day17` VARCHAR(100),
  `Day18` VARCHAR(100),
  `Day19` VARCHAR(100),
  `Day20` VARCHAR(100),
  `Day21` VARCHAR(100),
  `Day22` VARCHAR(100),
  `Day23` VARCHAR(100),
  `Day24` VARCHAR(100),
  `Day25` VARCHAR(100),
  `Day26` VARCHAR(100),
  `Day27` VARCHAR(100),
  `Day28` VARCHAR(100),
  `Day29` VARCHAR(100),
  `Day30` VARCHAR(100),
  `Day31` VARCHAR(100),
  `MonthCode` VARCHAR(100),
  `Rate` DECIMAL(15,2),
  `RateCount` DECIMAL(15,2),
  `BaseRate` DECIMAL(15,2),
  `ExtraRate` DECIMAL(15,2)
);

CREATE TABLE `ledger` (
  `LedgerYear` VARCHAR(100),
  `LedgerPeriod` VARCHAR(100),
  `LedgerAccount` VARCHAR(100),
  `LedgerText` VARCHAR(100),
  `LedgerStatus` VARCHAR(1),
  `ArtNr` VARCHAR(20),
  `LedgerNote` VARCHAR(100),
  `Kasse` VARCHAR(20),
  `LedgerDebit` DECIMAL(15,2),
  `LedgerAmount` DECIMAL(15,2),
  `LedgerCredit` DECIMAL(15,2),
  `LedgerRounded` DECIMAL(15,2),
  `LedgerRef` VARCHAR(100)
);

CREATE TABLE `postings` (
  `EmployeeId` VARCHAR(100),
  `Year` DECIMAL(15,2),
  `Month` DECIMAL(15,2),
  `EntryKind` VARCHAR(100),
  `Account` VARCHAR(100),
  `Debit` DECIMAL(15,2),
  `Credit` DECIMAL(15,2),
  `Units` DECIMAL(15,2),
  `PeriodFrom` DATE,
  `OverrideAmount` DECIMAL(15,2),
  `PostingType` VARCHAR(100),
  `LineRef` DECIMAL(15,2),
  `Reference` VARCHAR(100),
  `Remark1` VARCHAR(100),
  `FirstTarget` DECIMAL(15,2),
  `SecondTarget` DECIMAL(15,2),
  `LineText` VARCHAR(100),
  `Remark2` VARCHAR(100),
  `PeriodTo` DATE,
  `Total` DECIMAL(15,2),
  `ChangedBy` VARCHAR(100),
  `ChangedOn` DATE,
  `YearTaxExtra` DECIMAL(15,2)
);

CREATE TABLE `overtime` (
  `PersonId` VARCHAR(100),
  `PeriodYear` INTEGER,
  `PeriodMonth` INTEGER,
  `Project` VARCHAR(100),
  `DayFrom` DECIMAL(15,2),
  `DayTo` DECIMAL(15,2),
  `Posted` BIT(1),
  `DayCode` VARCHAR(100),
  `ShiftNote` VARCHAR(100),
  `ItemCode` VARCHAR(100),
  `IsManual` VARCHAR(100),
  `RangeFlag` VARCHAR(100)
);

CREATE TABLE `monthtotals` (
  `TotalPerson` VARCHAR(100),
  `TotalYear` VARCHAR(100),
  `TotalMonth` VARCHAR(100),
  `TotalGroup` VARCHAR(100),
  `TotalKind` VARCHAR(100),
  `Hours` DECIMAL(15,2),
  `TotalAccount` DECIMAL(15,2),
  `Fee` DECIMAL(15,2),
  `MonthTotal` DECIMAL(15,2)
);

CREATE TABLE `expenses` (
  `PersonId` VARCHAR(100),
  `PeriodYear` INTEGER,
  `PeriodMonth` INTEGER,
  `Others` DECIMAL(15,2),
  `Smartphone` DECIMAL(15,2),
  `SlipTotal` DECIMAL(15,2),
  `Hotel` DECIMAL(15,2),
  `OtherCosts` DECIMAL(15,2),
  `Travel` DECIMAL(15,2),
  `Mobile` DECIMAL(15,2),
  `Internet` DECIMAL(15,2),
  `Tariff` DECIMAL(15,2),
  `FlatRate` DECIMAL(15,2),
  `Airtime` DECIMAL(15,2),
  `CarUse` DECIMAL(15,2),
  `Freight` DECIMAL(15,2),
  `PeriodFrom` DATE,
  `Meals` DECIMAL(15,2),
  `Fuel` DECIMAL(15,2),
  `Parking` DECIMAL(15,2),
  `Tolls` DECIMAL(15,2),
  `Taxi` DECIMAL(15,2),
  `Postage` DECIMAL(15,2)
);

CREATE TABLE `leaves` (
  `LeaveCode` VARCHAR(100),
  `LeaveFrom` DATE,
  `LeaveTo` DATE,
  `LeaveDays` DECIMAL(15,2)
);

CREATE TABLE `assignments` (
  `AssignName` VARCHAR(100),
  `AssignFrom` DATE,
  `AssignTo` DATE,
  `AssignOwner` VARCHAR(100),
  `AssignRole` VARCHAR(100)
);

CREATE TABLE `dosages` (
  `DosageItem` VARCHAR(100),
  `DosageForm` VARCHAR(100),
  `DosageGroup` VARCHAR(100),
  `DosageAmount` DECIMAL(15,2),
  `DosagePrice` DECIMAL(15,2)
);

CREATE TABLE `stockitems` (
  `StockStore` VARCHAR(100),
  `StockShelf` VARCHAR(100),
  `StockItem` VARCHAR(100),
  `StockCategory` VARCHAR(100),
  `StockQuantity` DECIMAL(15,2),
  `StockPrice` DECIMAL(15,2),
  `StockValue` DECIMAL(15,2),
  `StockActive` VARCHAR(1)
);

CREATE TABLE `allowances` (
  `AllowPerson` VARCHAR(100),
  `AllowYear` VARCHAR(100),
  `AllowKind` VARCHAR(100),
  `AllowSeq` VARCHAR(100),
  `AllowAmount` DECIMAL(15,2)
);

CREATE TABLE `transactions` (
  `TransBook` VARCHAR(100),
  `TransYear` VARCHAR(100),
  `TransNo` VARCHAR(100),
  `TransLine` VARCHAR(100),
  `TransCategory` VARCHAR(100),
  `TransSub` VARCHAR(100),
  `TransDebit` DECIMAL(15,2),
  `TransCredit` DECIMAL(15,2)
);

CREATE TABLE `tariffs` (
  `TariffCode` VARCHAR(100),
  `TariffRate` DECIMAL(15,2),
  `TariffAccount` VARCHAR(100)
);

CREATE TABLE `projects` (
  `ProjectCode` VARCHAR(100),
  `ProjectYear` VARCHAR(100),
  `ProjectPayType` VARCHAR(100),
  `ProjectOwner` VARCHAR(100),
  `ProjectRate` DECIMAL(15,2),
  `ProjectAccount` VARCHAR(100),
  `ProjectName` VARCHAR(100),
  `ProjectGroup` VARCHAR(100),
  `ProjectReason` VARCHAR(100)
);

CREATE TABLE `HesapPlanlari` (
  `Donem` VARCHAR(100),
  `KonutTipi` VARCHAR(100),
  `SiteKodu` VARCHAR(100),
  `BlokKodu` VARCHAR(100),
  `FirstLineAmount` DECIMAL(15,2),
  `SecondLineAmount` DECIMAL(15,2),
  `WeightedAmount` DECIMAL(15,2),
  `Tarih` DATE,
  `Gecikme1` DECIMAL(15,2),
  `Gecikme2` DECIMAL(15,2),
  `Gecikme3` DECIMAL(15,2),
  `GecikmeSonuAdet` DECIMAL(15,2),
  `DesHesapKodu` VARCHAR(20),
  `DesMerkezKodu` VARCHAR(20),
  `UpdatedOn` DATE,
  `EntryOn` DATE,
  `HpNote1` VARCHAR(100),
  `HpNote2` VARCHAR(100),
  `HpNote3` VARCHAR(100),
  `HpNote4` VARCHAR(100),
  `HpNote5` VARCHAR(100),
  `HpNote6` VARCHAR(100)
);

CREATE TABLE `accounts` (
  `AccountCode` VARCHAR(100),
  `AccountName` VARCHAR(100),
  `AccountContact` DECIMAL(15,2),
  `AccountGroup` VARCHAR(100),
  `AccountFlag18` VARCHAR(1),
  `AccountFlag27` VARCHAR(1),
  `AccountFlag28` VARCHAR(1),
  `AccountFlag29` VARCHAR(1),
  `AccountFlag15` VARCHAR(1),
  `AccountShort` VARCHAR(100),
  `AccountTitle` VARCHAR(100),
  `DocAccount` VARCHAR(100),
  `DocReference` VARCHAR(100),
  `AccountNotes` VARCHAR(100),
  `AccountExtra` VARCHAR(100),
  `AccountLevel` VARCHAR(100),
  `AccountRef` VARCHAR(100),
  `AccountValue` VARCHAR(100),
  `AccessGroup` VARCHAR(100),
  `PostingType` VARCHAR(100),
  `AccountGoal` VARCHAR(100),
  `AccountFlag01` VARCHAR(1),
  `AccountFlag02` VARCHAR(1),
  `AccountFlag03` VARCHAR(1),
  `AccountFlag04` VARCHAR(1),
  `AccountFlag05` VARCHAR(1),
  `AccountFlag06` VARCHAR(1),
  `AccountFlag07` VARCHAR(1),
  `AccountFlag08` VARCHAR(1),
  `AccountFlag09` VARCHAR(1),
  `AccountFlag10` VARCHAR(1),
  `AccountFlag11` VARCHAR(1),
  `AccountFlag12` VARCHAR(1),
  `AccountFlag13` VARCHAR(1),
  `AccountFlag14` VARCHAR(1),
  `AccountFlag16` VARCHAR(1),
  `AccountFlag17` VARCHAR(1),
  `AccountFlag19` VARCHAR(1),
  `AccountFlag20` VARCHAR(1),
  `AccountFlag21` VARCHAR(1),
  `AccountFlag22` VARCHAR(1),
  `AccountFlag24` VARCHAR(1),
  `AccountFlag26` VARCHAR(1),
  `AccountFlag23` VARCHAR(1),
  `AccountFlag25` VARCHAR(1)
);

CREATE TABLE `series` (
  `SeriesPrefix` VARCHAR(100),
  `SeriesNumber` VARCHAR(100),
  `SeriesName` VARCHAR(100)
);

CREATE TABLE `attendance` (
  `AttPerson` VARCHAR(100),
  `AttDate` DATE,
  `AttType` VARCHAR(100),
  `StartTime` VARCHAR(100),
  `WorkHours` DECIMAL(15,2),
  `AttRate` DECIMAL(15,2),
  `Absence` VARCHAR(100),
  `WorkCode` VARCHAR(100),
  `AttName` VARCHAR(100),
  `AttGroup` VARCHAR(100),
  `AttAccount` VARCHAR(100),
  `AttTariff` DECIMAL(15,2),
  `PlannedCode` VARCHAR(100),
  `EndTime` VARCHAR(100),
  `AttTotal` DECIMAL(15,2),
  `AttNote` VARCHAR(100),
  `AttRemark` VARCHAR(100),
  `TimeFrom` VARCHAR(100),
  `TimeTo` VARCHAR(100)
);

CREATE TABLE `workschedule` LIKE `attendance`;

CREATE TABLE `payslips` (
  `CarriedHours` DECIMAL(15,2),
  `SlipEmployee` VARCHAR(100),
  `SlipYear` INTEGER,
  `PeriodFrom` DATE,
  `CompanyCode` VARCHAR(100),
  `SlipMonth` INTEGER,
  `SlipKind` VARCHAR(100),
  `MainAmount` DECIMAL(15,2),
  `MainRate` DECIMAL(15,2),
  `PeriodTo` DATE,
  `WorkedDays` DECIMAL(15,2),
  `PaidLeaveDays` DECIMAL(15,2),
  `EmploymentType` VARCHAR(100),
  `BaseAmount` DECIMAL(15,2),
  `Subcategory` VARCHAR(100),
  `RangeFlag` VARCHAR(100),
  `SlipPayType` VARCHAR(100),
  `ScheduleCode` VARCHAR(100),
  `SlipTotal` DECIMAL(15,2),
  `SlipActive` VARCHAR(100),
  `SecondExtra` DECIMAL(15,2),
  `FirstExtra` DECIMAL(15,2),
  `SlipBank` VARCHAR(100),
  `TaxFlag` VARCHAR(100),
  `SlipStatus` VARCHAR(100),
  `InsuranceFlag` VARCHAR(100),
  `NoteCode` VARCHAR(100),
  `SlipGroup` VARCHAR(100),
  `CategoryCode` VARCHAR(100),
  `CostCenter` VARCHAR(100),
  `PensionFlag` VARCHAR(100),
  `TaxClass` VARCHAR(100),
  `TaxOffice` VARCHAR(100),
  `HealthFlag` VARCHAR(100),
  `SocialFlag` VARCHAR(100),
  `UnemploymentFlag` VARCHAR(100),
  `ChurchTaxFlag` VARCHAR(100),
  `StatusCode` DECIMAL(15,2),
  `RegionCode` VARCHAR(100),
  `Region` VARCHAR(100),
  `Quarter` DECIMAL(15,2),
  `LeaveKind` VARCHAR(3),
  `GroupNote` INTEGER,
  `RemarkCode` VARCHAR(100),
  `KindCode` INTEGER,
  `ValueType` VARCHAR(100),
  `ContractCode` INTEGER,
  `PositionCode` VARCHAR(100),
  `Percentage` DECIMAL(15,2),
  `InputKind` VARCHAR(100),
  `IsManual` VARCHAR(100),
  `ScheduleKey` VARCHAR(100),
  `DayCount` DECIMAL(15,2),
  `SickLeaveHours` DECIMAL(15,2),
  `HolidayDays` DECIMAL(15,2),
  `SickLeaveDays` DECIMAL(15,2),
  `UnpaidHours` DECIMAL(15,2),
  `UnpaidDays` DECIMAL(15,2),
  `HolidayHours` DECIMAL(15,2),
  `StandbyDays` DECIMAL(15,2),
  `PaidLeaveHours` DECIMAL(15,2),
  `CarriedRate` DECIMAL(15,2),
  `CarriedAmount` DECIMAL(15,2),
  `StandbyHours` DECIMAL(15,2),
  `NightHours` DECIMAL(15,2),
  `OvertimeHours` DECIMAL(15,2),
  `WorkedHours` DECIMAL(15,2),
  `PostalCode` VARCHAR(100),
  `DepartmentCode` DECIMAL(15,2),
  `AbsenceDays` DECIMAL(15,2),
  `StaffCategory` VARCHAR(100),
  `RelationId` VARCHAR(100),
  `SlipAccount` VARCHAR(100),
  `FlaggedDays` DECIMAL(15,2),
  `UnflaggedDays` DECIMAL(15,2),
  `CommissionBase` DECIMAL(15,2),
  `CommissionRate` DECIMAL(15,2),
  `Rate` DECIMAL(15,2),
  `BaseRate` DECIMAL(15,2)
);

CREATE TABLE `persons` (
  `Code` VARCHAR(100),
  `CompanyCode` VARCHAR(100),
  `TypeCode` VARCHAR(100),
  `ListNo` INTEGER,
  `Name` VARCHAR(100),
  `PersonCity` INTEGER,
  `ZipCode` VARCHAR(100),
  `PersonFunction` VARCHAR(100),
  `CardNote` VARCHAR(100),
  `PostalCode` VARCHAR(100),
  `IdNumber` VARCHAR(100),
  `GroupCode` VARCHAR(100),
  `Disabled` VARCHAR(1),
  `LeaveBalance` DECIMAL(15,2),
  `Caption` VARCHAR(100),
  `BirthDate` DATE,
  `BirthPlace` VARCHAR(100),
  `Street` VARCHAR(100),
  `HouseNo` VARCHAR(100),
  `FlatNo` VARCHAR(100),
  `CityName` VARCHAR(100),
  `HireDate` DATE,
  `EntryDate` DATE,
  `Position` VARCHAR(100),
  `Salary` DECIMAL(15,2),
  `Bonus` DECIMAL(15,2),
  `Allowance` DECIMAL(15,2),
  `PayType` VARCHAR(100),
  `FixedPay` DECIMAL(15,2),
  `WorkDays` DECIMAL(15,2),
  `LeaveDate` DATE,
  `PartTime` VARCHAR(100),
  `BankAccount` VARCHAR(100),
  `EmpStatus` VARCHAR(100),
  `EmpSubcategory` VARCHAR(100),
  `AltGroup` VARCHAR(100),
  `EmpGroup` VARCHAR(100),
  `ProjectGroup` VARCHAR(100),
  `EmpCostCenter` VARCHAR(100),
  `EmpStatusCode` INTEGER,
  `EmpRegionCode` VARCHAR(100),
  `EmpRegion` VARCHAR(100),
  `EmpKindCode` VARCHAR(100),
  `EmpPlace` VARCHAR(100),
  `AltRef` VARCHAR(100),
  `EmpInputKind` VARCHAR(100),
  `ManualEntry` VARCHAR(100),
  `ManualDefault` VARCHAR(100),
  `EmpScheduleKey` VARCHAR(100),
  `AltPostalCode` VARCHAR(100),
  `EmpPostalCode` VARCHAR(100),
  `EmpRangeFlag` VARCHAR(100),
  `RangeStart` VARCHAR(100),
  `AltStaffCategory` VARCHAR(100),
  `EmpStaffCategory` VARCHAR(100),
  `EmpPayFlag` VARCHAR(100),
  `FirstFrom` DATE,
  `FirstTo` DATE,
  `SecondFrom` DATE,
  `SecondTo` DATE,
  `ExitDate` DATE,
  `Section` VARCHAR(100),
  `BirthCountry` VARCHAR(100),
  `Citizenship` VARCHAR(100),
  `PartnerAccount` VARCHAR(100),
  `IID` VARCHAR(20),
  `ID0` VARCHAR(100),
  `ID1` VARCHAR(100),
  `ID2` VARCHAR(100),
  `ID3` VARCHAR(100),
  `BIRTHDAY` DATE,
  `FILES` VARCHAR(100),
  `CHKSYS` VARCHAR(20),
  `CHILD0` VARCHAR(100),
  `CHILD1` VARCHAR(100),
  `MOBILE` VARCHAR(30),
  `PHONE1` VARCHAR(30),
  `PHONE` VARCHAR(30),
  `EMAIL` VARCHAR(80),
  `UPDATE_DATE1` VARCHAR(255),
  `SP_QLAUDIT` VARCHAR(1),
  `CardValue` VARCHAR(100),
  `CreditLimit` VARCHAR(100),
  `CardRate` VARCHAR(100),
  `CardScale` VARCHAR(100),
  `Width` VARCHAR(100),
  `Height` VARCHAR(100),
  `Depth` VARCHAR(100),
  `CardItemCode` VARCHAR(100),
  `CardItemNote` VARCHAR(100),
  `CardPostalCode` VARCHAR(100),
  `CardRegion` VARCHAR(100),
  `FileNumber` VARCHAR(100),
  `TaxCode` VARCHAR(100),
  `Discount` DATE,
  `ExpiryDate` DATE,
  `Review` VARCHAR(100),
  `Closed` DATE,
  `ApprovedAmount` DECIMAL(15,2),
  `ShipVia` VARCHAR(100),
  `RefundAmount` DECIMAL(15,2),
  `Quantity` DECIMAL(15,2),
  `OpeningBalance` VARCHAR(100),
  `CurrentBalance` VARCHAR(100),
  `UnitPrice` DECIMAL(15,2),
  `CardDeposit` VARCHAR(100),
  `CardCredit` VARCHAR(100),
  `CardTurnover` VARCHAR(100),
  `CardInterest` VARCHAR(100),
  `CardFee` VARCHAR(100),
  `FirstFlag` VARCHAR(100),
  `SecondFlag` VARCHAR(100),
  `CardStatus` VARCHAR(100),
  `CardKind` VARCHAR(100),
  `Contact1` TEXT,
  `Contact2` VARCHAR(100),
  `Active` VARCHAR(100),
  `CardType` VARCHAR(100),
  `CardStatusCode` VARCHAR(100),
  `LastChange` DATE,
  `ExemptFlag` VARCHAR(100),
  `ContraAccount` VARCHAR(100),
  `Mode` VARCHAR(100),
  `ItemKind` VARCHAR(100),
  `HistoryTime` VARCHAR(100),
  `PersonJob` VARCHAR(100),
  `IncomeBase` DECIMAL(15,2),
  `IncomeExtra` DECIMAL(15,2),
  `IncomeBonus` DECIMAL(15,2),
  `IncomeOvertime` DECIMAL(15,2),
  `IncomeAllowance` DECIMAL(15,2),
  `IncomeOther1` DECIMAL(15,2),
  `IncomeOther2` DECIMAL(15,2),
  `SchedName` VARCHAR(100),
  `ContractEnd` DATE,
  `ListMark` VARCHAR(1),
  `ListText1` VARCHAR(100),
  `ListText2` VARCHAR(100),
  `RoundedTax` DECIMAL(15,2),
  `RoundedExtra` DECIMAL(15,2),
  `RoundedTotal` DECIMAL(15,2),
  `PaidHours` DECIMAL(15,2)
);

CREATE TABLE `payments` (
  `EmployeeId` VARCHAR(100),
  `Year` DECIMAL(15,2),
  `Month` DECIMAL(15,2),
  `EntryKind` VARCHAR(100),
  `Debit` DECIMAL(15,2),
  `Credit` DECIMAL(15,2)
);

CREATE TABLE `events` (
  `EventCode` VARCHAR(100),
  `EventPeriod` VARCHAR(100),
  `EventGroup` VARCHAR(100),
  `EventCategory` VARCHAR(100),
  `Item1Code` VARCHAR(100),
  `Item1From` VARCHAR(100),
  `Item1To` VARCHAR(100),
  `Item2Code` VARCHAR(100),
  `Item2From` VARCHAR(100),
  `Item2To` VARCHAR(100),
  `Item3Code` VARCHAR(100),
  `Item3From` VARCHAR(100),
  `Item3To` VARCHAR(100),
  `Item4Code` VARCHAR(100),
  `Item4From` VARCHAR(100),
  `Item4To` VARCHAR(100),
  `Item5Code` VARCHAR(100),
  `Item5From` VARCHAR(100),
  `Item5To` VARCHAR(100),
  `Item6Code` VARCHAR(100),
  `Item6From` VARCHAR(100),
  `Item6To` VARCHAR(100),
  `Start1` VARCHAR(100),
  `End1` VARCHAR(100),
  `Start2` VARCHAR(100),
  `End2` VARCHAR(100),
  `Start3` VARCHAR(100),
  `End3` VARCHAR(100),
  `WeightedDays1` DECIMAL(15,2),
  `WeightedDays2` DECIMAL(15,2),
  `EventRef` VARCHAR(100),
  `EventDate` DATE,
  `EventMonth` VARCHAR(100),
  `EventStart` VARCHAR(100),
  `EventEnd` VARCHAR(100),
  `EventNote` VARCHAR(100),
  `EventPlace` VARCHAR(100),
  `EventActive` VARCHAR(100),
  `EventCity` VARCHAR(100),
  `EventText1` VARCHAR(100),
  `EventText2` VARCHAR(100),
  `EventAmount` DECIMAL(15,2),
  `EventDate1` DATE,
  `EventDate2` DATE,
  `EventDate3` DATE,
  `EventDate4` DATE,
  `EventDate5` DATE,
  `EventDate6` DATE
);

CREATE TABLE `reportsettings` (
  `RsCode` VARCHAR(100),
  `Title` TEXT,
  `Details` TEXT,
  `PromptCode` VARCHAR(100)
);

CREATE TABLE `shifts` (
  `ShiftCode` VARCHAR(100),
  `Details` VARCHAR(100),
  `Title` VARCHAR(100),
  `ShiftStart` VARCHAR(100),
  `ShiftEnd` VARCHAR(100),
  `ShiftAbsence` VARCHAR(100),
  `ShiftNote` VARCHAR(100)
);

CREATE TABLE `accountlines` (
  `LineAccount` VARCHAR(100),
  `LineCode` VARCHAR(100),
  `LineName` VARCHAR(100)
);

CREATE TABLE `wages` (
  `WageEmployee` VARCHAR(100),
  `WageYear` VARCHAR(100),
  `WageMonth` VARCHAR(100),
  `WageDay` VARCHAR(100),
  `WageSource` VARCHAR(100),
  `WageAmount` DECIMAL(15,2),
  `WageValue` DECIMAL(15,2),
  `WageDivisor` DECIMAL(15,2),
  `WageCode` VARCHAR(100),
  `WageOrigin` DECIMAL(15,2)
);

CREATE TABLE `history` (
  `HistPerson` VARCHAR(100),
  `HistDate` DATE,
  `HistEmployer` VARCHAR(100),
  `HistName` VARCHAR(100),
  `MinValue` DECIMAL(15,2),
  `Unit` VARCHAR(100),
  `MaxValue` DECIMAL(15,2),
  `Scale` DECIMAL(15,2),
  `HistStreet` VARCHAR(100),
  `HistHouse` VARCHAR(100),
  `HistCity` VARCHAR(100),
  `Category` VARCHAR(100),
  `Remark` VARCHAR(100),
  `Origin` VARCHAR(100),
  `HistCode` VARCHAR(100),
  `HistValue` VARCHAR(100),
  `HistRegNo` VARCHAR(100),
  `HistReference` VARCHAR(100),
  `HistRemark` VARCHAR(100),
  `HistTown` VARCHAR(100),
  `HistAddress` VARCHAR(100),
  `HistZip` VARCHAR(100),
  `HistFrom` DATE,
  `HistTo` DATE,
  `HistRenewal` DATE,
  `HistActive` VARCHAR(1),
  `HistKind` VARCHAR(100),
  `HistCompany` VARCHAR(100),
  `HistRegister` VARCHAR(100)
);

CREATE TABLE `notes` (
  `NotePerson` VARCHAR(100),
  `NoteText` VARCHAR(255)
);

CREATE TABLE `limits` (
  `LimitTitle` VARCHAR(100),
  `LimitGroup` VARCHAR(100),
  `LimitCode` VARCHAR(100),
  `LimitCategory` VARCHAR(100),
  `LimitKind` VARCHAR(100),
  `LimitScale` DECIMAL(15,2),
  `LimitUnit` VARCHAR(100),
  `LimitMin` DECIMAL(15,2),
  `LimitMax` DECIMAL(15,2),
  `LimitNote` VARCHAR(100),
  `LimitSource` VARCHAR(100),
  `LimitOffset` DECIMAL(15,2),
  `LimitAccount` VARCHAR(100),
  `LimitValue` DECIMAL(15,2),
  `LimitLabel` VARCHAR(100),
  `LimitText` VARCHAR(100),
  `LimitNature` VARCHAR(100),
  `LimitTotal` DECIMAL(15,2),
  `LimitLocked` VARCHAR(1)
);

CREATE TABLE `gradelimits` (
  `LimitTitle` VARCHAR(100),
  `GradeCode` VARCHAR(100),
  `LimitGroup` VARCHAR(100),
  `GradeUnit` VARCHAR(100),
  `GradeMin` DECIMAL(15,2),
  `GradeMax` DECIMAL(15,2),
  `GradeScale` DECIMAL(15,2),
  `GradeNote` VARCHAR(100),
  `GradeSource` VARCHAR(100),
  `GradeCategory` VARCHAR(100),
  `GradeAccount` VARCHAR(100),
  `LimitValue` DECIMAL(15,2),
  `LimitLabel` VARCHAR(100)
);

CREATE TABLE `payrollsettings` (
  `PsEmployee` VARCHAR(100),
  `PsYear` VARCHAR(100),
  `PsMonth` VARCHAR(100),
  `PsKind` VARCHAR(100),
  `PsTaxOffice` VARCHAR(100),
  `PsValueType` VARCHAR(100),
  `PsTaxClass` VARCHAR(100),
  `PsChurchTax` VARCHAR(100),
  `PsHealth` VARCHAR(100),
  `PsTax` VARCHAR(100),
  `PsPension` VARCHAR(100),
  `PsSocial` VARCHAR(100),
  `PsInsurance` VARCHAR(100),
  `PsUnemployment` VARCHAR(100),
  `PsNote` VARCHAR(100)
);

CREATE TABLE `slipmembers` (
  `SmEmployee` VARCHAR(100),
  `SmYear` VARCHAR(100),
  `SmMonth` VARCHAR(100),
  `SmKind` VARCHAR(100),
  `SmMember` VARCHAR(100),
  `SmCode` VARCHAR(100),
  `SmValue` VARCHAR(100)
);

CREATE TABLE `reportlines` (
  `RlItem` VARCHAR(100),
  `RlCode` VARCHAR(100),
  `RlYear` VARCHAR(100),
  `RlType` VARCHAR(100),
  `RlCategory` VARCHAR(100),
  `RvKey` VARCHAR(100),
  `RlLine` INTEGER,
  `RlText` VARCHAR(255)
);

CREATE TABLE `reportvalues` (
  `RlCode` VARCHAR(100),
  `RlYear` VARCHAR(100),
  `RvKey` VARCHAR(100),
  `RvValue` DECIMAL(15,2)
);

CREATE TABLE `surgeries` (
  `CaseCost` DECIMAL(15,2),
  `SurgHospital` VARCHAR(100),
  `SurgMaster` VARCHAR(100),
  `SurgType` VARCHAR(100),
  `CaseCount` INTEGER
);

CREATE TABLE `surveys` (
  `SurveyHospital` VARCHAR(100),
  `SurveyMaster` VARCHAR(100),
  `SurveyValue1` DECIMAL(15,2),
  `SurveyValue2` DECIMAL(15,2),
  `SurveyValue3` DECIMAL(15,2),
  `SurveyValue4` DECIMAL(15,2),
  `SurveyValue5` DECIMAL(15,2),
  `SurveyValue6` DECIMAL(15,2),
  `SurveyValue7` DECIMAL(15,2),
  `SurveyValue8` DECIMAL(15,2),
  `SurveyValue9` DECIMAL(15,2),
  `SurveyValue10` DECIMAL(15,2),
  `SurveyValue11` DECIMAL(15,2),
  `SurveyValue12` DECIMAL(15,2),
  `SurveyValue13` DECIMAL(15,2),
  `SurveyValue14` DECIMAL(15,2),
  `SurveyValue15` DECIMAL(15,2),
  `SurveyValue16` DECIMAL(15,2)
);

CREATE TABLE `reportlists` (
  `RlsCode` VARCHAR(100),
  `RlsHost` VARCHAR(100),
  `RlsItem` VARCHAR(100),
  `RlsOwner` VARCHAR(100),
  `RlsSelected` VARCHAR(1),
  `RlCategory` VARCHAR(100)
);

CREATE TABLE `insurance` (
  `InsEmployee` VARCHAR(100),
  `InsYear` VARCHAR(100),
  `InsMonth` VARCHAR(100),
  `InsText5` VARCHAR(100),
  `InsSerial` INTEGER,
  `InsText1` VARCHAR(100),
  `InsDate1` DATE,
  `InsDate2` DATE,
  `InsDate3` DATE,
  `InsDate4` DATE,
  `InsText2` VARCHAR(100),
  `InsText3` VARCHAR(100),
  `InsText4` VARCHAR(100),
  `InsValue1` DECIMAL(15,2),
  `InsValue2` DECIMAL(15,2),
  `InsDate5` DATE,
  `InsDate6` DATE,
  `InsText6` VARCHAR(100),
  `InsText7` VARCHAR(100),
  `InsDate7` DATE,
  `InsDate8` DATE,
  `InsDate9` DATE,
  `InsDate10` DATE
);

CREATE TABLE `ledgerreport` (
  `LrPartner` VARCHAR(100),
  `LrSection` VARCHAR(100),
  `LrField` VARCHAR(100),
  `LrValue` VARCHAR(100)
);

CREATE TABLE `documents` (
  `Year` DECIMAL(15,2),
  `Month` DECIMAL(15,2),
  `Account` VARCHAR(100),
  `DocStatus` VARCHAR(1),
  `EntryDate` DATE,
  `AccountName` VARCHAR(100),
  `DocReference` VARCHAR(100),
  `ItemKind` VARCHAR(100),
  `DocAccount` VARCHAR(100),
  `DocAmount` DECIMAL(15,2),
  `Name` VARCHAR(100),
  `EntryKind` VARCHAR(100),
  `ContraAccount` VARCHAR(100),
  `DocPartner` VARCHAR(100),
  `DocYear` VARCHAR(100),
  `DocPeriod` VARCHAR(100),
  `DocNote` VARCHAR(100),
  `DocRemark` VARCHAR(100),
  `ReturnCode` VARCHAR(100),
  `DocumentCode` VARCHAR(100)
);

CREATE TABLE `postingtexts` (
  `PtCode` VARCHAR(100),
  `PtName` VARCHAR(100),
  `PtAccount` VARCHAR(100),
  `PtDescription` VARCHAR(100)
);

CREATE TABLE `personhistory` (
  `Code` VARCHAR(100),
  `HistoryNo` INTEGER,
  `ExpiryDate` DATE,
  `HireDate` DATE,
  `EntryDate` DATE,
  `EmpCostCenter` VARCHAR(100),
  `LastChange` DATE,
  `LeaveDate` DATE,
  `HistoryTime` VARCHAR(100),
  `UPDATE_DATE1` VARCHAR(255),
  `ID1` VARCHAR(100),
  `Quantity` DECIMAL(15,2),
  `OpeningBalance` VARCHAR(100),
  `CurrentBalance` VARCHAR(100),
  `RefundAmount` DECIMAL(15,2),
  `UnitPrice` DECIMAL(15,2),
  `Bonus` DECIMAL(15,2),
  `Allowance` DECIMAL(15,2),
  `FixedPay` DECIMAL(15,2),
  `CardDeposit` VARCHAR(100),
  `CardCredit` VARCHAR(100),
  `CardTurnover` VARCHAR(100),
  `CardInterest` VARCHAR(100),
  `CardFee` VARCHAR(100),
  `LeaveBalance` DECIMAL(15,2),
  `BIRTHDAY` DATE,
  `PrevFirstFlag` VARCHAR(100),
  `PrevRangeStart` VARCHAR(100),
  `PrevStatus` VARCHAR(100),
  `PrevShipVia` VARCHAR(100),
  `PrevEmail` VARCHAR(100),
  `PrevKind` VARCHAR(100),
  `PrevDepth` VARCHAR(100),
  `PrevContact1` VARCHAR(100),
  `PrevContact2` VARCHAR(100),
  `EmpScheduleKey` VARCHAR(100),
  `FirstFlag` VARCHAR(100),
  `ManualDefault` VARCHAR(100),
  `SecondFlag` VARCHAR(100),
  `RangeStart` VARCHAR(100)
);

CREATE TABLE `contacts` (
  `ContactCode` VARCHAR(100),
  `ContactName` VARCHAR(100),
  `ContactFlag` VARCHAR(1)
);

CREATE TABLE `taxbands` (
  `BandFrom` DECIMAL(15,2),
  `BandTo` DECIMAL(15,2),
  `BandRate` DECIMAL(15,2),
  `BandAmount` DECIMAL(15,2)
);

CREATE TABLE `cities` (
  `CityCode` VARCHAR(100),
  `CityName` VARCHAR(100)
);

CREATE TABLE `functions` (
  `FunctionTitle` VARCHAR(100),
  `FunctionPhone` VARCHAR(100),
  `FunctionEmail` VARCHAR(100),
  `FunctionAddress` VARCHAR(100),
  `FunctionCode` VARCHAR(100),
  `Citizenship` VARCHAR(100)
);

CREATE TABLE `notecodes` (
  `NoteValue` VARCHAR(100),
  `NoteKey` VARCHAR(100)
);

CREATE TABLE `ratesteps` (
  `StepFrom` DECIMAL(15,2),
  `StepTo` DECIMAL(15,2),
  `StepRate` DECIMAL(15,2)
);

CREATE TABLE `periods` (
  `PeriodCode` VARCHAR(100),
  `PeriodName` VARCHAR(100),
  `ParentCode` VARCHAR(100)
);

CREATE TABLE `positions` (
  `PosCode` VARCHAR(100),
  `PosFlag` VARCHAR(1),
  `PosName` VARCHAR(100),
  `PosFlag1` VARCHAR(100),
  `PosFlag2` VARCHAR(100),
  `PosFlag3` VARCHAR(100),
  `EmpPayFlag` VARCHAR(100),
  `PosFlag5` VARCHAR(100),
  `PosFlag6` VARCHAR(100),
  `PosFlag8` VARCHAR(100),
  `PosFlag9` VARCHAR(100),
  `PosFlag10` VARCHAR(100),
  `PosCategory` DECIMAL(15,2),
  `WorkDays` DECIMAL(15,2),
  `PosTypeFlag` VARCHAR(1),
  `CITYID` VARCHAR(100),
  `LOCATION_ARE` VARCHAR(100),
  `LIMITPLV` DECIMAL(15,2)
);

CREATE TABLE `flags` (
  `FlagId` VARCHAR(100),
  `FlagName` VARCHAR(100),
  `FlagContact` VARCHAR(100),
  `FlagActive` VARCHAR(1)
);

CREATE TABLE `units` (
  `UnitCode` VARCHAR(100),
  `UnitName` VARCHAR(100)
);

CREATE TABLE `grades` (
  `GradeName` VARCHAR(100),
  `GradeValue` VARCHAR(100)
);

CREATE TABLE `insurancecodes` (
  `InsCode` VARCHAR(100),
  `InsCodeName` VARCHAR(100)
);

CREATE TABLE `workcodes` (
  `WorkCodeKey` VARCHAR(100),
  `WorkCodeName` VARCHAR(100)
);

CREATE TABLE `groupcodes` (
  `GroupKey` VARCHAR(100),
  `GroupName` VARCHAR(100)
);

CREATE TABLE `categories` (
  `CategoryId` VARCHAR(100),
  `CategoryName` VARCHAR(100)
);

CREATE TABLE `holidays` (
  `HolidayDate` VARCHAR(10),
  `HolidayName` VARCHAR(100)
);

CREATE TABLE `banks` (
  `BankCode` VARCHAR(100),
  `BankName` VARCHAR(100)
);

CREATE TABLE `transsubs` (
  `TransSubText` VARCHAR(100),
  `TransSubCode` VARCHAR(100),
  `TransSubAmount` DECIMAL(15,2)
);

CREATE TABLE `itemcodes` (
  `ItemCodeKey` VARCHAR(100),
  `ItemCodeText` VARCHAR(100)
);

CREATE TABLE `personlinks` (
  `LinkPerson` VARCHAR(100),
  `LinkTarget` DATE
);

CREATE TABLE `WIP_LINE_INFO` (
  `LINE_CD` VARCHAR(20),
  `LINE_NM` VARCHAR(100),
  `LOT_QTY` DECIMAL(15,2),
  `LOT_NO_RULE` VARCHAR(100),
  `MODEL_CD` VARCHAR(20)
);

CREATE TABLE `pricelist` (
  `PriceCode` VARCHAR(100),
  `PriceName` VARCHAR(100),
  `PriceAmount` DECIMAL(15,2),
  `PriceQuantity` DECIMAL(15,2),
  `CommissionBase` DECIMAL(15,2),
  `CommissionRate` DECIMAL(15,2)
);

CREATE TABLE `bookings` (
  `BookingKey` VARCHAR(100),
  `BookingName` VARCHAR(100),
  `BookingAccount1` VARCHAR(100),
  `BookingAccount2` VARCHAR(100),
  `BookingAccount3` VARCHAR(100),
  `BookingAccount4` VARCHAR(100),
  `BookingTotal` VARCHAR(100),
  `BookingTax` DECIMAL(15,2),
  `BookingAccount5` VARCHAR(100),
  `BookingComment` VARCHAR(100),
  `BookingActive` VARCHAR(1)
);

CREATE TABLE `addresses` (
  `AddressCode` VARCHAR(100),
  `AddressLine` VARCHAR(100),
  `AddressDetail` VARCHAR(100),
  `AddressNote` VARCHAR(100)
);

CREATE TABLE `exprates` (
  `ExpRateYear` VARCHAR(100),
  `ExpRateKind` VARCHAR(100),
  `ExpRateValue` DECIMAL(15,2)
);

CREATE TABLE `exportlog` (
  `ExpBatch` VARCHAR(100),
  `ExpDate` DATE,
  `ExpFrom` VARCHAR(100),
  `ExpTo` VARCHAR(100),
  `ExpYear` VARCHAR(100),
  `ExpMonth` VARCHAR(100),
  `ExpFile` VARCHAR(255),
  `ExpMachine` VARCHAR(100),
  `ExpUser` VARCHAR(100),
  `ExpLines` VARCHAR(100),
  `ExpFlag` VARCHAR(1)
);

CREATE TABLE `counters` (
  `CounterKey` VARCHAR(100),
  `CounterValue` INTEGER
);

CREATE TABLE `partners` (
  `PartnerId` VARCHAR(100),
  `PartnerName` VARCHAR(100),
  `PartnerCode` VARCHAR(100),
  `PartnerAddress` VARCHAR(100),
  `PartnerCity` VARCHAR(100),
  `PartnerState` VARCHAR(100),
  `PartnerZip` VARCHAR(100),
  `PartnerPhone` VARCHAR(100),
  `PartnerFax` VARCHAR(100),
  `PartnerActive` VARCHAR(1),
  `GridCode` VARCHAR(100)
);

CREATE TABLE `reportitems` (
  `RiName` VARCHAR(100),
  `RiCode` VARCHAR(100),
  `RiText` VARCHAR(100)
);

CREATE TABLE `tariffitems` (
  `TiId` VARCHAR(100),
  `TiName` VARCHAR(100),
  `TiCode` VARCHAR(100),
  `TiAmount` DECIMAL(15,2),
  `TiCategory` VARCHAR(100)
);

CREATE TABLE `personperiods` (
  `PpPerson` VARCHAR(100),
  `PpYear` VARCHAR(100),
  `PpPeriod` VARCHAR(100),
  `PpTotal` DECIMAL(15,2),
  `PpHours` DECIMAL(15,2),
  `PpDays` DECIMAL(15,2),
  `PpAmount` DECIMAL(15,2),
  `PpRate` DECIMAL(15,2)
);

CREATE TABLE `itemtexts` (
  `Code` VARCHAR(100),
  `TextSource` VARCHAR(100),
  `IndicationText` TEXT,
  `ContraindicationText` TEXT,
  `InteractionText` TEXT,
  `DosageText` TEXT
);

CREATE TABLE `personnotes` (
  `PnSeq` INTEGER,
  `PnPerson` VARCHAR(100),
  `PnName` VARCHAR(100),
  `PnAmount` DECIMAL(15,2),
  `PnRate` DECIMAL(15,2),
  `PnDate` DATE
);

CREATE TABLE `personevents` (
  `PeId` VARCHAR(100),
  `PeDate` DATE,
  `PeDescription` VARCHAR(100),
  `PeNote` VARCHAR(100),
  `PeReference` VARCHAR(100)
);

CREATE TABLE `tariffgroups` (
  `TgCode` VARCHAR(100),
  `TgName` VARCHAR(100)
);

CREATE TABLE `reporttypes` (
  `RtCode` VARCHAR(100),
  `RtName` VARCHAR(100)
);

CREATE TABLE `templates` (
  `TemplateText` TEXT,
  `Code` VARCHAR(100),
  `TemplateGroup` VARCHAR(100),
  `CompanyCode` VARCHAR(100),
  `Name` VARCHAR(100)
);

CREATE TABLE `paytypes` (
  `PayTypeName` VARCHAR(100),
  `PayTypeCode` VARCHAR(100)
);

CREATE TABLE `schedules` (
  `SchedName` VARCHAR(100),
  `SchedCode` VARCHAR(100)
);

CREATE TABLE `extralines` (
  `EmployeeId` VARCHAR(100),
  `Year` DECIMAL(15,2),
  `Month` DECIMAL(15,2),
  `EntryKind` VARCHAR(100),
  `Account` VARCHAR(100),
  `Debit` DECIMAL(15,2),
  `Units` DECIMAL(15,2),
  `LineText` VARCHAR(100),
  `ChangedBy` VARCHAR(100),
  `ChangedOn` DATE
);

CREATE TABLE `worklog` (
  `ItemCode` VARCHAR(100),
  `Name` VARCHAR(100),
  `ShiftCode` VARCHAR(100),
  `ShiftNote` VARCHAR(100),
  `ShiftStart` VARCHAR(100),
  `ShiftEnd` VARCHAR(100),
  `ShiftAbsence` VARCHAR(100),
  `ShiftOrder` INTEGER
);

CREATE TABLE `jobtitles` (
  `JobCode` VARCHAR(100),
  `Position` VARCHAR(100)
);

CREATE TABLE `owners` (
  `OwnerCode` VARCHAR(100),
  `OwnerName` VARCHAR(100)
);

CREATE TABLE `statuses` (
  `StatusKey` VARCHAR(100),
  `StatusName` VARCHAR(100),
  `StatusAmount` DECIMAL(15,2),
  `StatusFactor` DECIMAL(15,2)
);

CREATE TABLE `subcategories` (
  `SubcatCode` VARCHAR(100),
  `SubcatName` VARCHAR(100)
);

CREATE TABLE `accrualtypes` (
  `AccrualCode` VARCHAR(100),
  `AccrualName` VARCHAR(100)
);

CREATE TABLE `shiftcalendar` (
  `CalendarYear` INTEGER,
  `CalendarMonth` INTEGER,
  `Day01` VARCHAR(100),
  `Day02` VARCHAR(100),
  `Day03` VARCHAR(100),
  `Day04` VARCHAR(100),
  `Day05` VARCHAR(100),
  `Day06` VARCHAR(100),
  `Day07` VARCHAR(100),
  `Day08` VARCHAR(100),
  `Day09` VARCHAR(100),
  `Day10` VARCHAR(100),
  `Day11` VARCHAR(100),
  `Day12` VARCHAR(100),
  `Day13` VARCHAR(100),
  `Day14` VARCHAR(100),
  `Day15` VARCHAR(100),
  `Day16` VARCHAR(100),
  `Day17` VARCHAR(100),
  `Day18` VARCHAR(100),
  `Day19` VARCHAR(100),
  `Day20` VARCHAR(100),
  `Day21` VARCHAR(100),
  `Day22` VARCHAR(100),
  `Day23` VARCHAR(100),
  `Day24` VARCHAR(100),
  `Day25` VARCHAR(100),
  `Day26` VARCHAR(100),
  `Day27` VARCHAR(100),
  `Day28` VARCHAR(100),
  `Day29` VARCHAR(100),
  `Day30` VARCHAR(100),
  `Day31` VARCHAR(100)
);

CREATE TABLE `shiftcalendare` LIKE `shiftcalendar`;

CREATE TABLE `personkinds` (
  `PersonId` VARCHAR(100),
  `EmpKindCode` VARCHAR(100)
);

-- First start: one user (user sa, password records; the password is stored as LoginWindow decodes it).
INSERT INTO `users` (`UserCode`, `Password`, `FullName`, `IsActive`, `ImageFolder`, `ImagePath`)
VALUES ('sa', 'tfftvlz&', 'Administrator', 1, 'Images', '.\\');

-- Menu of the main window: one item for each command of FunctionRegistry, in four groups.
INSERT INTO `menu` (`MenuId`, `MenuCode`, `MenuTitle`, `MenuPrefix`, `Signature`, `IconFile`, `ImageFile`) VALUES
  (1, '00000000', 'Records', '01', '', '', ''),
  (2, '00000000', 'Reports', '02', '', '', ''),
  (3, '00000000', 'Import and export', '03', '', '', ''),
  (4, '00000000', 'System', '04', '', '', ''),
  (5, '00010000', 'Query window', '00', 'QUERYWINDOW()', '', ''),
  (6, '00010000', 'Record editor window', '00', 'RECORDEDITORWINDOW()', '', ''),
  (7, '00010000', 'Record editor window 7', '00', 'RECORDEDITORWINDOW7()', '', ''),
  (8, '00010000', 'Grid window 2', '00', 'GRIDWINDOW2()', '', ''),
  (9, '00010000', 'Query result window', '00', 'QUERYRESULTWINDOW()', '', ''),
  (10, '00010000', 'Grid window', '00', 'GRIDWINDOW()', '', ''),
  (11, '00010000', 'Record list window', '00', 'RECORDLISTWINDOW()', '', ''),
  (12, '00010000', 'Record list window 2', '00', 'RECORDLISTWINDOW2()', '', ''),
  (13, '00010000', 'Command window', '00', 'COMMANDWINDOW()', '', ''),
  (14, '00010000', 'Order entry window', '00', 'ORDERENTRYWINDOW()', '', ''),
  (15, '00010000', 'Options window', '00', 'OPTIONSWINDOW()', '', ''),
  (16, '00010000', 'Lookup window', '00', 'LOOKUPWINDOW()', '', ''),
  (17, '00010000', 'Search window', '00', 'SEARCHWINDOW()', '', ''),
  (18, '00020000', 'Report window 8', '00', 'REPORTWINDOW8()', '', ''),
  (19, '00020000', 'Report window 10', '00', 'REPORTWINDOW10()', '', ''),
  (20, '00020000', 'Report window 6', '00', 'REPORTWINDOW6()', '', ''),
  (21, '00020000', 'Report window 14', '00', 'REPORTWINDOW14()', '', ''),
  (22, '00020000', 'Report window 9', '00', 'REPORTWINDOW9()', '', ''),
  (23, '00020000', 'Report window 4', '00', 'REPORTWINDOW4()', '', ''),
  (24, '00020000', 'Report window 13', '00', 'REPORTWINDOW13()', '', ''),
  (25, '00020000', 'Report window 12', '00', 'REPORTWINDOW12()', '', ''),
  (26, '00020000', 'Report window', '00', 'REPORTWINDOW()', '', ''),
  (27, '00020000', 'Report window 15', '00', 'REPORTWINDOW15()', '', ''),
  (28, '00020000', 'Report window 16', '00', 'REPORTWINDOW16()', '', ''),
  (29, '00020000', 'Report window 5', '00', 'REPORTWINDOW5()', '', ''),
  (30, '00020000', 'Report preview window', '00', 'REPORTPREVIEWWINDOW()', '', ''),
  (31, '00020000', 'Report window 7', '00', 'REPORTWINDOW7()', '', ''),
  (32, '00020000', 'Report window 2', '00', 'REPORTWINDOW2()', '', ''),
  (33, '00020000', 'Report window 11', '00', 'REPORTWINDOW11()', '', ''),
  (34, '00020000', 'Report window 17', '00', 'REPORTWINDOW17()', '', ''),
  (35, '00020000', 'Report 01', '00', 'REPORT01()', '', ''),
  (36, '00020000', 'Report 02', '00', 'REPORT02()', '', ''),
  (37, '00020000', 'Report 03', '00', 'REPORT03()', '', ''),
  (38, '00020000', 'Report 04', '00', 'REPORT04()', '', ''),
  (39, '00020000', 'Report 05', '00', 'REPORT05()', '', ''),
  (40, '00020000', 'Report 06', '00', 'REPORT06()', '', ''),
  (41, '00020000', 'Report 07', '00', 'REPORT07()', '', ''),
  (42, '00020000', 'Report 08', '00', 'REPORT08()', '', ''),
  (43, '00020000', 'Report 09', '00', 'REPORT09()', '', ''),
  (44, '00020000', 'Report 10', '00', 'REPORT10()', '', ''),
  (45, '00020000', 'Report 11', '00', 'REPORT11()', '', ''),
  (46, '00020000', 'Report 12', '00', 'REPORT12()', '', ''),
  (47, '00020000', 'Report 13', '00', 'REPORT13()', '', ''),
  (48, '00020000', 'Report 14', '00', 'REPORT14()', '', ''),
  (49, '00020000', 'Report 16', '00', 'REPORT16()', '', ''),
  (50, '00020000', 'Report 15', '00', 'REPORT15()', '', ''),
  (51, '00020000', 'Report window 3', '00', 'REPORTWINDOW3()', '', ''),
  (52, '00020000', 'Query report window 2', '00', 'QUERYREPORTWINDOW2()', '', ''),
  (53, '00020000', 'Yearly report window', '00', 'YEARLYREPORTWINDOW()', '', ''),
  (54, '00020000', 'Report editor window', '00', 'REPORTEDITORWINDOW()', '', ''),
  (55, '00020000', 'Template print window', '00', 'TEMPLATEPRINTWINDOW()', '', ''),
  (56, '00030000', 'Export window 3', '00', 'EXPORTWINDOW3()', '', ''),
  (57, '00030000', 'Export window 5', '00', 'EXPORTWINDOW5()', '', ''),
  (58, '00030000', 'Query export window', '00', 'QUERYEXPORTWINDOW()', '', ''),
  (59, '00030000', 'Export window 6', '00', 'EXPORTWINDOW6()', '', ''),
  (60, '00030000', 'Import window', '00', 'IMPORTWINDOW()', '', ''),
  (61, '00030000', 'Export window', '00', 'EXPORTWINDOW()', '', ''),
  (62, '00030000', 'Report export window', '00', 'REPORTEXPORTWINDOW()', '', ''),
  (63, '00030000', 'File save window', '00', 'FILESAVEWINDOW()', '', ''),
  (64, '00040000', 'Settings window', '00', 'SETTINGSWINDOW()', '', ''),
  (65, '00040000', 'Confirmation dialog', '00', 'CONFIRMATIONDIALOG()', '', ''),
  (66, '00040000', 'Database reset window', '00', 'DATABASERESETWINDOW()', '', ''),
  (67, '00040000', 'Path picker window 4', '00', 'PATHPICKERWINDOW4()', '', ''),
  (68, '00040000', 'Path picker window 3', '00', 'PATHPICKERWINDOW3()', '', ''),
  (69, '00040000', 'Options window 2', '00', 'OPTIONSWINDOW2()', '', ''),
  (70, '00040000', 'Settings window 2', '00', 'SETTINGSWINDOW2()', '', ''),
  (71, '00040000', 'Run', '00', 'RUN()', '', ''),
  (72, '00040000', 'Connection test window', '00', 'CONNECTIONTESTWINDOW()', '', ''),
  (73, '00040000', 'Language', '00', 'LANGUAGE()', '', '');

-- Rights of the first user on every menu item.
INSERT INTO `rights` (`RightUser`, `MenuNo`, `Rights`) VALUES
  ('sa', 1, 'IIIII'),
  ('sa', 2, 'IIIII'),
  ('sa', 3, 'IIIII'),
  ('sa', 4, 'IIIII'),
  ('sa', 5, 'IIIII'),
  ('sa', 6, 'IIIII'),
  ('sa', 7, 'IIIII'),
  ('sa', 8, 'IIIII'),
  ('sa', 9, 'IIIII'),
  ('sa', 10, 'IIIII'),
  ('sa', 11, 'IIIII'),
  ('sa', 12, 'IIIII'),
  ('sa', 13, 'IIIII'),
  ('sa', 14, 'IIIII'),
  ('sa', 15, 'IIIII'),
  ('sa', 16, 'IIIII'),
  ('sa', 17, 'IIIII'),
  ('sa', 18, 'IIIII'),
  ('sa', 19, 'IIIII'),
  ('sa', 20, 'IIIII'),
  ('sa', 21, 'IIIII'),
  ('sa', 22, 'IIIII'),
  ('sa', 23, 'IIIII'),
  ('sa', 24, 'IIIII'),
  ('sa', 25, 'IIIII'),
  ('sa', 26, 'IIIII'),
  ('sa', 27, 'IIIII'),
  ('sa', 28, 'IIIII'),
  ('sa', 29, 'IIIII'),
  ('sa', 30, 'IIIII'),
  ('sa', 31, 'IIIII'),
  ('sa', 32, 'IIIII'),
  ('sa', 33, 'IIIII'),
  ('sa', 34, 'IIIII'),
  ('sa', 35, 'IIIII'),
  ('sa', 36, 'IIIII'),
  ('sa', 37, 'IIIII'),
  ('sa', 38, 'IIIII'),
  ('sa', 39, 'IIIII'),
  ('sa', 40, 'IIIII'),
  ('sa', 41, 'IIIII'),
  ('sa', 42, 'IIIII'),
  ('sa', 43, 'IIIII'),
  ('sa', 44, 'IIIII'),
  ('sa', 45, 'IIIII'),
  ('sa', 46, 'IIIII'),
  ('sa', 47, 'IIIII'),
  ('sa', 48, 'IIIII'),
  ('sa', 49, 'IIIII'),
  ('sa', 50, 'IIIII'),
  ('sa', 51, 'IIIII'),
  ('sa', 52, 'IIIII'),
  ('sa', 53, 'IIIII'),
  ('sa', 54, 'IIIII'),
  ('sa', 55, 'IIIII'),
  ('sa', 56, 'IIIII'),
  ('sa', 57, 'IIIII'),
  ('sa', 58, 'IIIII'),
  ('sa', 59, 'IIIII'),
  ('sa', 60, 'IIIII'),
  ('sa', 61, 'IIIII'),
  ('sa', 62, 'IIIII'),
  ('sa', 63, 'IIIII'),
  ('sa', 64, 'IIIII'),
  ('sa', 65, 'IIIII'),
  ('sa', 66, 'IIIII'),
  ('sa', 67, 'IIIII'),
  ('sa', 68, 'IIIII'),
  ('sa', 69, 'IIIII'),
  ('sa', 70, 'IIIII'),
  ('sa', 71, 'IIIII'),
  ('sa', 72, 'IIIII'),
  ('sa', 73, 'IIIII');

-- Settings the start reads: the database version the program expects, and the fixed background picture.
INSERT INTO `settings` (`SettingCode`, `SettingName`, `SettingValue`, `SettingNote`) VALUES
  ('ProductVersion', 'Database version', '1.0.0.0', ''),
  ('FixedBackground', 'Fixed background picture', '0', '');
