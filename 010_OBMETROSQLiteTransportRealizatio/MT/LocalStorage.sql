-- Local storage (LocalStorage.db3): the MT schema (GeneralScheme.sql) plus the list of tables
-- waiting to be sent and the replication stamps.
CREATE TABLE [obmetroTablesToSend] ([TableName] nvarchar(250), PRIMARY KEY ([TableName]));
INSERT INTO [Settings] ([id], [CodeKey], [Value]) VALUES (2, 'CurrentVerstamp', '0');
INSERT INTO [Settings] ([id], [CodeKey], [Value]) VALUES (3, 'SendedVerstamp', '0');
