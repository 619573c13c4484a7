PRINT 'Migration to 1.100.0'
GO
UPDATE SysInfo SET Version = '001100000', CP = '0100'
GO
