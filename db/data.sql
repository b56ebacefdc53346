-- oDoct 启动所需的基础数据：一家医院、科室、一名医生及其账号（doctor / doctor123，存密码的散列）、参数、民族与费别
INSERT INTO G_B_Hospital (HospitalID, HospitalName) VALUES ('1', N'示例人民医院')
GO
INSERT INTO G_B_Dept (HospitalID, DeptID, DeptName, ClinicFlag) VALUES ('1', '0101', N'内科门诊', '7')
INSERT INTO G_B_Dept (HospitalID, DeptID, DeptName, ClinicFlag) VALUES ('1', '0102', N'外科门诊', '7')
INSERT INTO G_B_Dept (HospitalID, DeptID, DeptName, ClinicFlag) VALUES ('1', '0201', N'内科病区', '')
INSERT INTO G_B_Dept (HospitalID, DeptID, DeptName, ClinicFlag) VALUES ('1', '0301', N'门诊收费处', '')
GO
INSERT INTO G_B_Worker (HospitalID, WorkerID, Name, DeptID, DeptIDServe, TitleGrade, job) VALUES ('1', '1001', N'张医生', '0101', '0101', '3', 'ys')
INSERT INTO G_B_Worker (HospitalID, WorkerID, Name, DeptID, DeptIDServe, TitleGrade, job) VALUES ('1', '1002', N'李医生', '0102', '0102', '2', 'ys')
GO
INSERT INTO G_B_Account (HospitalID, AccountID, Password, WorkerID) VALUES ('1', 'doctor', '1iLwf8rjgdu09c5ubzJyCQ==:j1K43u+piQ8MP6ZXCg3vFLs1HwZKxv3Rlh15DnaoR00=', '1001')
INSERT INTO G_B_Account (HospitalID, AccountID, Password, WorkerID) VALUES ('1', 'doctor2', 'ux5X3VSAhQntGrRcfhRtrw==:hRUlRC2sgg3r0GMz0E1Q/ixQOlQVPiI5Tk9N04+qJNY=', '1002')
GO
INSERT INTO G_B_Account_Right (HospitalID, AccountID, SubSysID, RightName) VALUES ('1', 'doctor', 'oBill', N'收费')
INSERT INTO G_B_Account_Right (HospitalID, AccountID, SubSysID, RightName) VALUES ('1', 'doctor', 'oDOCT', N'医嘱')
GO
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'oBILL', N'门诊收费舍入原则', '2', N'金额保留的小数位数')
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'REGIST', N'挂号有效天数', '1', N'挂号后可就诊的天数')
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'REGIST', N'使用就诊卡标志', '0', N'1 使用就诊卡')
GO
INSERT INTO G_S_Nation (NationCode, NationName, PhoneticCode, WangCode) VALUES ('01', N'汉族', 'HZ', 'ICY')
INSERT INTO G_S_Nation (NationCode, NationName, PhoneticCode, WangCode) VALUES ('02', N'蒙古族', 'MGZ', 'AFY')
INSERT INTO G_S_Nation (NationCode, NationName, PhoneticCode, WangCode) VALUES ('03', N'回族', 'HZ', 'LYT')
GO
INSERT INTO G_B_Fee_Type (HospitalID, FeeType, No, PriceNumerator, PriceDenominator, PriceFlag, InvoicePrintFlag) VALUES ('1', N'自费', 1, 1, 1, '1', '1')
INSERT INTO G_B_Fee_Type (HospitalID, FeeType, No, PriceNumerator, PriceDenominator, PriceFlag, InvoicePrintFlag) VALUES ('1', N'医保', 2, 1, 1, '1', '1')
GO
INSERT INTO G_B_Clinic_Class (HospitalID, ClassCode, ClassName, PhoneticCode, WangCode) VALUES ('1', 'A', N'西药', 'XY', 'SA')
INSERT INTO G_B_Clinic_Class (HospitalID, ClassCode, ClassName, PhoneticCode, WangCode) VALUES ('1', 'B', N'中成药', 'ZCY', 'KDA')
INSERT INTO G_B_Clinic_Class (HospitalID, ClassCode, ClassName, PhoneticCode, WangCode) VALUES ('1', 'C', N'检查', 'JC', 'SS')
INSERT INTO G_B_Clinic_Class (HospitalID, ClassCode, ClassName, PhoneticCode, WangCode) VALUES ('1', 'D', N'检验', 'JY', 'SB')
INSERT INTO G_B_Clinic_Class (HospitalID, ClassCode, ClassName, PhoneticCode, WangCode) VALUES ('1', 'E', N'治疗', 'ZL', 'IU')
GO
INSERT INTO Order_Frequency (FreqID, FreqCounter, FreqInterval, FreqIntervalUnit) VALUES ('qd', 1, 1, N'日')
INSERT INTO Order_Frequency (FreqID, FreqCounter, FreqInterval, FreqIntervalUnit) VALUES ('bid', 2, 1, N'日')
INSERT INTO Order_Frequency (FreqID, FreqCounter, FreqInterval, FreqIntervalUnit) VALUES ('tid', 3, 1, N'日')
GO
INSERT INTO Order_Dosage_Unit (DosageUnit) VALUES ('mg')
INSERT INTO Order_Dosage_Unit (DosageUnit) VALUES ('g')
INSERT INTO Order_Dosage_Unit (DosageUnit) VALUES ('ml')
INSERT INTO Order_Administration (Administration) VALUES (N'口服')
INSERT INTO Order_Administration (Administration) VALUES (N'静脉滴注')
INSERT INTO Order_Time_Unit (TimeUnit) VALUES (N'日')
INSERT INTO Order_Time_Unit (TimeUnit) VALUES (N'周')
GO
-- ===== 各功能区的基础数据 =====
-- 接诊入口、工作站与候诊队列
INSERT INTO G_B_Time_Slice (HospitalID, TimeName, SortNo) VALUES ('1', N'上午', 1)
INSERT INTO G_B_Time_Slice (HospitalID, TimeName, SortNo) VALUES ('1', N'下午', 2)
INSERT INTO G_B_Time_Slice (HospitalID, TimeName, SortNo) VALUES ('1', N'晚上', 3)
INSERT INTO G_S_InsuranceType (HospitalID, InsuranceType, FeeType, BIZInsuranceFlag, ServerInt) VALUES ('1', N'城镇职工医保', N'医保', '0', '')
UPDATE G_B_Fee_Type SET PriorityFlag = '0' WHERE HospitalID = '1'
GO

