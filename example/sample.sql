-- A small HR database in the GS schema (sql/gs_schema.sql): people (AA01), their education records
-- (AA04, several a person), organisations (AB01), dictionaries, a stored column layout, a custom set,
-- a user with a field right, an inheritance and a grouping association.

create table AB01 (
	ZA0100 varchar(20) not null primary key,
	ZA0101 varchar(40) not null,
	ZA9996 varchar(20) null,
	ZC9993 char(1) null,
	AB01ID int null
);

create table AA01 (
	ZA0100 varchar(20) not null primary key,
	ZA0101 varchar(20) null,
	AA0107 char(1) null,
	AB0110 varchar(20) null references AB01(ZA0100),
	AB0111 varchar(20) null references AB01(ZA0100),
	ZA9998 image null,
	ZA9999 varchar(20) null,
	ZC9993 char(1) null,
	AA01ID int null
);

create table AA04 (
	ZA0100 varchar(20) not null references AA01(ZA0100),
	AA04ID int not null,
	AA0401 varchar(40) null,
	AA0405 varchar(2) null,
	AA0410 datetime null,
	AA0420 varchar(40) null,
	ZC9993 char(1) null,
	primary key (ZA0100, AA04ID)
);

insert into gs_structure(infoid, shortdesc, ParentId, ParentId1, Condition, PKey, Layer, type, state, viewsource) values('AA01', '人员基本情况', '', '', '', 'ZA0100', 1, '1', '1', '');
insert into gs_structure(infoid, shortdesc, ParentId, ParentId1, Condition, PKey, Layer, type, state, viewsource) values('AA04', '学历', 'AA01', 'AA01', '', 'ZA0100,AA04ID', 2, '1', '1', '');
insert into gs_structure(infoid, shortdesc, ParentId, ParentId1, Condition, PKey, Layer, type, state, viewsource) values('AB01', '机构', '', '', '', 'ZA0100', 1, '1', '1', '');

insert into gs_property values('AA01', 'ZA0100', '人员编号', 0, '20', '0', '', '0', '', '', '', '0', '1');
insert into gs_property values('AA01', 'ZA0101', '姓名', 0, '20', '0', '', '0', '', '', '', '0', '1');
insert into gs_property values('AA01', 'AA0107', '性别', 9, '1', '0', '', '0', '', 'AX', '', '0', '1');
insert into gs_property values('AA01', 'AB0110', '单位', 12, '20', '0', '', '0', '', 'AB01.ZA0101', '', '0', '1');
insert into gs_property values('AA01', 'AB0111', '部门', 12, '20', '0', '', '0', '', 'AB01.ZA0101', '', '0', '1');
insert into gs_property values('AA01', 'ZA9998', '照片', 3, '0', '0', '', '0', '', '', '', '0', '1');
insert into gs_property values('AA01', 'ZA9999', '姓名（检索）', 0, '20', '0', '', '0', '', '', '', '1', '1');
insert into gs_property values('AA01', 'ZC9993', '在职', 0, '1', '0', '', '0', '', '', '', '1', '1');
insert into gs_property values('AA01', 'AA01ID', '序号', 1, '10', '0', '', '0', '', '', '', '1', '1');
insert into gs_property values('AA04', 'ZA0100', '人员编号', 0, '20', '0', '', '0', '', '', '', '1', '1');
insert into gs_property values('AA04', 'AA04ID', '序号', 1, '10', '0', '', '0', '', '', '', '1', '1');
insert into gs_property values('AA04', 'AA0401', '学校', 0, '40', '0', '', '0', '', '', '', '0', '1');
insert into gs_property values('AA04', 'AA0405', '学历', 9, '2', '0', '', '0', '', 'XL', '', '0', '1');
insert into gs_property values('AA04', 'AA0410', '入学时间', 4, '0', '0', '', '0', '', '', '', '0', '1');
insert into gs_property values('AA04', 'AA0420', '专业', 11, '40', '0', '', '0', '', 'ZY', '', '0', '1');
insert into gs_property values('AA04', 'ZC9993', '当前记录', 0, '1', '0', '', '0', '', '', '', '1', '1');
insert into gs_property values('AB01', 'ZA0100', '机构编码', 0, '20', '0', '', '0', '', '', '', '0', '1');
insert into gs_property values('AB01', 'ZA0101', '机构名称', 0, '40', '0', '', '0', '', '', '', '0', '1');
insert into gs_property values('AB01', 'ZA9996', '上级机构', 0, '20', '0', '', '0', '', '', '', '0', '1');

insert into gs_dict values('AX', '性别', '1');
insert into gs_dict values('XL', '学历', '2');
insert into gs_dict values('ZY', '专业', '0');
insert into gs_dictitem values('AX', '1', '男');
insert into gs_dictitem values('AX', '2', '女');
insert into gs_dictitem values('XL', '11', '研究生');
insert into gs_dictitem values('XL', '21', '大学本科');
insert into gs_dictitem values('XL', '31', '大专');
insert into gs_dictitem values('ZY', '01', '计算机');
insert into gs_dictitem values('ZY', '02', '数学');
insert into gs_dictitem values('ZY', '03', '管理');

insert into AB01 values('001', '总公司', '', '1', 100);
insert into AB01 values('001001', '人事部', '001', '1', 200);
insert into AB01 values('001002', '财务部', '001', '1', 300);

insert into AA01(ZA0100, ZA0101, AA0107, AB0110, AB0111, ZA9999, ZC9993, AA01ID) values('0001', '张三', '1', '001', '001001', '张三', '1', 100);
insert into AA01(ZA0100, ZA0101, AA0107, AB0110, AB0111, ZA9999, ZC9993, AA01ID) values('0002', '李四', '2', '001', '001002', '李四', '1', 200);
insert into AA01(ZA0100, ZA0101, AA0107, AB0110, AB0111, ZA9999, ZC9993, AA01ID) values('0003', '王五', '1', '001', '001001', '王五', '1', 300);

insert into AA04 values('0001', 100, '北京大学', '21', '2001-09-01', '01,02', '0');
insert into AA04 values('0001', 200, '清华大学', '11', '2005-09-01', '01', '1');
insert into AA04 values('0002', 100, '复旦大学', '21', '2002-09-01', '03', '1');

-- the stored column layout of AA04 for group G01 in function F01; a custom set of user u1
insert into gs_propertyflag values('AA04', '0', 'G01', 'F01', 'AA04', 'AA04.AA0401,0;AA04.AA0405,0;AA04.AA0410,1;AA04.AA0420,0;AA04.ZA0100,1;AA04.AA04ID,1;AA04.ZC9993,1');
insert into gs_propertyflag values('我的学历', '3', 'u1', 'F01', 'AA04', 'AA04.AA0401,0;AA04.AA0405,0');

-- user u1 in group G01 (人事组); in module M01 the group may not change AB0111
insert into XE01 values('G01', '人事组');
insert into XF01 values('U01', 'u1', 'G01');
insert into XE05 values('G01', 'AA01', 'AB0111', '2', 'M01');

-- AA04 inherits ZA0101 from AA01; AA01 is grouped by AB0110, AB0111 towards AB01
insert into gs_objectassociate values('AA04', 'AA01', 'ZA0101', 0);
insert into gs_objectassociate values('AA01', 'AB01', 'AB0110,AB0111', 1);

insert into gs_areaparameter values('DictModifyTime', '2026-01-01 00:00:00');
