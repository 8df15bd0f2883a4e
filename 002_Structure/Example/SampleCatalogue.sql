-- Sample catalogue: one article, "Sample downlight" (node 100), in English and German. Run it
-- against Schema.sql to make a .dxb. Data item 1 (geometry 110) has the light-emitting surface LES1
-- with a frosted filter, a 20 W LED lamp and an optional 30 W one; data item 2 (combination 140) has
-- LES2 with the same lamp. Both surfaces use the photometry file sample.ldt. File node 150 is an
-- additional product image.
INSERT INTO DatabaseInfo VALUES ('3.11.0.0');
INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Name) VALUES
 (2, 7, 0, NULL), (100, 4, 0, 'SL-100'),
 (300, 13, 1, NULL), (301, 13, 2, NULL), (302, 13, 3, NULL), (303, 13, 4, NULL), (304, 13, 5, NULL),
 (305, 13, 6, NULL), (306, 13, 7, NULL), (307, 13, 8, NULL), (308, 13, 9, NULL),
 (110, 1, 5, NULL), (120, 2, 0, NULL), (121, 1, 3, NULL), (122, 5, 3, NULL), (123, 1, 4, NULL),
 (124, 2, 0, NULL), (125, 1, 1, NULL), (126, 1, 2, NULL), (127, 15, 0, NULL), (128, 2, 0, NULL),
 (129, 1, 1, NULL), (130, 1, 2, NULL), (140, 2, 0, NULL), (141, 1, 5, NULL), (142, 2, 0, NULL),
 (143, 1, 3, NULL), (145, 2, 0, NULL), (146, 1, 1, NULL), (150, 5, 60, NULL);
INSERT INTO NodeLink (ParentID, ChildID) VALUES
 (300, 100), (301, 100), (302, 100), (303, 100), (304, 100), (305, 100), (306, 100), (307, 100), (308, 100),
 (100, 110), (100, 120), (100, 140), (100, 150),
 (120, 121), (120, 123), (120, 124), (120, 127), (121, 122), (124, 125), (124, 126), (127, 128), (128, 129), (128, 130),
 (140, 141), (140, 142), (142, 143), (142, 145), (143, 122), (145, 146), (145, 126);
INSERT INTO LanguageDependentInfo (ID, LanguageDependentInfoTypeID, LangID, Content) VALUES
 (1, 0, 0, 'Draderex'),
 (2, 0, 0, 'Sample downlight'), (3, 1, 0, 'SL-100'), (4, 2, 0, 'Recessed LED downlight'), (5, 12, 0, '60°'), (6, 3, 0, '4000000000001'),
 (10, 0, 0, 'Indoor'), (11, 0, 0, 'Downlights'), (12, 0, 0, 'Round'), (13, 0, 0, 'Ceiling'), (14, 0, 0, 'Recessed'),
 (15, 0, 0, 'Direct'), (16, 0, 0, 'T1'), (17, 0, 0, 'White'), (18, 0, 0, 'LED'),
 (20, 0, 0, 'Frosted cover'), (21, 1, 0, 'FC-1'), (22, 0, 0, 'LED module 2000'), (23, 1, 0, 'LM-2000'),
 (24, 0, 0, 'LED module 3000'), (25, 1, 0, 'LM-3000');
INSERT INTO LanguageDependentInfoTranslation (LanguageDependentInfoID, LangID, Content) VALUES
 (2, 1031, 'Beispiel-Downlight'), (4, 1031, 'LED-Einbaudownlight'), (11, 1031, 'Downlights'), (20, 1031, 'Satinierte Abdeckung');
INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES
 (2, 1), (100, 2), (100, 3), (100, 4), (100, 5), (100, 6),
 (300, 10), (301, 11), (302, 12), (303, 13), (304, 14), (305, 15), (306, 16), (307, 17), (308, 18),
 (123, 20), (123, 21), (126, 22), (126, 23), (130, 24), (130, 25);
INSERT INTO Information (ID, InformationTypeID, NumericContent, TextContent) VALUES
 (1, 10, NULL, 'LES1'), (2, 10, NULL, 'LES2'), (3, 4, 1, NULL), (4, 2, 20, NULL), (5, 4, 1, NULL), (6, 2, 30, NULL),
 (7, 4, 1, NULL), (8, 2, 20, NULL);
INSERT INTO InformationLink (ParentID, ChildID) VALUES (121, 1), (143, 2), (125, 3), (125, 4), (129, 5), (129, 6), (146, 7), (146, 8);
INSERT INTO GeometryData (ID, Shape3D, SizeX, SizeY, SizeZ) VALUES (1, 1, 0.2, 0.2, 0.1), (2, 1, 0.1, 0.1, 0.05);
INSERT INTO Spectrum (ID, Label, Content) VALUES (1, 'Frosted', '380 0.80
580 0.85
780 0.90');
INSERT INTO LampData (ID, LampTypeID, LightColor, ColorTemperature, ColorIndex, Load, Flux, IsAbsolutePhotometry) VALUES
 (1, 1, '830', '3000', 80, 20, 2000, 0), (2, 1, '840', '4000', 80, 30, 3000, 0);
INSERT INTO File (ID, FileName, FileContentID) VALUES (1, 'sample.ldt', 1), (2, 'front.png', NULL);
INSERT INTO FileContent (ID, Content) VALUES (1, X'44726164657265780D0A310D0A310D0A32340D0A31350D0A31390D0A31300D0A53522D310D0A53616D706C6520646F776E6C696768740D0A534C2D3130300D0A73616D706C652E6C64740D0A73616D706C650D0A3230300D0A300D0A3130300D0A3135300D0A300D0A300D0A300D0A300D0A300D0A3130300D0A39342E320D0A310D0A300D0A310D0A310D0A4C45440D0A323030300D0A333030300D0A38300D0A32300D0A302E3530300D0A302E3630300D0A302E3730300D0A302E3735300D0A302E3830300D0A302E3835300D0A302E3838300D0A302E3930300D0A302E3932300D0A302E3934300D0A300D0A31350D0A33300D0A34350D0A36300D0A37350D0A39300D0A3130350D0A3132300D0A3133350D0A3135300D0A3136350D0A3138300D0A3139350D0A3231300D0A3232350D0A3234300D0A3235350D0A3237300D0A3238350D0A3330300D0A3331350D0A3333300D0A3334350D0A300D0A31300D0A32300D0A33300D0A34300D0A35300D0A36300D0A37300D0A38300D0A39300D0A3130300D0A3131300D0A3132300D0A3133300D0A3134300D0A3135300D0A3136300D0A3137300D0A3138300D0A3330302E300D0A3239352E340D0A3238312E390D0A3235392E380D0A3232392E380D0A3139322E380D0A3135302E300D0A3130322E360D0A35322E310D0A302E300D0A302E300D0A302E300D0A302E300D0A302E300D0A302E300D0A302E300D0A302E300D0A302E300D0A302E300D0A');
INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES
 (110, 1, 5), (141, 2, 5), (123, 1, 6), (126, 1, 3), (130, 2, 3), (122, 1, 2), (150, 2, 2);
INSERT INTO _ArticleStatus VALUES (100);
INSERT INTO LS_Attribute (ID, ReplicationId, GroupId, AttributeType, InternalName) VALUES
 (1, '4ff360bf30b2442ea7046b50ac672eb3', 1, 1, 'Length'), (2, '638db54ceca649a3b2b1f8b718dd7c65', 1, 0, 'DALI');
INSERT INTO LS_ArticleAttribute (ArticleID, AttributeID, Value) VALUES (100, 1, '0.2'), (100, 2, 'True');
