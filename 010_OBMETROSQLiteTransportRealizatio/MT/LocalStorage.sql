-- Local storage (LocalStorage.db3): the MT schema (GeneralScheme.sql) plus the list of tables
-- waiting to be sent, the replication stamps and the constants the exchanges read.
CREATE TABLE [obmetroTablesToSend] ([TableName] nvarchar(250), PRIMARY KEY ([TableName]));
INSERT INTO [Settings] ([id], [CodeKey], [Value]) VALUES (2, 'CurrentVerstamp', '0');
INSERT INTO [Settings] ([id], [CodeKey], [Value]) VALUES (3, 'SendedVerstamp', '0');
INSERT INTO [Consts] ([id], [CodeKey], [deleted], [Description], [idDistr], [IsLocal], [Type], [Value]) VALUES (59, 'VATinPrice', 0, 'В цену включен НДС', 0, 0, 'bit', '0');
