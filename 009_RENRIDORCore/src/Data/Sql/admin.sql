-- admin.db: the product data (rule sets, protection classes, test procedures with their options
-- and values, test types, roles, languages, translations, constants, help tree, standard visual
-- check questions and answers, the fixed test sequences with their threshold lists).
-- The tables follow the DbTable/DbColumn/DbReference mapping of RENRIDOR.Core.Model; the device
-- stand-in (stubs/device/setup.sh) runs this script with sqlite3 when /FFSDISK/DB/admin.db is missing.

CREATE TABLE Constants (
  Name TEXT PRIMARY KEY,
  Value TEXT);

CREATE TABLE Languages (
  Id INTEGER PRIMARY KEY,
  Shortname TEXT,
  Name TEXT,
  DateFormat TEXT,
  DateTimeFormat TEXT,
  CurHKL TEXT,
  CurLang TEXT);

CREATE TABLE Translations (
  languageId INTEGER,
  Shortname TEXT,
  Value TEXT,
  Revision INTEGER,
  IsDeleted BOOL,
  DontTranslate BOOL,
  PRIMARY KEY (languageId, Shortname));

CREATE TABLE Regions (
  Id INTEGER PRIMARY KEY,
  Code INTEGER,
  LanguageName TEXT,
  LanguageCode TEXT,
  Area TEXT,
  Visible BOOL,
  CheckPolarity BOOL);

CREATE TABLE RuleSets (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  Name TEXT,
  Ident TEXT);

CREATE TABLE ProtectionClasses (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  Name TEXT,
  Ident TEXT,
  WireCount INTEGER);

CREATE TABLE TestTypes (
  Id INTEGER PRIMARY KEY,
  Name TEXT);

CREATE TABLE TestProcedures (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  parentId INTEGER,
  ident TEXT,
  name TEXT,
  autoInstructions BOOL,
  prcdSpecificInstructions BOOL,
  ruleSetSpecificInstructions BOOL,
  protectionClassSpecificInstructions BOOL,
  clawSpecific BOOL,
  treePhasesSpecific BOOL,
  isDistributionBoard BOOL,
  isMA3Specific BOOL,
  EvSpecific BOOL);

CREATE TABLE TestOptions (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  testId INTEGER,
  defaultId INTEGER,
  Name TEXT,
  DoReTrigger BOOL,
  ProtocolName TEXT);

CREATE TABLE TestValues (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  optionId INTEGER,
  subTestId INTEGER,
  Name TEXT,
  Target TEXT,
  PropName TEXT,
  PropType TEXT,
  PropValue TEXT,
  PropIsStatic INTEGER,
  Enabled BOOL);

CREATE TABLE Roles (
  Id INTEGER PRIMARY KEY,
  UserLevel INTEGER,
  Name TEXT,
  Visible BOOL,
  MayDelete BOOL,
  AccessThresholdSettings BOOL,
  AccessExpertSettings BOOL,
  AccessUserManagement BOOL,
  LastManStanding BOOL,
  RequireFax BOOL,
  ResetUsers BOOL);

CREATE TABLE ViewQuestionAnswers (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  Name TEXT,
  IsGood BOOL);

CREATE TABLE ViewQuestions (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  Question TEXT,
  ViewLevel INTEGER,
  IsDeleted BOOL);

CREATE TABLE HelpCategories (
  Id INTEGER PRIMARY KEY,
  Name TEXT,
  FallbackKey TEXT,
  DefaultPicture TEXT,
  Pos INTEGER,
  parentId INTEGER);

CREATE TABLE Pruefung (
  Pruefung_ID INTEGER PRIMARY KEY,
  Pruefung_Name TEXT,
  Pruefung_Ablauf INTEGER,
  Pruefung_Ablauf_2 INTEGER,
  Pruefung_Nr INT,
  Pruefung_SK INTEGER,
  Grenzwerte_Index INTEGER,
  Ungueltig BOOL,
  Fest BOOL,
  Individuell BOOL,
  Pruefung_EV_Pruefablauf INTEGER,
  Pruefung_EV_Fehlertest INTEGER,
  Aenderungsdatum datetime);

