-- Creates the database Inventur.sdf: sqlite3 Inventur.sdf < Inventur.sql
CREATE TABLE Lager (LagerNr CHAR(2) PRIMARY KEY, Bezeichnung VARCHAR(40));
CREATE TABLE Artikel (ArtikelNr INTEGER, LagerNr CHAR(2), Bezeichnung VARCHAR(40),
	EAN_1 VARCHAR(20), EAN_2 VARCHAR(20), EAN_3 VARCHAR(20), EAN_4 VARCHAR(20), EAN_5 VARCHAR(20),
	Inhalt FLOAT, EinhProGeb INTEGER, FaktorEinheiten INTEGER, FaktorOffene INTEGER,
	PRIMARY KEY (ArtikelNr, LagerNr));
CREATE TABLE Inventur (ID INTEGER PRIMARY KEY, LagerNr CHAR(2), ArtikelNr INTEGER, KlEinheiten FLOAT, Datum DATETIME);

INSERT INTO Lager VALUES ('01', 'Zentrallager'), ('02', 'Filiale');
INSERT INTO Artikel VALUES
	(1001, '01', 'Mineralwasser 6x1l', '4000000000017', NULL, NULL, NULL, NULL, 10, 6, 1, 1),
	(1001, '02', 'Mineralwasser 6x1l', '4000000000017', NULL, NULL, NULL, NULL, 10, 6, 1, 1),
	(1002, '01', 'Kaffee 500g', '4000000000024', '4000000000031', '0012345678905', NULL, NULL, 500, 12, 1, 1),
	(2001, '02', 'Apfelsaft 12x0,7l', '4000000000048', NULL, NULL, NULL, NULL, 7, 12, 1, 1);
INSERT INTO Inventur (LagerNr, ArtikelNr, KlEinheiten, Datum) VALUES
	('01', 1001, 253, '2026-12-01 08:15:00'),
	('02', 1001, 60, '2026-12-01 09:30:00'),
	('01', 1002, 6250, '2026-12-02 10:00:00'),
	('01', 1001, 17, '2026-12-02 11:45:00'),
	('02', 2001, 91, '2026-12-03 14:20:00');
