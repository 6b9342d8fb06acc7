-- The GS database: the tables that the library reads and writes (plain T-SQL; the SQL Server stand-in
-- in stubs/ runs it too). Info sets themselves (AA01, AA04, ...) are created beside their gs_structure
-- and gs_property rows, see example/sample.sql.
-- gs_property.DataType holds PELVARO.GSCommon.PropDataType as a number (0 plain text, 1 Int, 2 Blob,
-- 3 Image, 4 Date, 5 DateTime, 6 Boolean, 7 Attachment, 8 Multimedia, 9 Dictionary, 10 OrgDictCode,
-- 11 MutilDict, 12 OrgDict, 13 UpdownDictString, 14 BothCodeAndDefDictString); Restriction holds
-- Restriction (0 none, 1 自动写入); PropertySet '0' shown, '1' hidden, '2' read-only.

create table gs_structure (
	infoid varchar(4) not null primary key,
	shortdesc varchar(40) not null,
	ParentId varchar(4) null,
	ParentId1 varchar(4) null,
	Condition varchar(200) null,
	PKey varchar(100) not null,
	Layer int not null,
	type char(1) not null,
	state char(1) not null,
	viewsource varchar(4) null
);

create table gs_property (
	InfoId varchar(4) not null,
	InfoField varchar(20) not null,
	Description varchar(40) not null,
	DataType int not null,
	Length varchar(10) not null,
	[Decimal] varchar(10) not null,
	DefaultValue varchar(100) null,
	Restriction varchar(10) not null,
	RestrictionExplain varchar(100) null,
	DictId varchar(40) null,
	Condition varchar(200) null,
	PropertySet varchar(10) not null,
	State char(1) not null,
	primary key (InfoId, InfoField)
);

create table gs_dict (
	dictid varchar(40) not null primary key,
	description varchar(40) not null,
	Orderby varchar(10) not null
);

create table gs_dictitem (
	dictid varchar(40) not null references gs_dict(dictid),
	dictvalue varchar(20) not null,
	description varchar(60) not null,
	primary key (dictid, dictvalue)
);

create table gs_propertyflag (
	customname varchar(40) not null,
	datasourcetype char(1) not null,
	userid varchar(20) not null,
	funcid varchar(20) not null,
	infoid varchar(4) not null,
	flag varchar(4000) not null,
	primary key (customname, datasourcetype, userid, funcid, infoid)
);

create table gs_modifyrecord (
	ZA0100 varchar(20) null,
	ZA0101 varchar(40) null,
	XXID int null,
	ModuleCode varchar(20) null,
	InfoId varchar(4) null,
	InfoField varchar(20) null,
	FieldDesc varchar(40) null,
	OldValueCode varchar(400) null,
	OldValueDesc varchar(400) null,
	NewValueCode varchar(400) null,
	NewValueDesc varchar(400) null,
	OperateUser varchar(20) null,
	OperateDate datetime null,
	Flag char(1) not null,
	archieveflag int null,
	AB0110 varchar(20) null
);

create table gs_objectassociate (
	infoida varchar(4) not null,
	infoidb varchar(4) not null,
	propertyset varchar(200) not null,
	associatetype int not null,
	primary key (infoida, infoidb, associatetype)
);

create table gs_areaparameter (
	paramname varchar(40) not null primary key,
	paramvalue varchar(200) null
);

-- field rights of user groups: XE05 rows of a group (XE01), users (XF01) in a group
create table XE01 (
	ZA0100 varchar(20) not null primary key,
	ZA0101 varchar(40) not null
);

create table XF01 (
	ZA0100 varchar(20) not null primary key,
	ZA0101 varchar(40) not null,
	XF0101 varchar(20) not null references XE01(ZA0100)
);

create table XE05 (
	ZA0100 varchar(20) not null references XE01(ZA0100),
	XE0501 varchar(4) not null,
	XE0502 varchar(20) not null,
	XE0503 char(1) not null,
	XE0504 varchar(20) not null,
	primary key (ZA0100, XE0501, XE0502, XE0504)
);

-- edit alerts (PELVARO.EditAlert): EditType 0 modified, 1 added, 2 deleted
create table gs_editalert (
	ZA0100 varchar(20) null,
	InfoId varchar(4) not null,
	InfoField varchar(1000) null,
	EditType int not null,
	OperateUser varchar(20) null,
	OperateDate datetime not null
);
