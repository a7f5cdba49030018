-- POS side read by MideVelDao (for the SQL Server stand-in; a real POS database already holds these tables).
create table pos_branch (branch_no varchar(20) primary key, branch_name nvarchar(50));
create table pos_department (dept_no varchar(20) primary key, dept_name nvarchar(50));
create table pos_item_cls (item_clsno varchar(20) primary key, item_clsname nvarchar(50));
create table pos_supcust (supcust_no varchar(20) primary key, supcust_name nvarchar(100), supcust_flag varchar(1));
create table pos_payway (pay_way varchar(10) primary key, pay_name nvarchar(50));
create table pos_bank (bank_no varchar(20) primary key, bank_name nvarchar(50));
create table pos_money (money_no varchar(20) primary key, money_name nvarchar(50));
create table pos_sheet_master (sheet_no varchar(30) primary key, sheet_type varchar(20), oper_date varchar(20), branch_no varchar(20), d_branch_no varchar(20), supcust_no varchar(20), department varchar(20), pay_way varchar(10), bank_no varchar(20), money_no varchar(20), sheet_amount decimal(18,2));
create table pos_sheet_detail (sheet_no varchar(30), item_no varchar(30), item_clsno varchar(20), tax_cost decimal(18,2), tax_amount decimal(18,2), cost_amount decimal(18,2), sheet_amount decimal(18,2), in_tax_rate decimal(6,4), sale_tax_rate decimal(6,4), pool_flag varchar(1));
create table pos_sale (oper_date varchar(20), branch_no varchar(20), item_no varchar(30), item_clsno varchar(20), department varchar(20), supcust_no varchar(20), sale_amt decimal(18,2), sale_cost decimal(18,2), tax_sale decimal(18,2), tax_cost decimal(18,2), item_pmrate decimal(6,4), item_smrate decimal(6,4), pool_flag varchar(1), bank_no varchar(20), money_no varchar(20));
create table pos_payflow (oper_date varchar(20), branch_no varchar(20), pay_way varchar(10), pay_amount decimal(18,2));
