-- Tables and views of the web database that AutoUpdate2 reads and writes.
CREATE TABLE SITE (
    CUID nvarchar(36) NOT NULL,
    StoreId nvarchar(20) NOT NULL,
    Name nvarchar(100) NOT NULL,
    IsParent int NOT NULL DEFAULT 0,
    Version nvarchar(9) NULL,
    CP nvarchar(20) NULL,
    EnforcedVersion nvarchar(9) NULL,
    VersionUpdated int NOT NULL DEFAULT 0
)
GO
CREATE VIEW v_Site AS SELECT CUID, StoreId, Name, Version, CP, EnforcedVersion, VersionUpdated FROM SITE WHERE IsParent = 0
GO
CREATE VIEW v_SiteParent AS SELECT Name, Version, CP FROM SITE WHERE IsParent = 1
GO