CREATE TABLE Grenzwerte (
  Grenzwerte_Index INTEGER PRIMARY KEY AUTOINCREMENT,
  Hash TEXT,
  RSL_gw_rsl_701 REAL,
  RSL_gw_rsl_751 REAL,
  RSL_gw_rsl_544 REAL,
  RSL_gw_rslx REAL,
  RSL_gw_leit_laenge REAL,
  RSL_gw_leit_quersch REAL,
  RSL_gw_reserve1 REAL,
  RSL_gw_reserve2 REAL,
  RSL_gw_reserve3 REAL,
  RSL_gw_reserve4 REAL,
  RISO1_gw_sk1_701 REAL,
  RISO2_gw_sk1_701 REAL,
  RISO3_gw_sk1_701 REAL,
  RISO4_gw_sk1_701 REAL,
  RISO1_gw_sk2_701 REAL,
  RISO2_gw_sk2_701 REAL,
  RISO3_gw_sk2_701 REAL,
  RISO1_gw_sk3_701 REAL,
  RISO2_gw_sk3_701 REAL,
  RISO3_gw_sk3_701 REAL,
  RISO1_gw_sk1_751 REAL,
  RISO2_gw_sk1_751 REAL,
  RISO3_gw_sk1_751_b REAL,
  RISO3_gw_sk1_751_bf REAL,
  RISO3_gw_sk1_751_cf REAL,
  RISO4_gw_sk1_751 REAL,
  RISO1_gw_sk2_751 REAL,
  RISO2_gw_sk2_751 REAL,
  RISO3_gw_sk2_751_b REAL,
  RISO3_gw_sk2_751_bf REAL,
  RISO3_gw_sk2_751_cf REAL,
  RISO1_gw_sk1_544 REAL,
  RISO2_gw_sk1_544 REAL,
  RISO3_gw_sk1_544 REAL,
  RISO4_gw_sk1_544 REAL,
  RISO1_gw_sk2_544 REAL,
  RISO2_gw_sk2_544 REAL,
  RISO3_gw_sk2_544 REAL,
  RISO_gw_uiso REAL,
  RISO_gw_uiso_sek_pe REAL,
  RISO_gw_uiso_prim_sek REAL,
  RISO_gw_reserve1 REAL,
  RISO_gw_reserve2 REAL,
  RISO_gw_reserve3 REAL,
  RISO_gw_reserve4 REAL,
  IABL_gw_sk1_701 REAL,
  IABL_gw_sk1_544 REAL,
  IABL_gw_sk1_751 REAL,
  IABL_gw_sk2_751 REAL,
  IPABL_gw_sk1_bf_ac_751 REAL,
  IPABL_gw_sk1_cf_ac_751 REAL,
  IPABL_gw_sk1_bf_dc_751 REAL,
  IPABL_gw_sk1_cf_dc_751 REAL,
  IPABL_gw_sk2_bf_ac_751 REAL,
  IPABL_gw_sk2_cf_ac_751 REAL,
  IPABL_gw_sk2_bf_dc_751 REAL,
  IPABL_gw_sk2_cf_dc_751 REAL,
  IABL_gw_reserve1 REAL,
  IABL_gw_reserve2 REAL,
  IABL_gw_reserve3 REAL,
  IABL_gw_reserve4 REAL,
  IBER_gw_ib_701 REAL,
  IBER_gw_ib_544 REAL,
  IBER_gw_ib_544_ausg REAL,
  IBER_gw_reserve1 REAL,
  IBER_gw_reserve2 REAL,
  IBER_gw_reserve3 REAL,
  IBER_gw_reserve4 REAL,
  UA_gw_701 REAL,
  UA_gw_544_ac REAL,
  UA_gw_544_dc REAL,
  UA_gw_544_upeak REAL,
  UA_gw_544_u0_ac REAL,
  UA_gw_reserve1 REAL,
  UA_gw_reserve2 REAL,
  UA_gw_reserve3 REAL,
  RCD_gw_iausl REAL,
  RCD_gw_tausl_1I REAL,
  RCD_gw_tausl_5I REAL,
  RCD_gw_tausl_1_2I REAL,
  RCD_gw_u_ber REAL,
  RCD_gw_reserve1 REAL,
  RCD_gw_reserve2 REAL,
  RCD_gw_reserve3 REAL,
  RCD_gw_reserve4 REAL,
  KABEL_gw_leit_laenge REAL,
  KABEL_gw_leit_quersch REAL,
  KABEL_gw_anz_leiter REAL,
  KABEL_gw_r_leit REAL,
  KABEL_gw_reserve1 REAL,
  KABEL_gw_reserve2 REAL,
  KABEL_gw_reserve3 REAL,
  KABEL_gw_reserve4 REAL,
  GW_Testzeit_rsl INTEGER,
  GW_Testzeit_riso INTEGER,
  GW_Testzeit_iabl INTEGER,
  GW_Testzeit_pabl INTEGER,
  GW_Testzeit_iber INTEGER,
  GW_Testzeit_iber_ausg INTEGER,
  GW_Testzeit_funkt INTEGER,
  GW_Testzeit_pelv INTEGER,
  GW_Testzeit_u_schw INTEGER,
  GW_Testzeit_prcd INTEGER,
  GW_Testzeit_kabel INTEGER,
  GW_Testzeit_umpolung INTEGER,
  GW_Testzeit_reserve1 INTEGER,
  GW_Testzeit_reserve2 INTEGER,
  GW_Testzeit_reserve3 INTEGER,
  GW_Testzeit_reserve4 INTEGER,
  EV_gw_Imax_AC REAL,
  GW_Testzeit_EV INTEGER,
  RCD_gw_iausl_DC REAL,
  RCD_gw_uber_DC REAL,
  RCD_gw_tausl_1_2I_DC REAL,
  RCD_gw_tausl_1I_DC REAL,
  RCD_gw_tausl_5I_DC REAL,
  EV_gw_PpPeResistMax REAL,
  EV_gw_PpPeResistMin REAL,
  EV_gw_ErrorModeEDisconTime REAL,
  EV_gw_ErrorPeOpenDisconTime REAL,
  EV_gw_ErrorDiShDisonTime REAL,
  EV_gw_MinTimeModeA REAL,
  EV_gw_MinTimeModeB REAL,
  EV_gw_MinTimeAfterFailure REAL,
  EV_gw_Imax_AC_Mains_Plug REAL,
  EV_gw_Imax_AC_Car_Plug REAL,
  Ev_gw_Connection_CP_Resist REAL);

