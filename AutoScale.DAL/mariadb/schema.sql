-- Process-data database read and written by dbHelper.MysqlHelper (D_Process, D_Rpt_DataCollection).
CREATE DATABASE IF NOT EXISTS mixerdatacollection DEFAULT CHARACTER SET utf8mb4;
USE mixerdatacollection;

CREATE TABLE IF NOT EXISTS t_mfg_processdatacollection (
    ID BIGINT AUTO_INCREMENT PRIMARY KEY,
    WorkOrderNo VARCHAR(50),
    LineID INT,
    Batch INT,
    ProcessType INT,
    MachineType INT,
    AttributeID VARCHAR(50),
    AttributeName VARCHAR(50),
    AttributeValue VARCHAR(50),
    CreateTime DATETIME NOT NULL,
    INDEX ix_workorder_batch_attribute (WorkOrderNo, Batch, AttributeID)
);

CREATE TABLE IF NOT EXISTS t_mfg_processtyperecord (
    ID BIGINT AUTO_INCREMENT PRIMARY KEY,
    WorkOrderNo VARCHAR(50),
    Batch INT,
    ProcessType INT,
    ProcessSN INT,
    AttributeGroup VARCHAR(50),
    AttributeID VARCHAR(50),
    AttributeName VARCHAR(50),
    AttributeValue VARCHAR(50),
    AttributeTime DATETIME,
    CreateTime DATETIME
);
