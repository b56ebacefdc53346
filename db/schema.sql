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
-- ===== 各功能区共用的表（挂号就诊、患者、医嘱、费用、诊断、会诊转诊） =====
-- 患者主索引
CREATE TABLE Pat_Master_Info (
    HospitalID varchar(20) NOT NULL,
    PatientID varchar(20) NOT NULL,
    InpNo varchar(20) NULL,
    OutpNo varchar(20) NULL,
    CardNo varchar(30) NULL,
    Name nvarchar(30) NOT NULL,
    enName varchar(50) NULL,
    Sex nvarchar(4) NULL,
    Birthday datetime NULL,
    Country nvarchar(30) NULL,
    Native nvarchar(30) NULL,
    Nation nvarchar(30) NULL,
    Marriage nvarchar(10) NULL,
    CertificateNo varchar(30) NULL,
    Occupation nvarchar(30) NULL,
    BloodType varchar(10) NULL,
    Address nvarchar(100) NULL,
    ZipCode varchar(10) NULL,
    EMail varchar(50) NULL,
    MobilePhone varchar(30) NULL,
    Linkman nvarchar(30) NULL,
    LMPhone varchar(30) NULL,
    FeeType nvarchar(30) NULL,
    CONSTRAINT PK_Pat_Master_Info PRIMARY KEY (HospitalID, PatientID)
)
GO
-- 挂号就诊记录（RegistStatus：挂号、接诊、就诊结束等状态）
CREATE TABLE Regist_Visit (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    PatientID varchar(20) NULL,
    PatientName nvarchar(30) NULL,
    Sex nvarchar(4) NULL,
    Age varchar(10) NULL,
    Birthday datetime NULL,
    NationName nvarchar(30) NULL,
    Address nvarchar(100) NULL,
    FeeType nvarchar(30) NULL,
    RegistID varchar(20) NULL,
    RegistType nvarchar(30) NULL,
    RegistDate datetime NULL,
    VisitDate datetime NULL,
    TimeSlice nvarchar(20) NULL,
    Station nvarchar(30) NULL,
    Dept varchar(20) NULL,
    DeptSpecial varchar(20) NULL,
    Doctor varchar(20) NULL,
    RegistStatus varchar(10) NULL,
    FirstVisitFlag varchar(10) NULL,
    EmergencyFlag varchar(10) NULL,
    BeginVisitDate datetime NULL,
    EndVisitDate datetime NULL,
    oBillID varchar(20) NULL,
    SerialNo int NULL,
    RegistFee decimal(12, 2) NULL,
    ClinicFee decimal(12, 2) NULL,
    extensionFee decimal(12, 2) NULL,
    RegistFeeScarcity decimal(12, 2) NULL,
    CONSTRAINT PK_Regist_Visit PRIMARY KEY (HospitalID, VisitNo)
)
GO
-- 门诊医嘱
CREATE TABLE oDoct_Order (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    OrderNo int NOT NULL,
    OrderSubNo int NOT NULL,
    PatientID varchar(20) NULL,
    RecipeNo varchar(20) NULL,
    ReRecipeNo varchar(20) NULL,
    OrderClass varchar(10) NULL,
    OrderCode varchar(30) NULL,
    OrderText nvarchar(200) NULL,
    Specification nvarchar(50) NULL,
    Amount decimal(12, 4) NULL,
    Unit nvarchar(20) NULL,
    Dosage decimal(12, 4) NULL,
    DosageUnit nvarchar(20) NULL,
    Administration nvarchar(30) NULL,
    Duration int NULL,
    DurationUnit nvarchar(10) NULL,
    Frequecy nvarchar(30) NULL,
    FreqCounter int NULL,
    FreqInterval int NULL,
    FreqIntervalUnit nvarchar(10) NULL,
    FreqDesc nvarchar(50) NULL,
    PerformDept varchar(20) NULL,
    Dept varchar(20) NULL,
    Doctor varchar(20) NULL,
    OrderDate datetime NULL,
    OrderResult nvarchar(200) NULL,
    Memo nvarchar(200) NULL,
    OrderFlag varchar(10) NULL,
    BillFlag varchar(10) NULL,
    ReOrderNo int NULL,
    InsurRecipeFlag varchar(10) NULL,
    ItemSet varchar(10) NULL,
    CONSTRAINT PK_oDoct_Order PRIMARY KEY (HospitalID, VisitNo, OrderNo, OrderSubNo)
)
GO
-- 医嘱对应的费用明细
CREATE TABLE oDoct_Fee_Detail (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    OrderNo int NOT NULL,
    OrderSubNo int NOT NULL,
    OrderItemNo int NOT NULL,
    PatientID varchar(20) NULL,
    RecipeNo varchar(20) NULL,
    RecipeSubNo int NULL,
    PriceClass varchar(10) NULL,
    PriceCode varchar(30) NULL,
    PriceName nvarchar(100) NULL,
    PriceSpec nvarchar(50) NULL,
    Unit nvarchar(20) NULL,
    Price decimal(12, 4) NULL,
    Amount decimal(12, 4) NULL,
    Cost decimal(12, 2) NULL,
    Fee decimal(12, 2) NULL,
    PerformDept varchar(20) NULL,
    ItemSet varchar(10) NULL,
    FeeFlag varchar(10) NULL,
    CONSTRAINT PK_oDoct_Fee_Detail PRIMARY KEY (HospitalID, VisitNo, OrderNo, OrderSubNo, OrderItemNo)
)
GO
-- 门诊诊断
CREATE TABLE oDoct_Diag (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    DiagNo int NOT NULL,
    DiagCode varchar(30) NULL,
    DiagDesc nvarchar(200) NULL,
    Dept varchar(20) NULL,
    Doctor varchar(20) NULL,
    CONSTRAINT PK_oDoct_Diag PRIMARY KEY (HospitalID, VisitNo, DiagNo)
)
GO
-- 诊断字典
CREATE TABLE G_S_Diagnosis (
    DiagnosisCode varchar(30) NOT NULL PRIMARY KEY,
    DiagnosisName nvarchar(200) NOT NULL,
    PhoneticCode varchar(30) NULL,
    WangCode varchar(30) NULL
)
GO
-- 诊疗项目类别
CREATE TABLE G_B_Clinic_Class (
    HospitalID varchar(20) NOT NULL,
    ClassCode varchar(10) NOT NULL,
    ClassName nvarchar(30) NOT NULL,
    PhoneticCode varchar(20) NULL,
    WangCode varchar(20) NULL,
    CONSTRAINT PK_G_B_Clinic_Class PRIMARY KEY (HospitalID, ClassCode)
)
GO
-- 价表
CREATE TABLE Price_List (
    HospitalID varchar(20) NOT NULL,
    Class varchar(10) NOT NULL,
    Code varchar(30) NOT NULL,
    Name nvarchar(100) NOT NULL,
    Specification nvarchar(50) NULL,
    Unit nvarchar(20) NULL,
    Price decimal(12, 4) NULL,
    outpInvoiceClass varchar(10) NULL,
    PerformDept varchar(20) NULL,
    ComplexFlag varchar(10) NULL,
    PhoneticCode varchar(30) NULL,
    WangCode varchar(30) NULL,
    CONSTRAINT PK_Price_List PRIMARY KEY (HospitalID, Class, Code)
)
GO
-- 医嘱频次字典
CREATE TABLE Order_Frequency (
    FreqID nvarchar(30) NOT NULL PRIMARY KEY,
    FreqCounter int NULL,
    FreqInterval int NULL,
    FreqIntervalUnit nvarchar(10) NULL
)
GO
-- 剂量单位、给药途径、时间单位字典
CREATE TABLE Order_Dosage_Unit (
    DosageUnit nvarchar(20) NOT NULL PRIMARY KEY
)
GO
CREATE TABLE Order_Administration (
    Administration nvarchar(30) NOT NULL PRIMARY KEY
)
GO
CREATE TABLE Order_Time_Unit (
    TimeUnit nvarchar(10) NOT NULL PRIMARY KEY
)
GO
-- 会诊申请
CREATE TABLE oDoct_Consultation (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    SerialNo int NOT NULL,
    RequiredDept varchar(20) NULL,
    RequiredTitle varchar(20) NULL,
    RequiredDoctor varchar(20) NULL,
    RequiredDate datetime NULL,
    ApplyDate datetime NULL,
    ApplyDoctor varchar(20) NULL,
    ConsultRspFlag varchar(10) NULL,
    ConsultDoctor varchar(20) NULL,
    ConsultFlag varchar(10) NULL,
    ConsultDate datetime NULL,
    Memo nvarchar(200) NULL,
    CONSTRAINT PK_oDoct_Consultation PRIMARY KEY (HospitalID, VisitNo, SerialNo)
)
GO
-- 转诊登记
CREATE TABLE oDoct_Transfer (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    PatientID varchar(20) NULL,
    TransferHospital nvarchar(100) NULL,
    TransferDoctor nvarchar(30) NULL,
    TransferAim nvarchar(100) NULL,
    TransferDate datetime NULL,
    DiagCode varchar(30) NULL,
    DiagDesc nvarchar(200) NULL,
    RegistDept varchar(20) NULL,
    RegistDoctor varchar(20) NULL,
    ReceiveHospital nvarchar(100) NULL,
    ReceiveDate datetime NULL,
    ReceiveFlag varchar(10) NULL,
    OperDate datetime NULL,
    CONSTRAINT PK_oDoct_Transfer PRIMARY KEY (HospitalID, VisitNo)
)
GO
-- ===== 接诊入口、工作站与候诊队列（issue 4） =====