-- Rows the program needs. Ids are the ones the code hard-codes; names the code compares are
-- written as the code compares them, other texts are placeholders.

INSERT INTO Constants (Name, Value) VALUES
  ('Firmware-Version', '1.0'),
  ('DB-Version', '18'),
  ('UserDB-Version', '1'),
  ('MAEV1-Version', '1.0');

INSERT INTO Languages (Id, Shortname, Name, DateFormat, DateTimeFormat, CurHKL, CurLang) VALUES
  (1, 'de', 'Deutsch', 'dd.MM.yyyy', 'dd.MM.yyyy HH:mm', '00000407', 'de-DE'),
  (2, 'en', 'English', 'dd/MM/yyyy', 'dd/MM/yyyy HH:mm', '00000409', 'en-GB');

INSERT INTO RuleSets (Id, Name, Ident) VALUES
  (1, 'VDE 0701-0702', '0701'),
  (2, 'VDE 0751-1', '0751'),
  (3, 'VDE 0544-4', '0544'),
  (4, 'VDE 0701', '50678'),
  (5, 'VDE 0702', '50699');

INSERT INTO ProtectionClasses (Id, Name, Ident, WireCount) VALUES
  (1, 'Schutzklasse I', 'SK1', 3),
  (2, 'Schutzklasse II', 'SK2', 2),
  (3, 'Schutzklasse III', 'SK3', 2);

INSERT INTO TestTypes (Id, Name) VALUES
  (1, 'Wiederholungsprüfung (VDE 0702)'),
  (2, 'Instandsetzungsprüfung (VDE 0701)'),
  (3, 'Änderungsprüfung (VDE 0701)'),
  (4, 'Eingangsprüfung (VDE 0702)');

