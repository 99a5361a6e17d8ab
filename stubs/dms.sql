-- Stand-in for the DMS database (an SQL Server that can't be had here): the schema that the
-- stand-in dmslib reads, in SQLite, and a small sample. A server's file <main folder>/<server>.db
-- is made from this script when it doesn't exist yet.

-- A job without stopJob is a live job.
CREATE TABLE jobs (identifier TEXT PRIMARY KEY, name TEXT NOT NULL, startJob TEXT NOT NULL, stopJob TEXT);

-- The devices of a job.
CREATE TABLE units (jobIdentifier TEXT NOT NULL, connection TEXT NOT NULL, nameUser TEXT NOT NULL,
    PRIMARY KEY (jobIdentifier, connection));

-- unit is the name of the channel's unit in UnitConverter.
CREATE TABLE channels (jobIdentifier TEXT NOT NULL, unitConnection TEXT NOT NULL, name TEXT NOT NULL,
    nameUser TEXT NOT NULL, unit TEXT NOT NULL, unitUser TEXT NOT NULL,
    PRIMARY KEY (jobIdentifier, unitConnection, name));

-- One row a channel; the rows of one lineId make a data line.
CREATE TABLE data (lineId INTEGER NOT NULL, jobIdentifier TEXT NOT NULL, dateTime TEXT NOT NULL,
    unitConnection TEXT NOT NULL, channelName TEXT NOT NULL, value REAL NOT NULL, modifiedValue REAL,
    PRIMARY KEY (jobIdentifier, lineId, unitConnection, channelName));

-- value in base unit = value * factor + offset
CREATE TABLE UnitConverter (name TEXT PRIMARY KEY, description TEXT NOT NULL, category TEXT NOT NULL,
    factor REAL NOT NULL, "offset" REAL NOT NULL);

INSERT INTO UnitConverter VALUES
    ('m', 'meter', 'length', 1, 0),
    ('ft', 'foot', 'length', 0.3048, 0),
    ('Pa', 'pascal', 'pressure', 1, 0),
    ('bar', 'bar', 'pressure', 100000, 0),
    ('psi', 'pound per square inch', 'pressure', 6894.757, 0),
    ('kg', 'kilogram', 'weight and mass', 1, 0),
    ('t', 'tonne', 'weight and mass', 1000, 0),
    ('lb', 'pound', 'weight and mass', 0.45359237, 0),
    ('m3/s', 'cubic meter per second', 'volume flow rate', 1, 0),
    ('m3/min', 'cubic meter per minute', 'volume flow rate', 0.016666667, 0),
    ('l/min', 'liter per minute', 'volume flow rate', 0.000016666667, 0),
    ('bbl/min', 'barrel per minute', 'volume flow rate', 0.0026497882, 0),
    ('m3', 'cubic meter', 'volume', 1, 0),
    ('l', 'liter', 'volume', 0.001, 0),
    ('bbl', 'barrel', 'volume', 0.158987295, 0),
    ('nm3/s', 'normal cubic meter per second', 'specific volume flow rate', 1, 0),
    ('nm3/min', 'normal cubic meter per minute', 'specific volume flow rate', 0.016666667, 0),
    ('scf/min', 'standard cubic foot per minute', 'specific volume flow rate', 0.00047194744, 0),
    ('nm3', 'normal cubic meter', 'specific volume', 1, 0),
    ('scf', 'standard cubic foot', 'specific volume', 0.028316847, 0),
    ('m/s', 'meter per second', 'speed', 1, 0),
    ('m/min', 'meter per minute', 'speed', 0.016666667, 0),
    ('ft/min', 'foot per minute', 'speed', 0.00508, 0);

INSERT INTO jobs VALUES
    ('A-0001', 'Well 12 cleanout', '2026-11-02 08:00:00', '2026-11-02 08:11:00'),
    ('L-0002', 'Well 7 nitrogen lift', '2026-12-01 06:00:00', NULL);

INSERT INTO units VALUES
    ('A-0001', 'COM1', 'Injector head'),
    ('A-0001', 'COM2', 'Pump'),
    ('L-0002', 'COM1', 'Injector head'),
    ('L-0002', 'COM3', 'Nitrogen unit');

INSERT INTO channels VALUES
    ('A-0001', 'COM1', 'depth', 'Depth', 'm', 'm'),
    ('A-0001', 'COM1', 'weight', 'Weight', 'kg', 'kg'),
    ('A-0001', 'COM2', 'pressure', 'Tubing pressure', 'bar', 'bar'),
    ('A-0001', 'COM2', 'rate', 'Pump rate', 'l/min', 'l/min'),
    ('L-0002', 'COM1', 'depth', 'Depth', 'ft', 'ft'),
    ('L-0002', 'COM1', 'speed', 'Speed', 'm/min', 'm/min'),
    ('L-0002', 'COM3', 'n2rate', 'N2 rate', 'scf/min', 'scf/min');

INSERT INTO data VALUES
    (1, 'A-0001', '2026-11-02 08:00:00', 'COM1', 'depth', 0, NULL),
    (1, 'A-0001', '2026-11-02 08:00:00', 'COM1', 'weight', 2000, NULL),
    (1, 'A-0001', '2026-11-02 08:00:00', 'COM2', 'pressure', 10, NULL),
    (1, 'A-0001', '2026-11-02 08:00:00', 'COM2', 'rate', 0, NULL),
    (2, 'A-0001', '2026-11-02 08:01:00', 'COM1', 'depth', 25, NULL),
    (2, 'A-0001', '2026-11-02 08:01:00', 'COM1', 'weight', 2100, NULL),
    (2, 'A-0001', '2026-11-02 08:01:00', 'COM2', 'pressure', 12, NULL),
    (2, 'A-0001', '2026-11-02 08:01:00', 'COM2', 'rate', 300, NULL),
    (3, 'A-0001', '2026-11-02 08:02:00', 'COM1', 'depth', 50, NULL),
    (3, 'A-0001', '2026-11-02 08:02:00', 'COM1', 'weight', 2250, NULL),
    (3, 'A-0001', '2026-11-02 08:02:00', 'COM2', 'pressure', 15, 14),
    (3, 'A-0001', '2026-11-02 08:02:00', 'COM2', 'rate', 320, NULL),
    (4, 'A-0001', '2026-11-02 08:03:00', 'COM1', 'depth', 75, NULL),
    (4, 'A-0001', '2026-11-02 08:03:00', 'COM1', 'weight', 9999, 2400),
    (4, 'A-0001', '2026-11-02 08:03:00', 'COM2', 'pressure', 18, NULL),
    (4, 'A-0001', '2026-11-02 08:03:00', 'COM2', 'rate', 330, NULL),
    (5, 'A-0001', '2026-11-02 08:04:00', 'COM1', 'depth', 100, NULL),
    (5, 'A-0001', '2026-11-02 08:04:00', 'COM1', 'weight', 2550, NULL),
    (5, 'A-0001', '2026-11-02 08:04:00', 'COM2', 'pressure', 21, NULL),
    (5, 'A-0001', '2026-11-02 08:04:00', 'COM2', 'rate', 340, NULL),
    (6, 'A-0001', '2026-11-02 08:05:00', 'COM1', 'depth', 125, NULL),
    (6, 'A-0001', '2026-11-02 08:05:00', 'COM1', 'weight', 2700, NULL),
    (6, 'A-0001', '2026-11-02 08:05:00', 'COM2', 'pressure', 24, NULL),
    (6, 'A-0001', '2026-11-02 08:05:00', 'COM2', 'rate', 340, NULL),
    (7, 'A-0001', '2026-11-02 08:06:00', 'COM1', 'depth', 150, NULL),
    (7, 'A-0001', '2026-11-02 08:06:00', 'COM1', 'weight', 2850, NULL),
    (7, 'A-0001', '2026-11-02 08:06:00', 'COM2', 'pressure', 26, NULL),
    (7, 'A-0001', '2026-11-02 08:06:00', 'COM2', 'rate', 350, NULL),
    (8, 'A-0001', '2026-11-02 08:07:00', 'COM1', 'depth', 175, NULL),
    (8, 'A-0001', '2026-11-02 08:07:00', 'COM1', 'weight', 3000, NULL),
    (8, 'A-0001', '2026-11-02 08:07:00', 'COM2', 'pressure', 28, NULL),
    (8, 'A-0001', '2026-11-02 08:07:00', 'COM2', 'rate', 350, NULL),
    (9, 'A-0001', '2026-11-02 08:08:00', 'COM1', 'depth', 200, NULL),
    (9, 'A-0001', '2026-11-02 08:08:00', 'COM1', 'weight', 3150, NULL),
    (9, 'A-0001', '2026-11-02 08:08:00', 'COM2', 'pressure', 30, NULL),
    (9, 'A-0001', '2026-11-02 08:08:00', 'COM2', 'rate', 0, 360),
    (10, 'A-0001', '2026-11-02 08:09:00', 'COM1', 'depth', 180, NULL),
    (10, 'A-0001', '2026-11-02 08:09:00', 'COM1', 'weight', 2900, NULL),
    (10, 'A-0001', '2026-11-02 08:09:00', 'COM2', 'pressure', 27, NULL),
    (10, 'A-0001', '2026-11-02 08:09:00', 'COM2', 'rate', 300, NULL),
    (11, 'A-0001', '2026-11-02 08:10:00', 'COM1', 'depth', 90, NULL),
    (11, 'A-0001', '2026-11-02 08:10:00', 'COM1', 'weight', 2400, NULL),
    (11, 'A-0001', '2026-11-02 08:10:00', 'COM2', 'pressure', 16, NULL),
    (11, 'A-0001', '2026-11-02 08:10:00', 'COM2', 'rate', 150, NULL),
    (12, 'A-0001', '2026-11-02 08:11:00', 'COM1', 'depth', 0, NULL),
    (12, 'A-0001', '2026-11-02 08:11:00', 'COM1', 'weight', 2000, NULL),
    (12, 'A-0001', '2026-11-02 08:11:00', 'COM2', 'pressure', 10, NULL),
    (12, 'A-0001', '2026-11-02 08:11:00', 'COM2', 'rate', 0, NULL),
    (1, 'L-0002', '2026-12-01 06:00:00', 'COM1', 'depth', 0, NULL),
    (1, 'L-0002', '2026-12-01 06:00:00', 'COM1', 'speed', 0, NULL),
    (1, 'L-0002', '2026-12-01 06:00:00', 'COM3', 'n2rate', 0, NULL),
    (2, 'L-0002', '2026-12-01 06:00:01', 'COM1', 'depth', 1.5, NULL),
    (2, 'L-0002', '2026-12-01 06:00:01', 'COM1', 'speed', 9, NULL),
    (2, 'L-0002', '2026-12-01 06:00:01', 'COM3', 'n2rate', 500, NULL),
    (3, 'L-0002', '2026-12-01 06:00:02', 'COM1', 'depth', 3, NULL),
    (3, 'L-0002', '2026-12-01 06:00:02', 'COM1', 'speed', 9, NULL),
    (3, 'L-0002', '2026-12-01 06:00:02', 'COM3', 'n2rate', 800, 750),
    (4, 'L-0002', '2026-12-01 06:00:03', 'COM1', 'depth', 4.5, NULL),
    (4, 'L-0002', '2026-12-01 06:00:03', 'COM1', 'speed', 9, NULL),
    (4, 'L-0002', '2026-12-01 06:00:03', 'COM3', 'n2rate', 800, NULL);
