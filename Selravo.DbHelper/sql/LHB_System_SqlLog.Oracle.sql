-- Oracle: the table DbHelper writes each select into when the appSetting logSqlPathCUD is set.
create table LHB_System_SqlLog
(
    Guid varchar2(32) not null primary key,
    L_Date varchar2(8) not null,
    Sql clob not null,
    TabName varchar2(128) not null
);