-- ===== 诊断（issue 5） =====

-- ===== 医嘱与费用（issue 6） =====

-- ===== 医嘱模板（issue 7） =====

-- ===== 就诊模板（issue 8） =====
-- 就诊模板主表（Doctor、DeptCode 皆空为全院模板；仅 DeptCode 为科室模板；仅 Doctor 为个人模板）
CREATE TABLE oDoct_Visit_Templet (
    HospitalID varchar(20) NOT NULL,
    TempletNo varchar(20) NOT NULL,
    TempletName nvarchar(100) NOT NULL,
    DiagCode varchar(30) NOT NULL DEFAULT '',
    DeptCode varchar(20) NOT NULL DEFAULT '',
    Doctor varchar(20) NOT NULL DEFAULT '',
    PhoneticCode varchar(50) NULL,
    WangCode varchar(50) NULL,
    CONSTRAINT PK_oDoct_Visit_Templet PRIMARY KEY (HospitalID, TempletNo)
)
GO
-- 就诊模板明细（组套）：TSClass 组套类别名称，STSClass 类别代码（1 药品、2 诊疗项目、3 病历、9 诊断），TSTempletNo 组套模板号
CREATE TABLE oDoct_Visit_Templet_Detail (
    HospitalID varchar(20) NOT NULL,
    TempletNo varchar(20) NOT NULL,
    TSNo int NOT NULL,
    TSClass nvarchar(20) NULL,
    STSClass varchar(10) NOT NULL,
    TSTempletNo varchar(20) NOT NULL,
    TempletName nvarchar(100) NULL,
    CONSTRAINT PK_oDoct_Visit_Templet_Detail PRIMARY KEY (HospitalID, TempletNo, TSNo)
)
GO
-- 以下为组套选择（oDoct_Visit_TempletZCMX）所列的各类模板主表，亦为医嘱模板（issue 7）、诊断（issue 5）、会诊（issue 10）所用，合并时与其定义取一
-- 药品模板
CREATE TABLE Doct_Drug_Templet (
    HospitalID varchar(20) NOT NULL,
    TempletNo varchar(20) NOT NULL,
    OrderClass varchar(10) NULL,
    TempletName nvarchar(100) NOT NULL,
    DeptCode varchar(20) NOT NULL DEFAULT '',
    Doctor varchar(20) NOT NULL DEFAULT '',
    DiagCode varchar(30) NULL,
    OutInFlag varchar(10) NULL,
    ListNo int NULL,
    PhoneticCode varchar(50) NULL,
    WangCode varchar(50) NULL,
    CONSTRAINT PK_Doct_Drug_Templet PRIMARY KEY (HospitalID, TempletNo)
)
GO
-- 诊疗项目模板
CREATE TABLE Doct_Clinic_Templet (
    HospitalID varchar(20) NOT NULL,
    TempletNo varchar(20) NOT NULL,
    ItemClass varchar(10) NULL,
    TempletName nvarchar(100) NOT NULL,
    DeptCode varchar(20) NOT NULL DEFAULT '',
    Doctor varchar(20) NOT NULL DEFAULT '',
    DiagCode varchar(30) NULL,
    OutInFlag varchar(10) NULL,
    PhoneticCode varchar(50) NULL,
    WangCode varchar(50) NULL,
    CONSTRAINT PK_Doct_Clinic_Templet PRIMARY KEY (HospitalID, TempletNo)
)
GO
-- 诊断模板
CREATE TABLE oDoct_Diag_Templet (
    HospitalID varchar(20) NOT NULL,
    TempletNo varchar(20) NOT NULL,
    TempletText nvarchar(100) NOT NULL,
    Dept varchar(20) NOT NULL DEFAULT '',
    Doctor varchar(20) NOT NULL DEFAULT '',
    PhoneticCode varchar(50) NULL,
    WangCode varchar(50) NULL,
    CONSTRAINT PK_oDoct_Diag_Templet PRIMARY KEY (HospitalID, TempletNo)
)
GO
-- 病历文件索引（SerialNo 流水号，FileName 病历文件名）
CREATE TABLE MR_File_Index (
    HospitalID varchar(20) NOT NULL,
    SerialNo int NOT NULL,
    FileName nvarchar(100) NULL,
    MRKey1 varchar(50) NULL,
    MrClass int NULL,
    VisitNo varchar(20) NULL,
    AdmissionID int NULL,
    UsedState int NULL,
    CheckoutID varchar(20) NULL,
    CONSTRAINT PK_MR_File_Index PRIMARY KEY (HospitalID, SerialNo)
)
GO

