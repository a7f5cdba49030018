-- The YongYou ledger table that 用友V8 with Conect_Yongy=YES writes into (for the SQL Server stand-in; a real
-- YongYou finance database already has it).
create table GL_accvouch (i_id int identity(1,1) primary key, iperiod int, csign nvarchar(10), ino_id int, inid int, dbill_date varchar(20), idoc int, cbill nvarchar(20), cdigest nvarchar(120), ccode varchar(40), md decimal(18,2), mc decimal(18,2));
