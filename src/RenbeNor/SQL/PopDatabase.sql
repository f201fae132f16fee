-- PopDatabase: RenbeNor 수집 데이터(iot_term_data)와 작업지시(work_order) 테이블, 저장 프로시저 (SQL Server)
-- 프로시저 매개변수는 DbMsSQL.setProcParam이 보내는 엔티티 속성과 @TotalQuery, @sVal 출력이다.
IF DB_ID('PopDatabase') IS NULL CREATE DATABASE PopDatabase;
GO
USE PopDatabase;
GO

CREATE TABLE dbo.iot_term_data (
    idx       INT IDENTITY(1,1) PRIMARY KEY,
    iot_ip    NVARCHAR(50),
    iot_port  NVARCHAR(10),
    cmd       NVARCHAR(3),
    packet    NVARCHAR(100),
    active_no SMALLINT,
    signal    NCHAR(1),
    recvdt    DATETIME
);
GO

CREATE TABLE dbo.work_order (
    idx      INT IDENTITY(1,1) PRIMARY KEY,
    wo_dt    VARCHAR(10),
    iot_ip   NVARCHAR(50),
    mc_nm    NVARCHAR(50),
    model_nm NVARCHAR(100),
    ext      INT
);
GO

-- 수집 Data 저장 (IOTPacket)
CREATE PROCEDURE dbo.COUNT_SET
    @idx        INT,
    @iot_ip     NVARCHAR(50),
    @iot_port   NVARCHAR(10),
    @cmd        NVARCHAR(3),
    @packet     NVARCHAR(100),
    @active_no  SMALLINT,
    @signal     NCHAR(1),
    @recvdt     DATETIME,
    @TotalQuery INT OUTPUT,
    @sVal       VARCHAR(200) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRY
        INSERT INTO dbo.iot_term_data (iot_ip, iot_port, cmd, packet, active_no, signal, recvdt)
        VALUES (@iot_ip, @iot_port, @cmd, @packet, @active_no, @signal, @recvdt);
        SET @TotalQuery = @@ROWCOUNT;
        SET @sVal = '';
    END TRY
    BEGIN CATCH
        SET @TotalQuery = 0;
        SET @sVal = LEFT(ERROR_MESSAGE(), 200);
    END CATCH
END
GO

-- 작업지시 등록 (WorkOrder)
CREATE PROCEDURE dbo.WORKORDER_SET
    @idx        INT,
    @wo_dt      VARCHAR(10),
    @iot_ip     NVARCHAR(50),
    @mc_nm      NVARCHAR(50),
    @model_nm   NVARCHAR(100),
    @ext        INT,
    @TotalQuery INT OUTPUT,
    @sVal       VARCHAR(200) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRY
        INSERT INTO dbo.work_order (wo_dt, iot_ip, mc_nm, model_nm, ext)
        VALUES (@wo_dt, @iot_ip, @mc_nm, @model_nm, @ext);
        SET @TotalQuery = @@ROWCOUNT;
        SET @sVal = '';
    END TRY
    BEGIN CATCH
        SET @TotalQuery = 0;
        SET @sVal = LEFT(ERROR_MESSAGE(), 200);
    END CATCH
END
GO

-- 날짜별 작업지시 조회 (등록 순서)
CREATE PROCEDURE dbo.WORKORDER_GET
    @idx        INT,
    @wo_dt      VARCHAR(10),
    @iot_ip     NVARCHAR(50) = NULL,
    @mc_nm      NVARCHAR(50) = NULL,
    @model_nm   NVARCHAR(100) = NULL,
    @ext        INT,
    @TotalQuery INT OUTPUT,
    @sVal       VARCHAR(200) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRY
        SELECT idx, wo_dt, iot_ip, mc_nm, model_nm, ext
        FROM dbo.work_order
        WHERE wo_dt = @wo_dt
        ORDER BY idx;
        SET @TotalQuery = @@ROWCOUNT;
        SET @sVal = '';
    END TRY
    BEGIN CATCH
        SET @TotalQuery = 0;
        SET @sVal = LEFT(ERROR_MESSAGE(), 200);
    END CATCH
END
GO

-- 작업지시 삭제
CREATE PROCEDURE dbo.WORKORDER_DEL
    @idx        INT,
    @wo_dt      VARCHAR(10) = NULL,
    @iot_ip     NVARCHAR(50) = NULL,
    @mc_nm      NVARCHAR(50) = NULL,
    @model_nm   NVARCHAR(100) = NULL,
    @ext        INT,
    @TotalQuery INT OUTPUT,
    @sVal       VARCHAR(200) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRY
        DELETE FROM dbo.work_order WHERE idx = @idx;
        SET @TotalQuery = @@ROWCOUNT;
        SET @sVal = '';
    END TRY
    BEGIN CATCH
        SET @TotalQuery = 0;
        SET @sVal = LEFT(ERROR_MESSAGE(), 200);
    END CATCH
END
GO
