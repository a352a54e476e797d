-- Database of the App.Records client (MySQL / MariaDB).
-- Create it with:  mariadb < src/schema.sql
CREATE DATABASE IF NOT EXISTS `records` CHARACTER SET utf8mb4;
USE `records`;

-- Login account of the database server (the same user and password as the program's user below).
CREATE USER IF NOT EXISTS 'sa'@'localhost' IDENTIFIED BY 'records';
GRANT ALL PRIVILEGES ON `records`.* TO 'sa'@'localhost';

CREATE TABLE `settings` (
  `SettingCode` VARCHAR(40) NOT NULL PRIMARY KEY,
  `SettingName` VARCHAR(100),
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
  `CreatedDate` VARCHAR(8),
  `MachineName` VARCHAR(60),
  `UserName` VARCHAR(20),
  `Description` VARCHAR(255),
  `SyncID` VARCHAR(40)
);

-- First start: one user (user sa, password records; the password is stored as LoginWindow decodes it).
INSERT INTO `users` (`UserCode`, `Password`, `FullName`, `IsActive`, `ImageFolder`, `ImagePath`)
VALUES ('sa', 'tfftvlz&', 'Administrator', 1, 'Images', '.\\');
