-- oDoct 门诊医生站 数据库结构（T-SQL，SQL Server）
-- 各功能区在此追加其表

-- 医院
CREATE TABLE G_B_Hospital (
    HospitalID varchar(20) NOT NULL PRIMARY KEY,
    HospitalName nvarchar(100) NOT NULL,
    AreaCode varchar(20) NULL
)
GO
-- 科室（ClinicFlag：'7' 门诊收费科室）
CREATE TABLE G_B_Dept (
    HospitalID varchar(20) NOT NULL,
    DeptID varchar(20) NOT NULL,
    DeptName nvarchar(50) NOT NULL,
    ClinicFlag varchar(10) NULL,
    OutInFlag int NULL,
    StockDeptClass varchar(10) NULL,
    DrugFlag varchar(10) NULL,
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
    Password varchar(100) NOT NULL,  -- 密码的加盐散列：Base64 盐:Base64 PBKDF2-SHA256（10000 次）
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
    NationNo int NULL,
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
    PriorityFlag varchar(10) NULL,
    ItemLimit decimal(12, 2) NULL,
    OutpDayLimit int NULL,
    ChronicDayLimit int NULL,
    EmergencyDayLimit int NULL,
    RecipeCostLimit decimal(12, 2) NULL,
    MaxMedicationAdvance int NULL,
    InsuranceType nvarchar(30) NULL,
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
    DosageUnit nvarchar(20) NOT NULL PRIMARY KEY,
    NormUnit nvarchar(20) NULL,
    Coefficient decimal(12, 4) NULL
)
GO
CREATE TABLE Order_Administration (
    Administration nvarchar(30) NOT NULL PRIMARY KEY,
    OrderPrnForm nvarchar(30) NULL,
    IDClass varchar(10) NULL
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
    RemoteFlag varchar(10) NULL,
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
-- ===== 接诊入口、工作站与候诊队列 =====
-- 出诊时段字典
CREATE TABLE G_B_Time_Slice (
    HospitalID varchar(20) NOT NULL,
    TimeName nvarchar(20) NOT NULL,
    SortNo int NULL,
    CONSTRAINT PK_G_B_Time_Slice PRIMARY KEY (HospitalID, TimeName)
)
GO
-- 号别（挂号类型）；DirectFlag '1' 可直接就诊
CREATE TABLE Regist_ID_Dict (
    HospitalID varchar(20) NOT NULL,
    RegistID varchar(20) NOT NULL,
    RegistName nvarchar(30) NULL,
    Dept varchar(20) NULL,
    DirectFlag varchar(10) NULL,
    CONSTRAINT PK_Regist_ID_Dict PRIMARY KEY (HospitalID, RegistID)
)
GO
-- 分诊：医生在某时段、诊室（站点）看某号别
CREATE TABLE oDisp_Doctor_Station (
    HospitalID varchar(20) NOT NULL,
    Doctor varchar(20) NOT NULL,
    TimeSlice nvarchar(20) NOT NULL,
    Station nvarchar(30) NOT NULL,
    RegistID varchar(20) NOT NULL,
    CONSTRAINT PK_oDisp_Doctor_Station PRIMARY KEY (HospitalID, Doctor, TimeSlice, Station, RegistID)
)
GO
-- 医生排班（号源）：ClassCode 班次
CREATE TABLE Regist_Sche_Doctor (
    HospitalID varchar(20) NOT NULL,
    Doctor varchar(20) NOT NULL,
    RegistDate datetime NOT NULL,
    TimeSlice nvarchar(20) NOT NULL,
    RegistID varchar(20) NOT NULL,
    ClassCode varchar(10) NULL,
    CONSTRAINT PK_Regist_Sche_Doctor PRIMARY KEY (HospitalID, Doctor, RegistDate, TimeSlice, RegistID)
)
GO
-- 科室周排班：WeekDay 为英文星期名（Monday…）
CREATE TABLE Regist_Sche_Dept (
    HospitalID varchar(20) NOT NULL,
    Dept varchar(20) NOT NULL,
    WeekDay varchar(10) NOT NULL,
    TimeSlice nvarchar(20) NOT NULL,
    RegistID varchar(20) NOT NULL,
    CONSTRAINT PK_Regist_Sche_Dept PRIMARY KEY (HospitalID, Dept, WeekDay, TimeSlice, RegistID)
)
GO
-- 分诊候诊队列（VisitFlag：1 候诊，2 就诊中，3 已就诊；PriorityFlag：0 普通，3/4/5/7/9 各类优先）
CREATE TABLE oDisp_Pat_Queue (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    Station nvarchar(30) NULL,
    VisitDate datetime NULL,
    TimeSlice nvarchar(20) NULL,
    RegistID varchar(20) NULL,
    Doctor varchar(20) NULL,
    QueueNo int NULL,
    PriorityFlag int NULL,
    VisitFlag varchar(10) NULL,
    CONSTRAINT PK_oDisp_Pat_Queue PRIMARY KEY (HospitalID, VisitNo)
)
GO
-- 医保类型（FeeType 为逗号分隔的费别）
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
-- 患者预交金账户
CREATE TABLE Pat_PrePay (
    HospitalID varchar(20) NOT NULL,
    PatientID varchar(20) NOT NULL,
    Balance decimal(12, 2) NOT NULL,
    CONSTRAINT PK_Pat_PrePay PRIMARY KEY (HospitalID, PatientID)
)
GO

-- ===== 诊断 =====
-- 诊断模板主表（Doctor 非空：个人；仅 Dept 非空：科室；皆空：全院）
CREATE TABLE oDoct_Diag_Templet (
    HospitalID varchar(20) NOT NULL,
    TempletNo int NOT NULL,
    TempletText nvarchar(100) NOT NULL,
    Dept varchar(20) NULL,
    Doctor varchar(20) NULL,
    PhoneticCode varchar(30) NULL,
    WangCode varchar(30) NULL,
    CONSTRAINT PK_oDoct_Diag_Templet PRIMARY KEY (HospitalID, TempletNo)
)
GO
-- 诊断模板明细
CREATE TABLE oDoct_Diag_Templet_Detail (
    HospitalID varchar(20) NOT NULL,
    TempletNo int NOT NULL,
    DiagNo int NOT NULL,
    DiagCode varchar(30) NULL,
    DiagText nvarchar(200) NULL,
    CONSTRAINT PK_oDoct_Diag_Templet_Detail PRIMARY KEY (HospitalID, TempletNo, DiagNo)
)
GO
-- 就诊主诉/发病症状
CREATE TABLE oDoct_VisitSymptom (
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    SerialNo int NOT NULL,
    PatientID varchar(20) NULL,
    SymptomID varchar(20) NULL,
    SymptomName nvarchar(100) NULL,
    SymptomDesc nvarchar(500) NULL,
    Dept varchar(20) NULL,
    Operator varchar(20) NULL,
    OperDate datetime NULL,
    CONSTRAINT PK_oDoct_VisitSymptom PRIMARY KEY (HospitalID, VisitNo, SerialNo)
)
GO
-- 就诊扩展信息（发热/传染病筛查）
CREATE TABLE oDoct_VisitExtenData (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    PatientID varchar(20) NULL,
    HeatStartDate datetime NULL,
    VisitHeat varchar(10) NULL,
    LaxDesc nvarchar(200) NULL,
    ContactDesc nvarchar(200) NULL,
    Memo nvarchar(200) NULL,
    Operator varchar(20) NULL,
    OperDate datetime NULL
)
GO
-- 住院病人诊断（出院诊断）
CREATE TABLE Pat_Diagnosis (
    HospitalID varchar(20) NOT NULL,
    PatientID varchar(20) NOT NULL,
    AdmissionID int NOT NULL,
    DiagnosisNo int NOT NULL,
    DiagnosisCode varchar(30) NULL,
    DiagnosisDesc nvarchar(200) NULL,
    CONSTRAINT PK_Pat_Diagnosis PRIMARY KEY (HospitalID, PatientID, AdmissionID, DiagnosisNo)
)
GO
-- 检验计费项目
CREATE TABLE Lis_Bill_Item (
    HospitalID varchar(20) NOT NULL,
    LisNo varchar(20) NOT NULL,
    ItemNo int NOT NULL,
    PriceClass varchar(10) NULL,
    PriceName nvarchar(100) NULL,
    PriceSpec nvarchar(50) NULL,
    Unit nvarchar(20) NULL,
    Amount decimal(12, 4) NULL,
    Cost decimal(12, 2) NULL,
    Fee decimal(12, 2) NULL,
    PerformDept varchar(20) NULL,
    CONSTRAINT PK_Lis_Bill_Item PRIMARY KEY (HospitalID, LisNo, ItemNo)
)
GO
-- 检查计费项目
CREATE TABLE Exam_Bill_Item (
    HospitalID varchar(20) NOT NULL,
    ExamNo varchar(20) NOT NULL,
    ItemNo int NOT NULL,
    PriceClass varchar(10) NULL,
    PriceName nvarchar(100) NULL,
    PriceSpec nvarchar(50) NULL,
    Unit nvarchar(20) NULL,
    Amount decimal(12, 4) NULL,
    Cost decimal(12, 2) NULL,
    Fee decimal(12, 2) NULL,
    PerformDept varchar(20) NULL,
    CONSTRAINT PK_Exam_Bill_Item PRIMARY KEY (HospitalID, ExamNo, ItemNo)
)
GO
-- 药品剂型
CREATE TABLE Drug_Form (
    HospitalID varchar(20) NOT NULL,
    FormCode varchar(10) NOT NULL,
    FormName nvarchar(30) NOT NULL,
    DispenseClass nvarchar(30) NULL,
    CONSTRAINT PK_Drug_Form PRIMARY KEY (HospitalID, FormCode)
)
GO
-- 药品字典
CREATE TABLE Drug_Master_Info (
    HospitalID varchar(20) NOT NULL,
    DrugCode varchar(30) NOT NULL,
    DrugName nvarchar(100) NULL,
    DrugForm varchar(10) NULL,
    CONSTRAINT PK_Drug_Master_Info PRIMARY KEY (HospitalID, DrugCode)
)
GO
-- 打印模板（DeptID 为空：全院通用）
CREATE TABLE G_B_PrintModel (
    HospitalID varchar(20) NOT NULL,
    ModelNo varchar(10) NOT NULL,
    DeptID varchar(20) NOT NULL DEFAULT '',
    ModelName nvarchar(50) NULL,
    PrtMPath nvarchar(200) NULL,
    CONSTRAINT PK_G_B_PrintModel PRIMARY KEY (HospitalID, ModelNo, DeptID)
)
GO

-- ===== 医嘱与费用 =====
-- 价表类别
CREATE TABLE G_B_Price_Class (
    HospitalID varchar(20) NOT NULL,
    ClassCode varchar(10) NOT NULL,
    ClassName nvarchar(30) NOT NULL,
    CONSTRAINT PK_G_B_Price_Class PRIMARY KEY (HospitalID, ClassCode)
)
GO
-- 诊疗项目
CREATE TABLE Clinic_Item (
    HospitalID varchar(20) NOT NULL,
    ClinicNo int IDENTITY(1,1) NOT NULL,
    ClinicClass varchar(10) NOT NULL,
    ClinicCode varchar(30) NOT NULL,
    ClinicName nvarchar(100) NOT NULL,
    Specification nvarchar(50) NULL,
    Unit nvarchar(20) NULL,
    PhoneticCode varchar(30) NULL,
    WangCode varchar(30) NULL,
    CONSTRAINT PK_Clinic_Item PRIMARY KEY (HospitalID, ClinicNo)
)
GO
-- 诊疗项目与价表项目对照（Amount：每次的数量）
CREATE TABLE Price_VS_Clinic (
    HospitalID varchar(20) NOT NULL,
    ClinicClass varchar(10) NOT NULL,
    ClinicCode varchar(30) NOT NULL,
    PriceClass varchar(10) NOT NULL,
    PriceCode varchar(30) NOT NULL,
    Amount decimal(12, 4) NULL,
    CONSTRAINT PK_Price_VS_Clinic PRIMARY KEY (HospitalID, ClinicClass, ClinicCode, PriceClass, PriceCode)
)
GO
-- 医嘱默认执行时间
CREATE TABLE Order_Default_Time (
    DefaultTime nvarchar(30) NOT NULL,
    FreqID nvarchar(30) NOT NULL,
    Administration nvarchar(30) NOT NULL,
    CONSTRAINT PK_Order_Default_Time PRIMARY KEY (DefaultTime, FreqID, Administration)
)
GO
-- 药品常用给药途径（COUNT 为次序）
CREATE TABLE Order_Administration_Count (
    HospitalID varchar(20) NOT NULL,
    OrderCode varchar(30) NOT NULL,
    Administration nvarchar(30) NOT NULL,
    [COUNT] int NULL,
    CONSTRAINT PK_Order_Administration_Count PRIMARY KEY (HospitalID, OrderCode, Administration)
)
GO
-- 给药途径类别（Order_Administration.IDClass）的默认费用项目
CREATE TABLE Administration_Default_Fee (
    HospitalID varchar(20) NOT NULL,
    IDClass varchar(10) NOT NULL,
    ClinicClass varchar(10) NOT NULL,
    ClinicCode varchar(30) NOT NULL,
    CONSTRAINT PK_Administration_Default_Fee PRIMARY KEY (HospitalID, IDClass, ClinicClass, ClinicCode)
)
GO
-- 药品信息
CREATE TABLE Drug_Info (
    HospitalID varchar(20) NOT NULL,
    DrugCode varchar(30) NOT NULL,
    DrugSpec nvarchar(50) NOT NULL,
    SerialNo int NOT NULL,
    DrugName nvarchar(100) NULL,
    DrugForm nvarchar(20) NULL,
    DosageAmount decimal(12, 4) NULL,
    PackageAmount decimal(12, 4) NULL,
    CONSTRAINT PK_Drug_Info PRIMARY KEY (HospitalID, DrugCode, DrugSpec, SerialNo)
)
GO
-- 药房库存
CREATE TABLE Drug_Stock (
    HospitalID varchar(20) NOT NULL,
    StorageDept varchar(20) NOT NULL,
    DrugCode varchar(30) NOT NULL,
    DrugSpec nvarchar(50) NOT NULL,
    Unit nvarchar(20) NOT NULL,
    Quantity decimal(12, 4) NULL,
    CONSTRAINT PK_Drug_Stock PRIMARY KEY (HospitalID, StorageDept, DrugCode, DrugSpec, Unit)
)
GO
-- 退药（退费）明细：ItemNo 为处方子号，RecipeDate 为收费日期
CREATE TABLE Drug_ReRecipe_Detail (
    SerialNo int IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    RecipeNo varchar(20) NOT NULL,
    ItemNo int NOT NULL,
    RecipeDate datetime NULL,
    Amount decimal(12, 4) NULL,
    Cost decimal(12, 2) NULL,
    Fee decimal(12, 2) NULL,
    OperatorNo varchar(20) NULL,
    OperDept varchar(20) NULL,
    OperDate datetime NULL
)
GO
-- 门诊收费主记录、收费处方、发票
CREATE TABLE obill_master (
    HospitalID varchar(20) NOT NULL,
    oBillID varchar(20) NOT NULL,
    FeeDate datetime NULL,
    CONSTRAINT PK_obill_master PRIMARY KEY (HospitalID, oBillID)
)
GO
CREATE TABLE obill_recipe_master (
    HospitalID varchar(20) NOT NULL,
    oBillID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    RecipeNo varchar(20) NOT NULL,
    InvoiceNo varchar(30) NULL,
    CONSTRAINT PK_obill_recipe_master PRIMARY KEY (HospitalID, oBillID, VisitNo, RecipeNo)
)
GO
CREATE TABLE obill_Invoice (
    HospitalID varchar(20) NOT NULL,
    InvoiceNo varchar(30) NOT NULL,
    oBillID varchar(20) NOT NULL,
    FeeFlag int NULL,
    CONSTRAINT PK_obill_Invoice PRIMARY KEY (HospitalID, InvoiceNo, oBillID)
)
GO
-- 合理用药审查规则（Administration 为空时适用于任何给药途径）与审查结果登记
CREATE TABLE DrugPASS_Rule (
    HospitalID varchar(20) NOT NULL,
    DrugCode varchar(30) NOT NULL,
    DrugSpec nvarchar(50) NOT NULL,
    Administration nvarchar(30) NOT NULL DEFAULT '',
    WarnLevel int NOT NULL,
    WarnText nvarchar(200) NOT NULL,
    CONSTRAINT PK_DrugPASS_Rule PRIMARY KEY (HospitalID, DrugCode, DrugSpec, Administration, WarnLevel)
)
GO
CREATE TABLE DrugPASS_Regist (
    SerialNo int IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    HospitalID varchar(20) NOT NULL,
    VisitNo varchar(20) NOT NULL,
    RegistDate datetime NULL,
    RegistText nvarchar(2000) NULL
)
GO

-- ===== 医嘱模板 =====
-- 药品（处方）医嘱模板主表（DeptCode、Doctor 皆空为全院模板，仅 DeptCode 为科室模板，有 Doctor 为个人模板；OutInFlag 1 门诊 2 通用 3 住院）
CREATE TABLE Doct_Drug_Templet (
    HospitalID varchar(20) NOT NULL,
    TempletNo int NOT NULL,
    TempletName nvarchar(100) NOT NULL,
    OrderClass varchar(10) NULL,
    DiagCode varchar(30) NULL,
    DeptCode varchar(20) NULL,
    Doctor varchar(20) NULL,
    ListNo int NULL,
    OutInFlag smallint NULL,
    PhoneticCode varchar(30) NULL,
    WangCode varchar(30) NULL,
    CONSTRAINT PK_Doct_Drug_Templet PRIMARY KEY (HospitalID, TempletNo)
)
GO
-- 药品医嘱模板明细
CREATE TABLE Doct_Drug_Templet_Detail (
    HospitalID varchar(20) NOT NULL,
    TempletNo int NOT NULL,
    ItemNo int NOT NULL,
    ItemSubNo int NOT NULL,
    OrderClass varchar(10) NULL,
    OrderCode varchar(30) NULL,
    OrderText nvarchar(200) NULL,
    Specification nvarchar(50) NULL,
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
    ItemSet smallint NULL,
    CONSTRAINT PK_Doct_Drug_Templet_Detail PRIMARY KEY (HospitalID, TempletNo, ItemNo, ItemSubNo)
)
GO
-- 诊疗（检查、检验、治疗）项目模板主表
CREATE TABLE Doct_Clinic_Templet (
    HospitalID varchar(20) NOT NULL,
    TempletNo int NOT NULL,
    TempletName nvarchar(100) NOT NULL,
    ItemClass varchar(10) NULL,
    DiagCode varchar(30) NULL,
    DeptCode varchar(20) NULL,
    Doctor varchar(20) NULL,
    ListNo int NULL,
    OutInFlag smallint NULL,
    PhoneticCode varchar(30) NULL,
    WangCode varchar(30) NULL,
    CONSTRAINT PK_Doct_Clinic_Templet PRIMARY KEY (HospitalID, TempletNo)
)
GO
-- 诊疗项目模板明细
CREATE TABLE Doct_Clinic_Templet_Detail (
    HospitalID varchar(20) NOT NULL,
    TempletNo int NOT NULL,
    ItemNo int NOT NULL,
    ItemClass varchar(10) NULL,
    ItemCode varchar(30) NULL,
    Specification nvarchar(50) NULL,
    Unit nvarchar(20) NULL,
    CONSTRAINT PK_Doct_Clinic_Templet_Detail PRIMARY KEY (HospitalID, TempletNo, ItemNo)
)
GO
-- 常用药（每日医嘱）模板
CREATE TABLE Doct_Drug_Templet_Daily (
    HospitalID varchar(20) NOT NULL,
    ItemNo int NOT NULL,
    OrderClass varchar(10) NULL,
    OrderCode varchar(30) NULL,
    OrderText nvarchar(200) NULL,
    Specification nvarchar(50) NULL,
    Unit nvarchar(20) NULL,
    Dosage decimal(12, 4) NULL,
    DosageUnit nvarchar(20) NULL,
    Administration nvarchar(30) NULL,
    Duration smallint NULL,
    DurationUnit nvarchar(10) NULL,
    Frequecy nvarchar(30) NULL,
    FreqCounter smallint NULL,
    FreqInterval smallint NULL,
    FreqIntervalUnit nvarchar(10) NULL,
    ItemSet smallint NULL,
    DiagCode varchar(30) NULL,
    DeptCode varchar(20) NULL,
    Doctor varchar(20) NULL,
    ListNo int NULL,
    OutInFlag smallint NULL,
    PhoneticCode varchar(30) NULL,
    WangCode varchar(30) NULL,
    CONSTRAINT PK_Doct_Drug_Templet_Daily PRIMARY KEY (HospitalID, ItemNo)
)
GO

-- ===== 就诊模板 =====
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
-- 以下为组套选择（oDoct_Visit_TempletZCMX）所列的病历文件表（药品、诊疗项目模板见医嘱模板一节，诊断模板见诊断一节）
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

-- ===== 入院申请 =====
-- 国籍
CREATE TABLE G_S_Country (
    CountryCode varchar(10) NOT NULL PRIMARY KEY,
    CountryName nvarchar(50) NOT NULL
)
GO
-- 职业
CREATE TABLE G_S_Occupation (
    OccupationCode varchar(10) NOT NULL PRIMARY KEY,
    OccupationName nvarchar(50) NOT NULL
)
GO
-- 入院病情
CREATE TABLE G_S_ADMIllnessState (
    IllnessStateCode varchar(10) NOT NULL PRIMARY KEY,
    IllnessStateName nvarchar(20) NOT NULL
)
GO
-- 地区（籍贯、医院所在地区）
CREATE TABLE G_S_Area (
    AreaCode varchar(20) NOT NULL PRIMARY KEY,
    AreaName nvarchar(100) NOT NULL
)
GO
-- 科室与病区对照（DeptCode 住院科室，WardCode 病区，均为 G_B_Dept.DeptID）
CREATE TABLE G_B_Dept_Ward (
    HospitalID varchar(20) NOT NULL,
    DeptCode varchar(20) NOT NULL,
    WardCode varchar(20) NOT NULL,
    CONSTRAINT PK_G_B_Dept_Ward PRIMARY KEY (HospitalID, DeptCode, WardCode)
)
GO
-- 病区床位（BedState：'0' 空床，'1' 占用）
CREATE TABLE Bed_List (
    HospitalID varchar(20) NOT NULL,
    WardCode varchar(20) NOT NULL,
    BedNo varchar(10) NOT NULL,
    BedState varchar(1) NOT NULL DEFAULT '0',
    CONSTRAINT PK_Bed_List PRIMARY KEY (HospitalID, WardCode, BedNo)
)
GO
-- 入院床位申请
CREATE TABLE Pat_Apply_Bed (
    HospitalID varchar(20) NOT NULL,
    ApplyNo int NOT NULL,
    PatientID varchar(20) NOT NULL,
    OutpNo varchar(20) NULL,
    InpNo varchar(20) NULL,
    Name nvarchar(30) NULL,
    enName varchar(50) NULL,
    Sex nvarchar(4) NULL,
    Birthday datetime NULL,
    Country nvarchar(30) NULL,
    Native nvarchar(30) NULL,
    Nation nvarchar(30) NULL,
    BloodType varchar(10) NULL,
    CertificateType nvarchar(20) NULL,
    CertificateNo varchar(30) NULL,
    Marriage nvarchar(10) NULL,
    Occupation nvarchar(30) NULL,
    FeeType nvarchar(30) NULL,
    Address nvarchar(100) NULL,
    ZipCode varchar(10) NULL,
    EMail varchar(50) NULL,
    MobilePhone varchar(30) NULL,
    Linkman nvarchar(30) NULL,
    LMPhone varchar(30) NULL,
    ClinicDiag varchar(30) NULL,
    ClinicDiagDesc nvarchar(200) NULL,
    IllnessState nvarchar(20) NULL,
    ApplyDept varchar(20) NULL,
    WardCode varchar(20) NULL,
    ApplyDoctor varchar(20) NULL,
    OperateDate datetime NULL,
    DeleteFlag varchar(1) NULL,
    Guarantor nvarchar(30) NULL,
    GuarantorOrg nvarchar(100) NULL,
    GuarantorPhone varchar(30) NULL,
    ApplyStatus varchar(1) NULL,
    VisitNo varchar(20) NULL,
    CONSTRAINT PK_Pat_Apply_Bed PRIMARY KEY (HospitalID, ApplyNo)
)
GO
-- 患者扩展信息（证件类型、删除标志、登记时间与登记人）
CREATE TABLE Pat_Master_Extension (
    HospitalID varchar(20) NOT NULL,
    PatientID varchar(20) NOT NULL,
    CertificateType nvarchar(20) NULL,
    DeleteFlag varchar(1) NULL,
    Spare1 nvarchar(50) NULL,
    Spare2 nvarchar(50) NULL,
    OperateDate datetime NULL,
    Operator varchar(20) NULL,
    CONSTRAINT PK_Pat_Master_Extension PRIMARY KEY (HospitalID, PatientID)
)
GO
-- 住院登记（每次入院一行）
CREATE TABLE Pat_Admission_Info (
    HospitalID varchar(20) NOT NULL,
    PatientID varchar(20) NOT NULL,
    AdmissionID int NOT NULL,
    AdmitDept varchar(20) NULL,
    WardCode varchar(20) NULL,
    AdmitDate datetime NULL,
    DischargeDate datetime NULL,
    DischargeDept varchar(20) NULL,
    Occupation nvarchar(30) NULL,
    Marriage nvarchar(10) NULL,
    FeeType nvarchar(30) NULL,
    PatSource nvarchar(10) NULL,
    IllnessState nvarchar(20) NULL,
    Doctor varchar(20) NULL,
    Operator varchar(20) NULL,
    OperateDate datetime NULL,
    BloodType varchar(10) NULL,
    Address nvarchar(100) NULL,
    ZipCode varchar(10) NULL,
    EMail varchar(50) NULL,
    MobilePhone varchar(30) NULL,
    Linkman nvarchar(30) NULL,
    LMPhone varchar(30) NULL,
    Guarantor nvarchar(30) NULL,
    GuarantorOrg nvarchar(100) NULL,
    GuarantorPhone varchar(30) NULL,
    CONSTRAINT PK_Pat_Admission_Info PRIMARY KEY (HospitalID, PatientID, AdmissionID)
)
GO
-- 在院病人（列序固定：入院申请处理程序按位置插入 21 列）
CREATE TABLE Pat_In_Hospital (
    PatientID varchar(20) NOT NULL,
    AdmissionID int NOT NULL,
    Dept varchar(20) NULL,
    BedNo varchar(10) NULL,
    WardNo varchar(20) NULL,
    OperateDate datetime NULL,
    Date datetime NULL,
    ClinicDiagDesc nvarchar(200) NULL,
    IllnessState nvarchar(20) NULL,
    Diagnosis nvarchar(200) NULL,
    NursingFlag varchar(10) NULL,
    Fee varchar(20) NULL,
    NursingClass varchar(10) NULL,
    BabyNum decimal(4, 0) NULL,
    IfMarried decimal(1, 0) NULL,
    Pregnancy decimal(2, 0) NULL,
    Guarantor nvarchar(30) NULL,
    GuarantorOrg nvarchar(100) NULL,
    GuarantorPhone varchar(30) NULL,
    ApplySN decimal(10, 0) NULL,
    HospitalID varchar(20) NOT NULL,
    CONSTRAINT PK_Pat_In_Hospital PRIMARY KEY (HospitalID, PatientID, AdmissionID)
)
GO

-- ===== 检查检验手术申请、会诊与转诊 =====
-- 检验申请（AdmissionID 门诊为 0；ResultFlag 0 申请、1 已采样、2 已出报告、9 作废；BillFlag 0 未缴费、1 已缴费）
CREATE TABLE Lis_Apply (
    HospitalID varchar(20) NOT NULL,
    LisNo varchar(20) NOT NULL,
    VisitNo varchar(20) NULL,
    PatientID varchar(20) NULL,
    AdmissionID int NOT NULL DEFAULT 0,
    OrderNo int NULL,
    OrderSubNo int NULL,
    RecipeNo varchar(20) NULL,
    LisItem nvarchar(100) NULL,
    Specimen nvarchar(30) NULL,
    ReqDept varchar(20) NULL,
    ReqDoctor varchar(20) NULL,
    ReqDate datetime NULL,
    PerformDept varchar(20) NULL,
    ResultFlag int NULL,
    BillFlag varchar(10) NULL,
    CancelDoctor varchar(20) NULL,
    CancelDate datetime NULL,
    CONSTRAINT PK_Lis_Apply PRIMARY KEY (HospitalID, LisNo)
)
GO
-- 检查申请（各标志同检验申请；ExamPart 检查部位）
CREATE TABLE Exam_Apply (
    HospitalID varchar(20) NOT NULL,
    ExamNo varchar(20) NOT NULL,
    VisitNo varchar(20) NULL,
    PatientID varchar(20) NULL,
    AdmissionID int NOT NULL DEFAULT 0,
    OrderNo int NULL,
    OrderSubNo int NULL,
    RecipeNo varchar(20) NULL,
    ExamClass nvarchar(30) NULL,
    ExamItem nvarchar(100) NULL,
    ExamPart nvarchar(50) NULL,
    ReqDept varchar(20) NULL,
    ReqDoctor varchar(20) NULL,
    ReqDate datetime NULL,
    PerformDept varchar(20) NULL,
    ResultFlag int NULL,
    BillFlag varchar(10) NULL,
    CancelDoctor varchar(20) NULL,
    CancelDate datetime NULL,
    CONSTRAINT PK_Exam_Apply PRIMARY KEY (HospitalID, ExamNo)
)
GO
-- 手术申请（ApplyStatus 0 申请、1 已安排、2 已完成、9 作废）
CREATE TABLE Operation_Apply (
    HospitalID varchar(20) NOT NULL,
    ApplyID varchar(20) NOT NULL,
    VisitNo varchar(20) NULL,
    PatientID varchar(20) NULL,
    AdmissionID int NOT NULL DEFAULT 0,
    OperationName nvarchar(100) NULL,
    OperationScale nvarchar(10) NULL,
    Anaesthesia nvarchar(30) NULL,
    ReqDept varchar(20) NULL,
    ReqDoctor varchar(20) NULL,
    ReqDate datetime NULL,
    ScheduledDate datetime NULL,
    ApplyStatus int NULL,
    CONSTRAINT PK_Operation_Apply PRIMARY KEY (HospitalID, ApplyID)
)
GO
-- 职称（G_B_Worker.TitleGrade 取其 TitleCode）
CREATE TABLE G_S_Title (
    TitleCode varchar(10) NOT NULL PRIMARY KEY,
    TitleName nvarchar(30) NOT NULL
)
GO
-- 编号序列（IDName：VisitNo 就诊号、oBillID 收费号等；IDValue 为最近取出的号）
CREATE TABLE Regist_TempID (
    HospitalID varchar(20) NOT NULL,
    IDName varchar(30) NOT NULL,
    IDValue int NOT NULL,
    CONSTRAINT PK_Regist_TempID PRIMARY KEY (HospitalID, IDName)
)
GO
-- 患者扩展信息
CREATE TABLE Pat_Extension_Info (
    PatientID varchar(20) NOT NULL PRIMARY KEY,
    Address nvarchar(100) NULL,
    WorkUnit nvarchar(100) NULL,
    Phone varchar(30) NULL
)
GO
-- 患者信息视图（中文列名）
CREATE VIEW View_Pat_Info AS
SELECT HospitalID, PatientID AS 病人ID, Name AS 姓名, Sex AS 性别, Birthday AS 出生日期, Nation AS 民族, FeeType AS 费别
FROM Pat_Master_Info
GO

-- ===== 预交金扣款、费用确认与退费 =====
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

-- ===== 工作统计 =====

