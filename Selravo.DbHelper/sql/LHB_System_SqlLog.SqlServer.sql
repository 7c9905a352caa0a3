-- SQL Server: the table DbHelper writes each select into when the appSetting logSqlPathCUD is set.
create table LHB_System_SqlLog
(
    Guid varchar(32) not null primary key,
    L_Date varchar(8) not null,
    Sql nvarchar(max) not null,
    TabName nvarchar(128) not null
);