-- 医嘱与费用
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'oDOCT', N'合理用药服务地址', '', N'合理用药（PASS）服务的地址，空为不用')
INSERT INTO Order_Default_Time (DefaultTime, FreqID, Administration) VALUES ('08:00', 'qd', N'口服')
INSERT INTO G_B_Price_Class (HospitalID, ClassCode, ClassName) VALUES ('1', 'A', N'西药')
INSERT INTO G_B_Price_Class (HospitalID, ClassCode, ClassName) VALUES ('1', 'B', N'中成药')
INSERT INTO G_B_Price_Class (HospitalID, ClassCode, ClassName) VALUES ('1', 'E', N'治疗费')
INSERT INTO G_B_Price_Class (HospitalID, ClassCode, ClassName) VALUES ('1', 'F', N'材料费')
GO

-- 入院申请
INSERT INTO G_S_Country (CountryCode, CountryName) VALUES ('156', N'中国')
INSERT INTO G_S_Country (CountryCode, CountryName) VALUES ('344', N'中国香港')
INSERT INTO G_S_Occupation (OccupationCode, OccupationName) VALUES ('11', N'国家公务员')
INSERT INTO G_S_Occupation (OccupationCode, OccupationName) VALUES ('17', N'职员')
INSERT INTO G_S_Occupation (OccupationCode, OccupationName) VALUES ('90', N'其他')
INSERT INTO G_S_ADMIllnessState (IllnessStateCode, IllnessStateName) VALUES ('1', N'一般')
INSERT INTO G_S_ADMIllnessState (IllnessStateCode, IllnessStateName) VALUES ('2', N'急')
INSERT INTO G_S_ADMIllnessState (IllnessStateCode, IllnessStateName) VALUES ('3', N'危')
INSERT INTO G_S_Area (AreaCode, AreaName) VALUES ('110000', N'北京市')
INSERT INTO G_S_Area (AreaCode, AreaName) VALUES ('310000', N'上海市')
UPDATE G_B_Hospital SET AreaCode = '110000' WHERE HospitalID = '1'
GO
-- 住院科室（ClinicFlag 1，OutInFlag 2 住院、3 门诊住院）、病区（ClinicFlag 3）
INSERT INTO G_B_Dept (HospitalID, DeptID, DeptName, ClinicFlag, OutInFlag) VALUES ('1', '0901', N'内科', '1', '3')
INSERT INTO G_B_Dept (HospitalID, DeptID, DeptName, ClinicFlag, OutInFlag) VALUES ('1', '0902', N'外科', '1', '2')
INSERT INTO G_B_Dept (HospitalID, DeptID, DeptName, ClinicFlag, OutInFlag) VALUES ('1', '0911', N'内科一病区', '3', '2')
INSERT INTO G_B_Dept (HospitalID, DeptID, DeptName, ClinicFlag, OutInFlag) VALUES ('1', '0912', N'外科一病区', '3', '2')
GO
-- 科室所属病区，病区床位（BedState '0' 空床，'1' 占用）
INSERT INTO G_B_Dept_Ward (HospitalID, DeptCode, WardCode) VALUES ('1', '0901', '0911')
INSERT INTO G_B_Dept_Ward (HospitalID, DeptCode, WardCode) VALUES ('1', '0902', '0912')
INSERT INTO Bed_List (HospitalID, WardCode, BedNo, BedState) VALUES ('1', '0911', '01', '0')
INSERT INTO Bed_List (HospitalID, WardCode, BedNo, BedState) VALUES ('1', '0911', '02', '0')
INSERT INTO Bed_List (HospitalID, WardCode, BedNo, BedState) VALUES ('1', '0911', '03', '1')
INSERT INTO Bed_List (HospitalID, WardCode, BedNo, BedState) VALUES ('1', '0912', '01', '0')
INSERT INTO Bed_List (HospitalID, WardCode, BedNo, BedState) VALUES ('1', '0912', '02', '1')
GO
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'oDOCT', N'门诊医生是否允许直接入院标志', '0', N'1 门诊医生可申请入院并直接入院')
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'PrePay', N'打印预缴金收据标志', '0', N'1 入院后打印预缴金收据')
GO

-- 检查检验手术申请、会诊与转诊
INSERT INTO G_S_Title (TitleCode, TitleName) VALUES ('1', N'主任医师')
INSERT INTO G_S_Title (TitleCode, TitleName) VALUES ('2', N'副主任医师')
INSERT INTO G_S_Title (TitleCode, TitleName) VALUES ('3', N'主治医师')
INSERT INTO G_S_Title (TitleCode, TitleName) VALUES ('4', N'医师')
GO

-- 预交金扣款、费用确认与退费
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'oBILL', N'门诊收费发票生成原则', '1', N'1 按处方生成发票')
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'oDOCT', N'门诊医生可扣款的类型', '2', N'0 医技科室；1 药剂科室；2 医技药剂科室；3 所有科室')
GO

-- 工作统计
INSERT INTO G_B_Parameter (HospitalID, SubSysID, ParaName, ParaValue, Memo) VALUES ('1', 'oDOCT', N'报表模板路径', '~/Report', N'报表模板（.rdlc）所在的虚拟目录')
GO

