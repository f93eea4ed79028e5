-- Tables and columns that the KDS Setting page reads and writes.
CREATE TABLE property (
  HeadOrBranch INT NOT NULL DEFAULT 0,
  MultiBranch INT NOT NULL DEFAULT 0
);
INSERT INTO property (HeadOrBranch, MultiBranch) VALUES (0, 0);

CREATE TABLE productlevel (
  ProductLevelID INT NOT NULL PRIMARY KEY,
  ProductLevelCode VARCHAR(20) NOT NULL,
  ProductLevelName VARCHAR(100) NOT NULL,
  IsShop TINYINT NOT NULL DEFAULT 1,
  MasterShop INT NOT NULL DEFAULT 0,
  Deleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE productgroup (
  ProductGroupID INT NOT NULL PRIMARY KEY,
  ProductGroupCode VARCHAR(20) NOT NULL,
  ProductGroupName VARCHAR(100) NOT NULL,
  ProductLevelID INT NOT NULL,
  Deleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE productdept (
  ProductDeptID INT NOT NULL PRIMARY KEY,
  ProductDeptCode VARCHAR(20) NOT NULL,
  ProductDeptName VARCHAR(100) NOT NULL,
  ProductGroupID INT NOT NULL,
  Deleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE products (
  ProductID INT NOT NULL PRIMARY KEY,
  ProductCode VARCHAR(20) NOT NULL,
  ProductName VARCHAR(100) NOT NULL,
  ProductDeptID INT NOT NULL,
  Deleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE printers (
  PrinterID INT NOT NULL PRIMARY KEY,
  PrinterName VARCHAR(100) NOT NULL,
  Deleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE computername (
  KDSID INT NOT NULL,
  ComputerName VARCHAR(100) NOT NULL,
  ComputerType INT NOT NULL,
  Deleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE kds_productsetting (
  ProductID INT NOT NULL,
  ProductLevelID INT NOT NULL,
  KDSStep INT NOT NULL,
  PrinterID INT NOT NULL DEFAULT -1,
  DelayMinute FLOAT NOT NULL DEFAULT 0,
  WarningTime FLOAT NOT NULL DEFAULT 0,
  CriticalTime FLOAT NOT NULL DEFAULT 0,
  KDSID INT NOT NULL DEFAULT 0,
  KDSStepComment VARCHAR(255) NOT NULL DEFAULT '',
  UpdateDate DATETIME NULL,
  InsertDate DATETIME NULL
);
