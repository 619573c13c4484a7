-- Seed of the local POS database for a POS installation at version 1.110.0.
INSERT INTO SysInfo (Version, CP, WebCP, InstalledVersion, EnforcedVersion, VersionUpdated) VALUES ('001110000', '0110', '', '001110000', NULL, 0)
INSERT INTO StoreParent (Name, Version, CP) VALUES ('Tordarix HO', '001110000', '0110')
INSERT INTO Store (CUID, StoreId, StoreName) VALUES ('7d3f1c2e-5b1a-4c8e-9a51-2f0e6c1d4b01', 'S001', 'Main Street')
INSERT INTO Terminal (TerminalId, Name) VALUES (1, 'TILL-01')
INSERT INTO DBUpdateStatus (UpdStatus) VALUES (0)
INSERT INTO ErrorTracer (vErrorNumber, vErrorMsg, dErrorDate, IsMailed) VALUES (547, 'Receipt 1042 could not be posted', '2026-12-01 09:30:00', 0)
INSERT INTO MDAppSetting (Sys_ShortCode, Value) VALUES ('NPOSUpdatePath', '')
INSERT INTO WebDBConfiguration (HostName, Port, UserName, Password, [Database], EffectiveDate) VALUES ('127.0.0.1', '14333', 'sa', 'pos', 'NPOSWeb', '2026-01-01')
GO
