-- User database: the settings row as it was before MigrateDb adds its columns, and the view log.
CREATE TABLE tbl_settings (
	lic TEXT, userkey TEXT, timing INTEGER, groups INTEGER, favourites TEXT,
	owntime1 TEXT, owntime2 TEXT, owntime3 TEXT, owntime4 TEXT,
	owntime5 TEXT, owntime6 TEXT, owntime7 TEXT, owntime8 TEXT,
	owntimes INTEGER, firsttime INTEGER, language INTEGER, random INTEGER, volume INTEGER,
	pgmstate INTEGER, randompos INTEGER, nextview INTEGER);
INSERT INTO tbl_settings VALUES ('nolic', 'nokey', 60, 0, '', '', '', '', '', '', '', '', '',
	255, 1, 0, 0, 100, 0, 0, 0);
CREATE TABLE tbl_views (timestamp INTEGER, video INTEGER, status INTEGER, userkey TEXT);
