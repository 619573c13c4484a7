PRINT 'Promotions'
GO
UPDATE SysInfo SET Version = '001051000', CP = '0051'
GO
