-- oDoct 门诊医生站 数据库结构（T-SQL，SQL Server）
-- 各功能区在此追加其表

-- 医院
CREATE TABLE G_B_Hospital (
    HospitalID varchar(20) NOT NULL PRIMARY KEY,
    HospitalName nvarchar(100) NOT NULL
)
GO
-- 科室（ClinicFlag：'7' 门诊收费科室）
CREATE TABLE G_B_Dept (
    HospitalID varchar(20) NOT NULL,
    DeptID varchar(20) NOT NULL,
    DeptName nvarchar(50) NOT NULL,
    ClinicFlag varchar(10) NULL,
    CONSTRAINT PK_G_B_Dept PRIMARY KEY (HospitalID, DeptID)
)
GO
-- 职工（DeptID 所属科室，DeptIDServe 服务科室，job 'ys' 医生）
CREATE TABLE G_B_Worker (
    HospitalID varchar(20) NOT NULL,
    WorkerID varchar(20) NOT NULL,
    Name nvarchar(50) NOT NULL,
    DeptID varchar(20) NULL,
    DeptIDServe varchar(20) NULL,
    TitleGrade varchar(20) NULL,
    job varchar(10) NULL,
    CONSTRAINT PK_G_B_Worker PRIMARY KEY (HospitalID, WorkerID)
)
GO
-- 登录账号
CREATE TABLE G_B_Account (
    HospitalID varchar(20) NOT NULL,
    AccountID varchar(30) NOT NULL,
    Password varchar(50) NOT NULL,
    WorkerID varchar(20) NOT NULL,
    CONSTRAINT PK_G_B_Account PRIMARY KEY (HospitalID, AccountID)
)
GO
-- 账号在各子系统中的权限
CREATE TABLE G_B_Account_Right (
    HospitalID varchar(20) NOT NULL,
    AccountID varchar(30) NOT NULL,
    SubSysID varchar(20) NOT NULL,
    RightName nvarchar(50) NOT NULL,
    CONSTRAINT PK_G_B_Account_Right PRIMARY KEY (HospitalID, AccountID, SubSysID, RightName)
)
GO
-- 系统参数
CREATE TABLE G_B_Parameter (
    HospitalID varchar(20) NOT NULL,
    SubSysID varchar(20) NOT NULL,
    ParaName nvarchar(100) NOT NULL,
    ParaValue nvarchar(500) NULL,
    Memo nvarchar(200) NULL,
    CONSTRAINT PK_G_B_Parameter PRIMARY KEY (HospitalID, SubSysID, ParaName)
)
GO
-- 民族
CREATE TABLE G_S_Nation (
    NationCode varchar(10) NOT NULL PRIMARY KEY,
    NationName nvarchar(30) NOT NULL,
    PhoneticCode varchar(20) NULL,
    WangCode varchar(20) NULL
)
GO
-- 费别
CREATE TABLE G_B_Fee_Type (
    HospitalID varchar(20) NOT NULL,
    FeeType nvarchar(30) NOT NULL,
    No int NULL,
    PriceNumerator decimal(10, 4) NULL,
    PriceDenominator decimal(10, 4) NULL,
    PriceFlag varchar(10) NULL,
    InvoicePrintFlag varchar(10) NULL,
    CONSTRAINT PK_G_B_Fee_Type PRIMARY KEY (HospitalID, FeeType)
)
GO
