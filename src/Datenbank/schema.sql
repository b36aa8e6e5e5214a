-- Schema of the back end's tables for MariaDB, used through DbZugriffMySql (and ODBC).
-- The database is named dbo, so statements that still say dbo.table also resolve.
-- Column types read back as the .NET types the mappers ask for:
-- TINYINT UNSIGNED = Byte, SMALLINT = Int16, INT = Int32, TINYINT(1) = Boolean, DATETIME, VARCHAR = string.
CREATE DATABASE IF NOT EXISTS dbo CHARACTER SET utf8mb4;
USE dbo;

CREATE TABLE IF NOT EXISTS opti (
  opti_mandant     TINYINT UNSIGNED NOT NULL,
  opti_option      SMALLINT NOT NULL,
  opti_userid      SMALLINT NOT NULL,
  opti_pcname      VARCHAR(50) NOT NULL DEFAULT '',
  opti_bezeichnung VARCHAR(100),
  opti_typ         VARCHAR(10),
  opti_wert        VARCHAR(1000),
  opti_editor      SMALLINT,
  opti_editdat     DATETIME,
  opti_Systemweit  TINYINT(1),
  PRIMARY KEY (opti_mandant, opti_option, opti_userid, opti_pcname)
);

CREATE TABLE IF NOT EXISTS makro (
  makro_Bezeichnung     VARCHAR(100) NOT NULL,
  makro_Formular        VARCHAR(100) NOT NULL,
  makro_Editor          SMALLINT NOT NULL,
  makro_Mandant         TINYINT UNSIGNED NOT NULL,
  makro_Formularcaption VARCHAR(100),
  makro_Controls        MEDIUMTEXT,
  makro_Includes        TEXT,
  makro_Excludes        TEXT,
  makro_EditDat         DATETIME,
  PRIMARY KEY (makro_Bezeichnung, makro_Formular, makro_Editor, makro_Mandant)
);

-- reql_id holds a Guid as 16 bytes (connection string OldGuids=true).
CREATE TABLE IF NOT EXISTS reql (
  reql_id              VARBINARY(16) NOT NULL PRIMARY KEY,
  reql_datum           DATETIME,
  reql_serverparameter TEXT,
  reql_method          VARCHAR(10),
  reql_statuscode      SMALLINT,
  reql_controller      VARCHAR(100),
  reql_action          VARCHAR(100),
  reql_device_id       VARCHAR(100),
  reql_request         MEDIUMTEXT,
  reql_response        MEDIUMTEXT,
  reql_exception       TEXT
);

CREATE TABLE IF NOT EXISTS ilog (
  ilog_id        INT AUTO_INCREMENT PRIMARY KEY,
  ilog_datum     DATETIME,
  ilog_thread    VARCHAR(255),
  ilog_level     VARCHAR(10),
  ilog_logger    VARCHAR(255),
  ilog_eintrag   VARCHAR(4000),
  ilog_exception VARCHAR(2000),
  ilog_user      VARCHAR(20)
);

CREATE TABLE IF NOT EXISTS isvr (
  isvr_haendlerid    VARCHAR(20) NOT NULL PRIMARY KEY,
  isvr_servername    VARCHAR(100),
  isvr_datenbankname VARCHAR(100)
);

CREATE TABLE IF NOT EXISTS benu (
  benu_userid      SMALLINT NOT NULL PRIMARY KEY,
  benu_domainlogin VARCHAR(100),
  benu_sprache     VARCHAR(10)
);

CREATE TABLE IF NOT EXISTS lize (
  lize_anzahl_umsatzapp TINYINT UNSIGNED NOT NULL
);

CREATE TABLE IF NOT EXISTS licl (
  licl_mandant   TINYINT UNSIGNED NOT NULL,
  licl_modulname VARCHAR(50) NOT NULL,
  licl_id        VARCHAR(36) NOT NULL,
  PRIMARY KEY (licl_mandant, licl_modulname, licl_id)
);

-- Last key given out per Mandant and table, for sp_Ref_Key.
CREATE TABLE IF NOT EXISTS refk (
  refk_mandant    TINYINT UNSIGNED NOT NULL,
  refk_tabelle    VARCHAR(50) NOT NULL,
  refk_schluessel INT NOT NULL,
  PRIMARY KEY (refk_mandant, refk_tabelle)
);

DELIMITER //

-- Returns the next key for a Mandant and table, one more on every call.
CREATE OR REPLACE PROCEDURE sp_Ref_Key (IN Mandant TINYINT UNSIGNED, IN Tabelle VARCHAR(50))
BEGIN
  INSERT INTO refk (refk_mandant, refk_tabelle, refk_schluessel) VALUES (Mandant, Tabelle, 1)
    ON DUPLICATE KEY UPDATE refk_schluessel = refk_schluessel + 1;
  SELECT refk_schluessel FROM refk WHERE refk_mandant = Mandant AND refk_tabelle = Tabelle;
END //

-- T-SQL's LEN: the length without trailing spaces.
CREATE OR REPLACE FUNCTION LEN (wert VARCHAR(4000)) RETURNS INT DETERMINISTIC
  RETURN CHAR_LENGTH(RTRIM(wert)) //

DELIMITER ;
