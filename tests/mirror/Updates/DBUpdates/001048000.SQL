PRINT 'Till session fix'
GO
UPDATE DBUpdateStatus SET UpdStatus = 1
GO