INSERT INTO Roles (Id, UserLevel, Name, Visible, MayDelete, AccessThresholdSettings, AccessExpertSettings, AccessUserManagement, LastManStanding, RequireFax, ResetUsers) VALUES
  (1, 1, 'Admin', 1, 0, 1, 1, 1, 1, 0, 0),
  (2, 2, 'User', 1, 1, 0, 0, 0, 0, 0, 0),
  (3, 0, 'Service', 0, 0, 1, 1, 1, 0, 0, 1);

INSERT INTO ViewQuestionAnswers (Id, Name, IsGood) VALUES
  (1, 'OK', 1),
  (2, 'Fehler', 0),
  (3, 'Nicht vorhanden', 1);

INSERT INTO ViewQuestions (Id, Question, ViewLevel, IsDeleted) VALUES
  (1, 'Gehäuse unbeschädigt', 1, 0),
  (2, 'Anschlussleitung unbeschädigt', 1, 0),
  (3, 'Stecker unbeschädigt', 1, 0),
  (4, 'Zugentlastung in Ordnung', 2, 0),
  (5, 'Aufschriften vollständig', 2, 0);

INSERT INTO HelpCategories (Id, Name, FallbackKey, DefaultPicture, Pos, parentId) VALUES
  (1, 'root', NULL, NULL, 0, NULL),
  (2, 'Schutzleiterwiderstand', NULL, NULL, 1, 1),
  (3, 'Isolationswiderstand', NULL, NULL, 2, 1),
  (4, 'Schutzleiterstrom', NULL, NULL, 3, 1),
  (5, 'Berührungsstrom', NULL, NULL, 4, 1),
  (6, 'Ableitstrom', NULL, NULL, 5, 1),
  (7, 'Funktionsprüfung', NULL, NULL, 6, 1),
  (8, 'EV / Wallbox', NULL, NULL, 7, 1),
  (9, 'Misst den Widerstand des Schutzleiters zwischen dem Schutzkontakt des Netzsteckers und den berührbaren leitfähigen Teilen des Prüflings (Schutzklasse I).', NULL, NULL, 1, 2),
  (10, 'Misst den Widerstand zwischen den aktiven Leitern und dem Schutzleiter bzw. den berührbaren leitfähigen Teilen mit Gleichspannung.', NULL, NULL, 1, 3),
  (11, 'Misst den Strom im Schutzleiter, während der Prüfling an Netzspannung betrieben wird.', NULL, NULL, 1, 4),
  (12, 'Misst den Strom, der über berührbare leitfähige Teile zur Erde fließen kann, während der Prüfling betrieben wird.', NULL, NULL, 1, 5),
  (13, 'Misst den Ableitstrom des Prüflings.', NULL, NULL, 1, 6),
  (14, 'Betreibt den Prüfling an Netzspannung und zeigt Spannung, Strom und Leistung.', NULL, NULL, 1, 7),
  (15, 'Prüft Ladeeinrichtungen für Elektrofahrzeuge (Mode 2 und Mode 3) über den EV-Adapter.', NULL, NULL, 1, 8);

