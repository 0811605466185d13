-- Sample DNN database for the SQL Server stand-in, loaded when the stand-in first creates the
-- database "DNN": only the columns DNNSecurityProvider reads, with the object qualifier "dnn_".
CREATE TABLE dnn_Users (UserId INTEGER PRIMARY KEY, Username NVARCHAR(100) COLLATE NOCASE NOT NULL, IsSuperUser BIT NOT NULL);
CREATE TABLE dnn_Roles (RoleId INTEGER PRIMARY KEY, PortalId INT NOT NULL, RoleName NVARCHAR(50) NOT NULL);
CREATE TABLE dnn_UserRoles (UserRoleId INTEGER PRIMARY KEY, UserId INT NOT NULL, RoleId INT NOT NULL, EffectiveDate DATETIME, ExpiryDate DATETIME);
INSERT INTO dnn_Users VALUES (1, 'host', 1), (2, 'John.Smith', 0), (3, 'Jane.Doe', 0);
INSERT INTO dnn_Roles VALUES (1, 0, 'Administrators'), (2, 0, 'Registered Users'), (3, 1, 'Registered Users'), (4, 1, 'Report Readers');
-- John.Smith: two current roles, one not yet effective; Jane.Doe: one expired role.
INSERT INTO dnn_UserRoles VALUES (1, 1, 1, NULL, NULL), (2, 2, 2, NULL, NULL), (3, 2, 3, '2000-01-01 00:00:00', '2999-01-01 00:00:00'),
    (4, 2, 4, '2999-01-01 00:00:00', NULL), (5, 3, 2, NULL, '2000-01-01 00:00:00');
