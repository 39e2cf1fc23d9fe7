-- pms 資料庫結構及種子資料 (表名、欄名同程式)
CREATE TABLE "SYS_menudat" ("MsgId" varchar(20) PRIMARY KEY, "MENU_ID" varchar(20) NOT NULL, "MENU_URL" varchar(100) NOT NULL,
    "MENU_TEXT" varchar(50) NOT NULL, "MENU_LEVEL" int, "MENU_VOID" int, "MENU_KEY" varchar(20) NOT NULL, "URL_KEY" varchar(20) NOT NULL);
CREATE TABLE "SYS_menudathq" (LIKE "SYS_menudat" INCLUDING ALL);
CREATE TABLE "SYS_userdat" ("MsgId" varchar(20) PRIMARY KEY, "USER_ID" varchar(20), "USER_PASSWD" varchar(50), "USER_NAME" varchar(50),
    "USER_DEPT" varchar(50), "USER_MEMO" varchar(200), "USER_PREM" smallint, "CREATE_ID" varchar(20), "CREATE_DT" timestamp,
    "NO_STORE" varchar(10), "CANCEL" varchar(1), "TEL1" varchar(20), "TEL2" varchar(20), "EMAIL" varchar(100), "IMG" varchar(100),
    "Client_ID" varchar(100));
CREATE TABLE "LineNotify" ("access_token" varchar(100) PRIMARY KEY, "authorize_code" varchar(100), "Client_ID" varchar(50),
    "CREATE_ID" varchar(20), "CREATE_DT" timestamp);
CREATE TABLE "POS_NM_STORE" ("MsgId" varchar(20) PRIMARY KEY, "NO_STORE" varchar(10), "NM_STORE" varchar(50), "KEY_TEXT" varchar(50),
    "ID_OFFICE" varchar(20));

INSERT INTO "SYS_menudat" VALUES
    ('1', 'Item010000', '', '門市作業', 1, 0, 'A', ''),
    ('2', 'Item010100', 'Default.aspx', '首頁', 2, 0, 'A', 'A'),
    ('3', 'Item010200', 'POS_old.aspx', '停用作業', 2, 1, 'A', 'B');
INSERT INTO "SYS_menudathq" VALUES
    ('1', 'HQ020000', '', '總部作業', 1, 0, 'B', ''),
    ('2', 'HQ020100', 'Login.aspx', '重新登入', 2, 0, 'B', 'C');
INSERT INTO "POS_NM_STORE" VALUES ('1', '0001', '台中公益店', '', '臺中市'), ('2', '0000', '總公司', '', '臺北市');
-- USER_PASSWD：base64(16 位元組 salt + PBKDF2-SHA1 10000 次 20 位元組)，種子密碼皆為 pms1234
INSERT INTO "SYS_userdat" ("MsgId", "USER_ID", "USER_PASSWD", "USER_NAME", "USER_DEPT", "USER_PREM", "CREATE_DT", "NO_STORE", "Client_ID") VALUES
    ('1', 'S001', '9jH4+OjyrOwBnXNB7WxsZRL2JNFPEOAfBwMduniCeZc+ZcHO', '王小明', '門市部', 1, now(), '0001', 'PMS'),
    ('2', 'H001', 'aR52aQmXr5vaaG7JBK/oHLih2QukKBG7g3ky1p7VS4LOhj5+', '陳大華', '總管理處', 3, now(), '', 'OTHER,PMS'),
    ('3', 'S002', 'U4OjVfQZ+CDBTYw2PKEtXLUZeC/vm4KdWg71DHodOf6JIoc4', '林美玲', '門市部', 1, now(), '0001', NULL);
-- H001 的權杖 LINE 已不認得
INSERT INTO "LineNotify" VALUES ('TOKEN-S001', '', 'PMS', 'S001', now()), ('TOKEN-H001-OLD', '', 'PMS', 'H001', now());
