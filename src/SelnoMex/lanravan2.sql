-- lanravan2.sql: the firmware database lanravan2.esc, read by FormHW and FormServoTest through
-- the OleDb stand-in (stubs/OleDb). Build it with: sqlite3 lanravan2.esc < lanravan2.sql
-- Application: the program's major/minor version and where to look for newer ones.
-- Hotwire: one firmware image per adapter generation (key 1-2 = generation 2, key 3+ =
-- generation 3). usbfirmware is Intel HEX text; the image's bytes 0x0000-0x0001 hold the
-- version (big-endian), stored plain (the program xor-encodes on upload). updateflag is Jet's
-- Yes/No: 1 = prompt for updates, 0 = don't.

CREATE TABLE Application (
    app_major_version  INTEGER,
    app_newversion_url TEXT,
    app_download_url   TEXT,
    minor_version      INTEGER
);

CREATE TABLE Hotwire (
    key         INTEGER PRIMARY KEY,
    usbversion  INTEGER,
    usbfirmware TEXT,
    updateflag  BOOLEAN
);

INSERT INTO Application VALUES (11,
    'http://www.escvendor.example/hotwire/latestversion4.txt',
    'http://www.escvendor.example/hotwire/updates/lanravan.esc',
    3);

-- Generation 2, version 2010 = 0x07DA.
INSERT INTO Hotwire VALUES (1, 2010, ':1000000007DA02030405060708090A0B0C0D0E0F98
:10001000101112131415161718191A1B1C1D1E1F68
:10002000202122232425262728292A2B2C2D2E2F58
:00000001FF', 1);

-- Generation 3, version 3010 = 0x0BC2.
INSERT INTO Hotwire VALUES (3, 3010, ':100000000BC202030405060708090A0B0C0D0E0FAC
:10001000101112131415161718191A1B1C1D1E1F68
:10002000202122232425262728292A2B2C2D2E2F58
:00000001FF', 1);
