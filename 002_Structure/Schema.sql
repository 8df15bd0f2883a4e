-- Schema of a product database (.dxb), an SQLite file: the tables and columns that the program's
-- SQL and DBA use. A node (Node) is linked to its child nodes by NodeLink, to its information values
-- by InformationLink, to its language-dependent texts by LanguageDependentInfoLink and to rows of
-- other tables by Link, whose ChildTableNameId names the table (2 File, 3 LampData,
-- 5 GeometryData, 6 Spectrum, 7 Country).
CREATE TABLE DatabaseInfo (LastOpenedWithDmsVersion VARCHAR(50));
CREATE TABLE Node (ID INTEGER PRIMARY KEY, NodeTypeID INTEGER NOT NULL, NodeSubTypeID INTEGER NOT NULL DEFAULT 0, Name VARCHAR(255), SortNo INTEGER NOT NULL DEFAULT 0);
CREATE TABLE NodeLink (ID INTEGER PRIMARY KEY, ParentID INTEGER NOT NULL, ChildID INTEGER NOT NULL, LinkTypeID INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Link (ID INTEGER PRIMARY KEY, ParentID INTEGER NOT NULL, ChildID INTEGER NOT NULL, ChildTableNameId INTEGER NOT NULL, LinkTypeID INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Information (ID INTEGER PRIMARY KEY, InformationTypeID INTEGER NOT NULL, NumericContent DOUBLE, TextContent VARCHAR(255), DialDefined BIT NOT NULL DEFAULT 0);
CREATE TABLE InformationLink (ID INTEGER PRIMARY KEY, ParentID INTEGER NOT NULL, ChildID INTEGER NOT NULL);
CREATE TABLE LanguageDependentInfo (ID INTEGER PRIMARY KEY, LanguageDependentInfoTypeID INTEGER NOT NULL, DialDefined BIT NOT NULL DEFAULT 0, LangID INTEGER NOT NULL DEFAULT 0, Content TEXT);
CREATE TABLE LanguageDependentInfoTranslation (ID INTEGER PRIMARY KEY, LanguageDependentInfoID INTEGER NOT NULL, LangID INTEGER NOT NULL, Content TEXT);
CREATE TABLE LanguageDependentInfoLink (ID INTEGER PRIMARY KEY, ParentID INTEGER NOT NULL, ChildID INTEGER NOT NULL);
CREATE TABLE File (ID INTEGER PRIMARY KEY, FileName VARCHAR(255), FileContentID INTEGER);
CREATE TABLE FileContent (ID INTEGER PRIMARY KEY, Content LONGBINARY);
CREATE TABLE LampData (ID INTEGER PRIMARY KEY, LampTypeID INTEGER NOT NULL DEFAULT 0, LightColor VARCHAR(50), ColorTemperature VARCHAR(50), ColorIndex INTEGER NOT NULL DEFAULT 0, Load DOUBLE NOT NULL DEFAULT 0, Flux DOUBLE NOT NULL DEFAULT 0, IsAbsolutePhotometry BIT NOT NULL DEFAULT 0, IsReusableLed BIT);
CREATE TABLE GeometryData (ID INTEGER PRIMARY KEY, GeometryTypeID INTEGER NOT NULL DEFAULT 0, Shape2D INTEGER NOT NULL DEFAULT 0, Shape3D INTEGER NOT NULL DEFAULT 0, SizeX DOUBLE NOT NULL DEFAULT 0, SizeY DOUBLE NOT NULL DEFAULT 0, SizeZ DOUBLE NOT NULL DEFAULT 0, Color INTEGER NOT NULL DEFAULT 0, IncludedInMeasurement BIT NOT NULL DEFAULT 1, Rotatable BIT NOT NULL DEFAULT 0);
CREATE TABLE Spectrum (ID INTEGER PRIMARY KEY, Label VARCHAR(255), Content TEXT);
CREATE TABLE Country (ID INTEGER PRIMARY KEY, CountryCode VARCHAR(10));
CREATE TABLE _ArticleStatus (ArticleID INTEGER NOT NULL);
CREATE TABLE DA_Attributes (ID INTEGER PRIMARY KEY, Name VARCHAR(255));
CREATE TABLE DA_Category (ID INTEGER PRIMARY KEY, Name VARCHAR(255), SectionId INTEGER);
CREATE TABLE DA_Section (ID INTEGER PRIMARY KEY, Name VARCHAR(255), NodeType INTEGER, NodeSubType INTEGER);
CREATE TABLE DA_Type (ID INTEGER PRIMARY KEY, Name VARCHAR(255));
CREATE TABLE DA_SectionNodes (SectionId INTEGER, NodeTypeId INTEGER, NodeSubTypeId INTEGER);
-- Search attributes: groups, attributes with their details (ParentId), translations by replication
-- id, the attribute values of articles (as text) and the checksum of the imported attribute XML.
CREATE TABLE LS_AttributeGroup (ID INTEGER PRIMARY KEY, ReplicationId VARCHAR(50), GroupDisplayName VARCHAR(255));
CREATE TABLE LS_Attribute (ID INTEGER PRIMARY KEY, ReplicationId VARCHAR(50), GroupId INTEGER NOT NULL DEFAULT 0, ParentId INTEGER NOT NULL DEFAULT 0, AttributeType INTEGER NOT NULL, InternalName VARCHAR(255), DataMiningKeywords TEXT);
CREATE TABLE LS_Translation (ID INTEGER PRIMARY KEY, ReplicationId VARCHAR(50) NOT NULL, LangID INTEGER NOT NULL, Text TEXT);
CREATE TABLE LS_ArticleAttribute (ID INTEGER PRIMARY KEY, ArticleID INTEGER NOT NULL, AttributeID INTEGER NOT NULL, Value TEXT);
CREATE TABLE LS_ImportInfo (CheckSum VARCHAR(50));
