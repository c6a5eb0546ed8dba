-- =============================================================================================
-- Seed rows of the central database (PSUsers): the servers client activation places a new client on
-- (ConfigureNewClientDataManager.CaptureConfigDetails), all on this machine. For each registration
-- kind one database server (IsDBServer = 1) and one web server (IsDBServer = 0):
--   IndustryCode 'tim' = Timesheet app, 'ios' = Sales app, 'PSO' = web app (and every other code).
-- SqlDataSource is the SQL Server the client database is restored on (its connection string's Data
-- Source); ServerTempFolder the folder the blank template's backup is moved to for the restore;
-- ServerIP of a web server the address its version.txt is read from; ApiBaseUri the address mailed
-- to the client. The values below are those of a run on the default ports: start.sh sets this
-- run's port and folders (ValsaVex/ConfigureClient/prepare-run.sh).
-- =============================================================================================
INSERT INTO dbo.ServerDetails (ServerIP, IsDBServer, SqlInstanceName, SqlDataSource, SqlRptServAdd, SqlRptClientDir, IndustryCode, ServerTempFolder, ServerDBFolder, ServerFileIP, isEnabled, ApiBaseUri)
VALUES ('127.0.0.1', 1, '', '127.0.0.1,1433', '', '', 'tim', '.run/sqltemp', '.run/data', '127.0.0.1', 1, '');
INSERT INTO dbo.ServerDetails (ServerIP, IsDBServer, SqlInstanceName, SqlDataSource, SqlRptServAdd, SqlRptClientDir, IndustryCode, ServerTempFolder, ServerDBFolder, ServerFileIP, isEnabled, ApiBaseUri)
VALUES ('127.0.0.1', 1, '', '127.0.0.1,1433', '', '', 'ios', '.run/sqltemp', '.run/data', '127.0.0.1', 1, '');
INSERT INTO dbo.ServerDetails (ServerIP, IsDBServer, SqlInstanceName, SqlDataSource, SqlRptServAdd, SqlRptClientDir, IndustryCode, ServerTempFolder, ServerDBFolder, ServerFileIP, isEnabled, ApiBaseUri)
VALUES ('127.0.0.1', 1, '', '127.0.0.1,1433', '', '', 'PSO', '.run/sqltemp', '.run/data', '127.0.0.1', 1, '');
INSERT INTO dbo.ServerDetails (ServerIP, IsDBServer, SqlInstanceName, SqlDataSource, SqlRptServAdd, SqlRptClientDir, IndustryCode, ServerTempFolder, ServerDBFolder, ServerFileIP, isEnabled, ApiBaseUri)
VALUES ('http://127.0.0.1:8080/', 0, '', NULL, '', '', 'tim', '', '', '127.0.0.1', 1, 'http://127.0.0.1:8080/');
INSERT INTO dbo.ServerDetails (ServerIP, IsDBServer, SqlInstanceName, SqlDataSource, SqlRptServAdd, SqlRptClientDir, IndustryCode, ServerTempFolder, ServerDBFolder, ServerFileIP, isEnabled, ApiBaseUri)
VALUES ('http://127.0.0.1:8080/', 0, '', NULL, '', '', 'ios', '', '', '127.0.0.1', 1, 'http://127.0.0.1:8080/');
INSERT INTO dbo.ServerDetails (ServerIP, IsDBServer, SqlInstanceName, SqlDataSource, SqlRptServAdd, SqlRptClientDir, IndustryCode, ServerTempFolder, ServerDBFolder, ServerFileIP, isEnabled, ApiBaseUri)
VALUES ('http://127.0.0.1:8080/', 0, '', NULL, '', '', 'PSO', '', '', '127.0.0.1', 1, 'http://127.0.0.1:8080/');
