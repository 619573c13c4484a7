-- Seed of the web database: the head office (parent) row and the store's row.
INSERT INTO SITE (CUID, StoreId, Name, IsParent, Version, CP, EnforcedVersion, VersionUpdated) VALUES ('0c9e2b7a-1f43-4d2a-8e6b-5a7c3d9f1e00', 'HO', 'Tordarix HO', 1, '001112000', '0112', NULL, 0)
INSERT INTO SITE (CUID, StoreId, Name, IsParent, Version, CP, EnforcedVersion, VersionUpdated) VALUES ('7d3f1c2e-5b1a-4c8e-9a51-2f0e6c1d4b01', 'S001', 'Main Street', 0, '001110000', '0110', '001111000', 0)
GO
