PRINT 'Stock transfer screen'
GO
CREATE TABLE StockTransfer (TransferId int NOT NULL, FromStore nvarchar(20) NOT NULL)
GO
UPDATE SysInfo SET Version = '001111000', CP = '0111'
GO
