-- Tables and views of the local POS database (catalog NPOS) that AutoUpdate2 reads and writes.
CREATE TABLE SysInfo (
    Version nvarchar(9) NOT NULL,
    CP nvarchar(20) NULL,
    WebCP nvarchar(20) NULL,
    InstalledVersion nvarchar(9) NULL,
    EnforcedVersion nvarchar(9) NULL,
    VersionUpdated int NOT NULL DEFAULT 0
)
GO
CREATE VIEW v_SysInfo AS SELECT Version, CP, WebCP, InstalledVersion, EnforcedVersion, VersionUpdated FROM SysInfo
GO
CREATE TABLE StoreParent (
    Name nvarchar(100) NOT NULL,
    Version nvarchar(9) NULL,
    CP nvarchar(20) NULL
)
GO
CREATE VIEW v_StoreParent AS SELECT Name, Version, CP FROM StoreParent
GO
CREATE TABLE Store (
    CUID nvarchar(36) NOT NULL,
    StoreId nvarchar(20) NOT NULL,
    StoreName nvarchar(100) NOT NULL
)
GO
CREATE VIEW v_store AS SELECT s.CUID, s.StoreId, s.StoreName, p.Name AS ParentName FROM Store s CROSS JOIN StoreParent p
GO
CREATE TABLE Terminal (
    TerminalId int NOT NULL,
    Name nvarchar(50) NOT NULL
)
GO
CREATE VIEW v_terminal AS SELECT TerminalId, Name FROM Terminal
GO
CREATE TABLE DBUpdateStatus (
    UpdStatus int NOT NULL
)
GO
CREATE TABLE CustomPatchCirculation (
    PatchId int NOT NULL PRIMARY KEY,
    PatchName nvarchar(100) NOT NULL,
    Description nvarchar(500) NULL,
    Status int NOT NULL,
    CustomDataGatherer int NOT NULL DEFAULT 0,
    Mandatory int NOT NULL DEFAULT 0,
    ExecutedOn datetime NULL,
    DataFile varbinary(max) NULL
)
GO
CREATE VIEW v_CustomPatchCirculation AS SELECT PatchId, PatchName, Description, Status, CustomDataGatherer, Mandatory, ExecutedOn FROM CustomPatchCirculation
GO
CREATE VIEW v_CustomPatchData AS SELECT PatchId, DataFile FROM CustomPatchCirculation
GO
CREATE TABLE ErrorTracer (
    vErrorNumber int NOT NULL,
    vErrorMsg nvarchar(1000) NULL,
    dErrorDate datetime NOT NULL,
    IsMailed int NOT NULL DEFAULT 0
)
GO
CREATE TABLE MDAppSetting (
    Sys_ShortCode nvarchar(50) NOT NULL,
    Value nvarchar(500) NULL
)
GO
CREATE TABLE WebDBConfiguration (
    HostName nvarchar(100) NOT NULL,
    Port nvarchar(10) NULL,
    UserName nvarchar(100) NOT NULL,
    Password nvarchar(100) NULL,
    [Database] nvarchar(100) NOT NULL,
    EffectiveDate datetime NOT NULL
)
GO
CREATE TABLE GRTDoc (
    DocNo nvarchar(20) NOT NULL,
    Status nvarchar(1) NOT NULL
)
GO
CREATE VIEW v_GRTDoc AS SELECT DocNo, Status FROM GRTDoc
GO
