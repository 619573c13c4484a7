PRINT 'Migration preparation'
GO
UPDATE SysInfo SET Version = '001052000', CP = '0052'
GO
