-- Stand-in practice database schema, written for this project: the practice program's tables
-- with the columns that the data layer reads (dates as Date, numbers as Integer), in SQL that
-- SQLite runs. The tests and the README's example steps load it.
CREATE TABLE MWPAT ([Chart Number] Char(8), [Last Name] Char(25), [First Name] Char(20),
  [Middle Initial] Char(1), [Street 1] Char(40), [Street 2] Char(40), [City] Char(30), [State] Char(2),
  [Zip Code] Char(10), [Phone 1] Char(15), [Work Phone] Char(15), [Social Security Number] Char(11),
  [Patient Type] Char(10), [Sex] Char(6), [Date of Birth] Date, [Employer] Char(5), [Cell Phone] Char(15),
  [EMail] Char(80));
CREATE TABLE MWCAS ([Chart Number] Char(8), [Case Number] Integer, [Guarantor] Char(8),
  [Insurance Carrier 1] Char(5), [Insurance Carrier 2] Char(5), [Insurance Carrier 3] Char(5),
  [Policy Number 1] Char(20), [Policy Number 2] Char(20), [Policy Number 3] Char(20),
  [Policy 1 Start Date] Date, [Policy 2 Start Date] Date, [Policy 3 Start Date] Date,
  [Policy 1 End Date] Date, [Policy 2 End Date] Date, [Policy 3 End Date] Date,
  [Group Number 1] Char(20), [Group Number 2] Char(20), [Group Number 3] Char(20), [Date Modified] Date,
  [Referring Provider] Char(10), [Assigned Provider] Char(10), [Insured 1] Char(8),
  [Insured Relationship 1] Char(10), [Insured 2] Char(8), [Insured Relationship 2] Char(10),
  [Insured 3] Char(8), [Insured Relationship 3] Char(10));
CREATE TABLE MWINS ([Code] Char(5), [Name] Char(40), [Street 1] Char(40), [Street 2] Char(40),
  [City] Char(30), [State] Char(2), [Zip Code] Char(10), [Phone] Char(15), [Contact] Char(40));
CREATE TABLE MWPHY ([Code] Char(10), [Last Name] Char(25), [First Name] Char(20), [Middle Initial] Char(1),
  [Credentials] Char(10), [Street 1] Char(40), [Street 2] Char(40), [City] Char(30), [State] Char(2),
  [Zip Code] Char(10), [Office Phone] Char(15), [Home Phone] Char(15), [Fax] Char(15), [Cell Phone] Char(15),
  [EMail] Char(80));
CREATE TABLE MWRPH ([Code] Char(10), [Last Name] Char(25), [First Name] Char(20), [Middle Initial] Char(1),
  [Credentials] Char(10), [Street 1] Char(40), [Street 2] Char(40), [City] Char(30), [State] Char(2),
  [Zip Code] Char(10), [Office Phone] Char(15), [Home Phone] Char(15), [Fax] Char(15), [Cell Phone] Char(15),
  [EMail] Char(80));
CREATE TABLE MWOPT ([Case Default] Integer);
