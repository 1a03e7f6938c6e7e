-- Package template (template_Send.db3): the Settings rows every package to the MT carries.
CREATE TABLE [Settings] ([id] integer, [CodeKey] nvarchar(250), [Value] nvarchar(250), PRIMARY KEY ([id]));
INSERT INTO [Settings] ([id], [CodeKey], [Value]) VALUES (1, 'BuildVersion', '3.0.40.0');