-- ===== 入院申请（issue 9） =====

-- ===== 检查检验手术申请、会诊与转诊（issue 10） =====

-- ===== 预交金扣款、费用确认与退费（issue 11） =====
-- 门诊待收费处方主表（SourceFlag 12 病区取药、22 病区退药、32 婴儿费；ApplyNo/ApplyClass 申请单：1 检查、3 检验、5 手术）
CREATE TABLE oBill_Recipe_Master_Temp (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    RecipeNo varchar(20) NOT NULL,
    PatientID varchar(20) NULL,
    Name nvarchar(30) NULL,
    Sex nvarchar(4) NULL,
    FeeType nvarchar(30) NULL,
    VisitDate datetime NULL,
    OrderDept varchar(20) NULL,
    OrderDoctor varchar(20) NULL,
    SourceFlag int NULL,
    ItemSet varchar(10) NULL,
    ApplyNo varchar(20) NULL,
    ApplyClass varchar(10) NULL,
    CONSTRAINT PK_oBill_Recipe_Master_Temp PRIMARY KEY (HospitalID, VisitNo, RecipeNo)
)
GO
-- 门诊待收费处方明细（扣费后保留，由 Prepay_Deduction 标记已扣费）
CREATE TABLE oBill_Recipe_Detail_Temp (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    RecipeNo varchar(20) NOT NULL,
    RecipeSubNo int NOT NULL,
    PriceClass varchar(10) NULL,
    PriceCode varchar(30) NULL,
    PriceName nvarchar(100) NULL,
    PriceSpec nvarchar(50) NULL,
    Unit nvarchar(20) NULL,
    Price decimal(12, 4) NULL,
    Amount decimal(12, 4) NULL,
    Cost decimal(12, 2) NULL,
    Fee decimal(12, 2) NULL,
    PerformDept varchar(20) NULL,
    InvoiceClass varchar(10) NULL,
    ItemSet varchar(10) NULL,
    CONSTRAINT PK_oBill_Recipe_Detail_Temp PRIMARY KEY (HospitalID, VisitNo, RecipeNo, RecipeSubNo)
)
GO
-- 挂号类别：挂号费（Regist*）与诊查费（Clinic*）对应的价表项目
CREATE TABLE Regist_Type (
    HospitalID varchar(20) NOT NULL,
    RegistType nvarchar(30) NOT NULL,
    RegistClass varchar(10) NULL,
    RegistCode varchar(30) NULL,
    RegistSpec nvarchar(50) NULL,
    RegistUnit nvarchar(20) NULL,
    ClinicClass varchar(10) NULL,
    ClinicCode varchar(30) NULL,
    ClinicSpec nvarchar(50) NULL,
    ClinicUnit nvarchar(20) NULL,
    CONSTRAINT PK_Regist_Type PRIMARY KEY (HospitalID, RegistType)
)
GO
-- 门诊发票项目分类
CREATE TABLE G_B_oBill_Invoice_Class (
    HospitalID varchar(20) NOT NULL,
    ClassCode varchar(10) NOT NULL,
    ClassName nvarchar(30) NOT NULL,
    CONSTRAINT PK_G_B_oBill_Invoice_Class PRIMARY KEY (HospitalID, ClassCode)
)
GO
-- 门诊医保结算主表（oBillID 对应 Regist_Visit.oBillID）与医保已登记的处方
CREATE TABLE Insurance_Outp_Cost_Master (
    HospitalID varchar(20) NOT NULL,
    InsuranceNo varchar(30) NOT NULL,
    oBillID varchar(20) NULL,
    CONSTRAINT PK_Insurance_Outp_Cost_Master PRIMARY KEY (HospitalID, InsuranceNo)
)
GO
CREATE TABLE Insurance_Outp_Cost_Detail (
    HospitalID varchar(20) NOT NULL,
    InsuranceNo varchar(30) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    RecipeNo varchar(20) NOT NULL,
    CONSTRAINT PK_Insurance_Outp_Cost_Detail PRIMARY KEY (HospitalID, InsuranceNo, VisitNo, RecipeNo)
)
GO
-- 预交金扣费：每张处方一笔。HandleType 1 已扣费、2 退费记录（ReturnDeductionNo 为原扣费单号）、3 已退费；
-- HandleFlag0/1/2 各执行环节的处理标志；sourceFlag 1 为护士、医生个人模块扣费
CREATE TABLE Prepay_Deduction (
    HospitalID varchar(20) NOT NULL,
    DeductionNo varchar(20) NOT NULL,
    PatientID varchar(20) NULL,
    VisitNo varchar(20) NULL,
    RecipeNo varchar(20) NULL,
    DeductionCost decimal(12, 2) NULL,
    DeductionDate datetime NULL,
    OperatorNo varchar(20) NULL,
    HandleType int NULL,
    ReturnDeductionNo varchar(20) NULL,
    sourceFlag int NULL,
    HandleFlag0 varchar(10) NULL,
    HandleFlag1 varchar(10) NULL,
    HandleFlag2 varchar(10) NULL,
    InvoiceNo varchar(30) NULL,
    CONSTRAINT PK_Prepay_Deduction PRIMARY KEY (HospitalID, DeductionNo)
)
GO
-- 患者预交金账户
CREATE TABLE Pat_PrePay (
    HospitalID varchar(20) NOT NULL,
    PatientID varchar(20) NOT NULL,
    Balance decimal(12, 2) NOT NULL,
    CONSTRAINT PK_Pat_PrePay PRIMARY KEY (HospitalID, PatientID)
)
GO
-- 医保类型（FeeType 为逗号分隔的费别；OutpHandleFlag 门诊医保处理标志；ServerInt 医保接口服务）
CREATE TABLE G_S_InsuranceType (
    HospitalID varchar(20) NOT NULL,
    InsuranceType nvarchar(30) NOT NULL,
    FeeType nvarchar(200) NULL,
    BIZInsuranceFlag varchar(10) NULL,
    OutpHandleFlag varchar(10) NULL,
    ServerInt varchar(200) NULL,
    CONSTRAINT PK_G_S_InsuranceType PRIMARY KEY (HospitalID, InsuranceType)
)
GO
-- 支付方式（UseRange 0 通用、1 门诊、2 住院）
CREATE TABLE G_B_Pay_Type (
    HospitalID varchar(20) NOT NULL,
    PaymentType nvarchar(30) NOT NULL,
    No int NULL,
    UseRange varchar(10) NULL,
    CONSTRAINT PK_G_B_Pay_Type PRIMARY KEY (HospitalID, PaymentType)
)
GO
-- 收费员领用的票段（UseFlag 1 正在使用）
CREATE TABLE G_B_Worker_Invoice (
    HospitalID varchar(20) NOT NULL,
    WorkerID varchar(20) NOT NULL,
    SubSysID varchar(20) NOT NULL,
    FirstNo varchar(20) NOT NULL,
    LastNo varchar(20) NOT NULL,
    CurrentNo varchar(20) NOT NULL,
    UseFlag varchar(10) NULL,
    CONSTRAINT PK_G_B_Worker_Invoice PRIMARY KEY (HospitalID, WorkerID, SubSysID, FirstNo)
)
GO
-- 药房处方处理记录（配药时写入，HandleFlag 空为已配药、1 已发药、2 已退药）
CREATE TABLE Drug_Presc_Record (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    RecipeNo varchar(20) NOT NULL,
    HandleFlag varchar(10) NULL,
    CONSTRAINT PK_Drug_Presc_Record PRIMARY KEY (HospitalID, VisitNo, RecipeNo)
)
GO

-- ===== 工作统计（issue 12） =====

