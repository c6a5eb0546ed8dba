-- =============================================================================================
-- Columns that client activation (Tool/ConfigureNewClients/ConfigureNewClientDataManager) reads and
-- writes with hand-written SQL, and that CpContext's mappings don't make.
-- Central database (PSUsers):
--   WebUsers: where the client was set up (UPDATE after the restore) and the figures of the report
--   mails (SELECT ... TempAdd*Pct); UserSALESREPlist.TimeZoneId (copied into the client).
-- Client database and blank template (the rows ConfigureClient copies in):
--   SALESREPlist: PrimarySMS, DateCreated, TimeZoneId; Setup: ContactName, ACN, TAXNo, WebAdrs, SmtpServer.
-- Every database gets the same tables from the mappings, so every column is added to each.
-- =============================================================================================
ALTER TABLE dbo.WebUsers ADD RemoteIP nvarchar(50) NULL;
ALTER TABLE dbo.WebUsers ADD RemoteUser nvarchar(50) NULL;
ALTER TABLE dbo.WebUsers ADD RemotePassword nvarchar(50) NULL;
ALTER TABLE dbo.WebUsers ADD SqlRptServAdd nvarchar(50) NULL;
ALTER TABLE dbo.WebUsers ADD SqlRptClientDir nvarchar(50) NULL;
ALTER TABLE dbo.WebUsers ADD Notes nvarchar(max) NULL;
ALTER TABLE dbo.WebUsers ADD ProcessStockSShot bit NOT NULL DEFAULT (0);
ALTER TABLE dbo.WebUsers ADD NetworkDirectory nvarchar(250) NULL;
ALTER TABLE dbo.WebUsers ADD TempAddUpgPct decimal(18, 2) NULL;
ALTER TABLE dbo.WebUsers ADD TempAddNewPct decimal(18, 2) NULL;
ALTER TABLE dbo.WebUsers ADD TempAddInternetPct decimal(18, 2) NULL;
ALTER TABLE dbo.WebUsers ADD TempAddFixedPct decimal(18, 2) NULL;
ALTER TABLE dbo.UserSALESREPlist ADD TimeZoneId nvarchar(100) NULL;
ALTER TABLE dbo.SALESREPlist ADD PrimarySMS bit NOT NULL DEFAULT (0);
ALTER TABLE dbo.SALESREPlist ADD DateCreated datetime NULL;
ALTER TABLE dbo.SALESREPlist ADD TimeZoneId nvarchar(100) NULL;
ALTER TABLE dbo.Setup ADD ContactName nvarchar(50) NULL;
ALTER TABLE dbo.Setup ADD ACN nvarchar(50) NULL;
ALTER TABLE dbo.Setup ADD TAXNo nvarchar(50) NULL;
ALTER TABLE dbo.Setup ADD WebAdrs nvarchar(100) NULL;
ALTER TABLE dbo.Setup ADD SmtpServer nvarchar(100) NULL;
-- Defaults of the client columns the rows ConfigureClient copies in leave out (mapped NOT NULL without one).
ALTER TABLE dbo.SALESREPlist ADD CONSTRAINT DF_SALESREPlist_SaleScrDispSalesRepInd DEFAULT (0) FOR SaleScrDispSalesRepInd;
ALTER TABLE dbo.SALESREPlist ADD CONSTRAINT DF_SALESREPlist_SaleScrExtendInd DEFAULT (0) FOR SaleScrExtendInd;
ALTER TABLE dbo.SALESREPlist ADD CONSTRAINT DF_SALESREPlist_TouchScreenModeInd DEFAULT (0) FOR TouchScreenModeInd;
ALTER TABLE dbo.SALESREPlist ADD CONSTRAINT DF_SALESREPlist_IsSpeedButtonImageEnabled DEFAULT (0) FOR IsSpeedButtonImageEnabled;
ALTER TABLE dbo.SALESREPlist ADD CONSTRAINT DF_SALESREPlist_lat DEFAULT (0) FOR lat;
ALTER TABLE dbo.SALESREPlist ADD CONSTRAINT DF_SALESREPlist_long DEFAULT (0) FOR long;
ALTER TABLE dbo.SALESREPlist ADD CONSTRAINT DF_SALESREPlist_DefaultBranchCode DEFAULT (0) FOR DefaultBranchCode;
ALTER TABLE dbo.SALESREPlist ADD CONSTRAINT DF_SALESREPlist_DpsEnabled DEFAULT (0) FOR DpsEnabled;
ALTER TABLE dbo.Usr ADD CONSTRAINT DF_Usr_LogoutUsr DEFAULT (0) FOR LogoutUsr;
ALTER TABLE dbo.Usr ADD CONSTRAINT DF_Usr_IsActive DEFAULT (1) FOR IsActive;