INSERT INTO TestProcedures (Id, parentId, ident, name, autoInstructions, prcdSpecificInstructions, ruleSetSpecificInstructions, protectionClassSpecificInstructions, clawSpecific, treePhasesSpecific, isDistributionBoard, isMA3Specific, EvSpecific) VALUES
  (1, NULL, 'RPE', 'Schutzleiterwiderstand', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (2, NULL, 'PRCD', 'PRCD', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (3, 2, 'PRCD-AC', 'PRCD AC', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (4, 2, 'PRCD-A', 'PRCD A', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (5, 2, 'PRCD-F', 'PRCD F', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (6, 2, 'PRCD-B', 'PRCD B', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (7, 2, 'PRCD-B+', 'PRCD B+', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (8, 2, 'PRCD-2POL', 'PRCD 2-polig', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (9, 2, 'PRCD-3POL', 'PRCD 3-polig', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (10, 2, 'PRCD-K', 'PRCD K', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (11, 2, 'PRCD-S', 'PRCD S', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (12, 2, 'PRCD-S+', 'PRCD S Plus', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (13, NULL, 'PRCD-ABL', 'PRCD-Prüfung', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (14, NULL, 'RISO', 'Isolationswiderstand', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (15, 14, 'RISO-1', 'Isolationswiderstand 1', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (16, 14, 'RISO-2', 'Isolationswiderstand 2', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (17, 14, 'RISO-3', 'Isolationswiderstand 3', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (18, 14, 'RISO-OUT', 'Isolationswiderstand Ausgang', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (19, NULL, 'IPE', 'Schutzleiterstrom', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (20, NULL, 'IBER', 'Berührungsstrom', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (21, NULL, 'IABL', 'Ableitstrom', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (22, NULL, 'PABL', 'Patientenableitstrom', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (23, NULL, 'IBERAUSG', 'Berührungsstrom Ausgang', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (24, NULL, 'PELV', 'Schutzkleinspannung', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (25, NULL, 'SCHWEISS', 'Leerlaufspannung Schweißgerät', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (26, NULL, 'KABEL', 'Leitungsprüfung', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (27, NULL, 'LNPE', 'L-N-PE', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (28, NULL, 'DURCHGANG', 'Durchgang', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (29, NULL, 'VERBR', 'Verbraucher', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (30, NULL, 'SPGPE', 'Spannung PE', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (31, NULL, 'FUNKT', 'Funktionsprüfung', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (32, 14, 'RISO-4', 'Isolationswiderstand 4', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (33, NULL, 'PRCD-DC', 'PRCD DC', 0, 0, 0, 0, 0, 0, 0, 0, 0),
  (35, NULL, 'EV', 'Ladeeinrichtung', 0, 0, 0, 0, 0, 0, 0, 0, 1),
  (36, 35, 'EV_MODE2_1PH_TYP1', 'EV Mode 2 1ph. Typ 1', 0, 0, 0, 0, 0, 0, 0, 0, 1),
  (37, 35, 'EV_MODE2_1PH_TYP2', 'EV Mode 2 1ph. Typ 2', 0, 0, 0, 0, 0, 0, 0, 0, 1),
  (38, 35, 'EV_MODE2_3PH_TYP2', 'EV Mode 2 3ph. Typ 2', 0, 0, 0, 0, 0, 0, 0, 0, 1),
  (39, 35, 'EV_MODE3_1PH_2TYP1', 'EV Mode 3 1ph. Typ 2 auf Typ 1', 0, 0, 0, 0, 0, 0, 0, 0, 1),
  (40, 35, 'EV_MODE3_1PH_2TYP2', 'EV Mode 3 1ph. Typ 2 auf Typ 2', 0, 0, 0, 0, 0, 0, 0, 0, 1),
  (41, 35, 'EV_MODE3_3PH_2TYP2', 'EV Mode 3 3ph.', 0, 0, 0, 0, 0, 0, 0, 0, 1);

-- Options in the order the code indexes them (Options[0], Options[1]); every default is one of
-- the option's own values.
INSERT INTO TestOptions (Id, testId, defaultId, Name, DoReTrigger, ProtocolName) VALUES
  (1, 1, 2, 'Prüfstrom', 0, NULL),
  (2, 13, 86, 'Auslösestrom', 0, NULL),
  (3, 15, 81, 'Prüfspannung', 0, NULL),
  (4, 16, 83, 'Prüfspannung', 0, NULL),
  (5, 17, 84, 'Prüfspannung', 0, NULL),
  (6, 17, 68, 'Anwendungsteil', 0, NULL),
  (7, 32, 85, 'Prüfspannung', 0, NULL),
  (8, 18, 82, 'Prüfspannung', 0, NULL),
  (9, 19, 12, 'Messverfahren', 0, NULL),
  (10, 20, 16, 'Messverfahren', 0, NULL),
  (11, 21, 32, 'Messverfahren', 0, NULL),
  (12, 22, 37, 'Messverfahren', 0, NULL),
  (13, 22, 80, 'Anwendungsteil', 0, NULL),
  (14, 23, 64, 'Messverfahren', 0, NULL),
  (15, 31, 51, 'Messverfahren', 0, NULL),
  (16, 35, 91, 'Prüfablauf', 0, NULL);

INSERT INTO TestValues (Id, optionId, subTestId, Name, Target, PropName, PropType, PropValue, PropIsStatic, Enabled) VALUES
  (1, 1, NULL, '600 mA', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (2, 1, NULL, '200 mA', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (5, 2, NULL, '10 mA', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (6, 2, NULL, '30 mA', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (7, 2, NULL, '100 mA', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (8, 2, NULL, '300 mA', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (86, 2, NULL, 'aus Grenzwerten', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (9, 3, NULL, '250 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (10, 3, NULL, '500 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (11, 3, NULL, '1000 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (81, 3, NULL, 'aus Grenzwerten', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (55, 4, NULL, '250 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (56, 4, NULL, '500 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (57, 4, NULL, '1000 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (83, 4, NULL, 'aus Grenzwerten', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (58, 5, NULL, '250 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (59, 5, NULL, '500 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (60, 5, NULL, '1000 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (84, 5, NULL, 'aus Grenzwerten', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (68, 6, NULL, 'Anwendungsteil B', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (69, 6, NULL, 'Anwendungsteil BF', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (70, 6, NULL, 'Anwendungsteil CF', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (71, 7, NULL, '250 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (72, 7, NULL, '500 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (73, 7, NULL, '1000 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (85, 7, NULL, 'aus Grenzwerten', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (61, 8, NULL, '250 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (62, 8, NULL, '500 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (63, 8, NULL, '1000 V', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (82, 8, NULL, 'aus Grenzwerten', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (12, 9, NULL, 'Differenzstrommessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (13, 9, NULL, 'Direktmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (14, 9, NULL, 'Ersatzableitstrommessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (15, 9, NULL, 'Zangenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (74, 9, NULL, 'Dreiphasenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (87, 9, NULL, 'CEE-Leitungsadapter', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (16, 10, NULL, 'Differenzstrommessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (17, 10, NULL, 'Direktmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (18, 10, NULL, 'Ersatzableitstrommessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (19, 10, NULL, 'Zangenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (76, 10, NULL, 'Dreiphasenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (88, 10, NULL, 'CEE-Leitungsadapter', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (32, 11, NULL, 'Differenzstrommessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (33, 11, NULL, 'Direktmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (34, 11, NULL, 'Ersatzableitstrommessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (35, 11, NULL, 'Zangenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (77, 11, NULL, 'Dreiphasenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (89, 11, NULL, 'CEE-Leitungsadapter', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (37, 12, NULL, 'Direktmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (38, 12, NULL, 'Ersatzableitstrommessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (80, 13, NULL, 'Anwendungsteil B', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (48, 13, NULL, 'Anwendungsteil BF', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (49, 13, NULL, 'Anwendungsteil CF', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (64, 14, NULL, 'Direktmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (78, 14, NULL, 'Dreiphasenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (51, 15, NULL, 'Differenzstrommessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (52, 15, NULL, 'Direktmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (54, 15, NULL, 'Zangenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (75, 15, NULL, 'Dreiphasenmessung', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (90, 15, NULL, 'CEE-Leitungsadapter', 'TestProcedure', NULL, NULL, NULL, 0, 1),
  (91, 16, NULL, 'Standard', 'TestProcedure', NULL, NULL, NULL, 0, 1);

-- The fixed test sequence 1 (VDE 0701-0702, protection class I: RPE, RISO, IPE, function test),
-- which CreateAppDb copies into every app database, and its threshold list.
INSERT INTO Grenzwerte (Grenzwerte_Index) VALUES (1);

INSERT INTO Pruefung (Pruefung_ID, Pruefung_Name, Pruefung_Ablauf, Pruefung_Ablauf_2, Pruefung_Nr, Pruefung_SK, Grenzwerte_Index, Ungueltig, Fest, Individuell, Pruefung_EV_Pruefablauf, Pruefung_EV_Fehlertest) VALUES
  (1, 'Standard', 19005496, 0, 1, 1, 1, 0, 1, 0, 0, 0);
