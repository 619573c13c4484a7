PRINT 'Loyalty points rounding'
GO
UPDATE SysInfo SET Version = '001110500', CP = '0110'
GO
