-- Company database: every user's views (userkey per user) and the settings table dbCompany reads.
CREATE TABLE tbl_settings (
	lic TEXT, userkey TEXT, timing INTEGER, groups INTEGER, favourites TEXT,
	owntime1 TEXT, owntime2 TEXT, owntime3 TEXT, owntime4 TEXT,
	owntime5 TEXT, owntime6 TEXT, owntime7 TEXT, owntime8 TEXT,
	owntimes INTEGER, firsttime INTEGER, language INTEGER, random INTEGER, volume INTEGER,
	pgmstate INTEGER, randompos INTEGER, nextview INTEGER);
CREATE TABLE tbl_views (timestamp INTEGER, video INTEGER, status INTEGER, userkey TEXT);
