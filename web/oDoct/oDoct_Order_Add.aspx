<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Order_Add" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>门诊医嘱</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // AjaxPro：出错时提示并中止
        function call(m) {
            var r = Web.oDOCT.oDoct_Order_Add[m].apply(null, Array.prototype.slice.call(arguments, 1));
            if (r.error) { alert(r.error.Message); throw new Error(r.error.Message); }
            return r.value;
        }
        // 处理程序：表单编码
        function post(url, f) {
            var x = new XMLHttpRequest(), b = [];
            for (var k in f) b.push(k + '=' + encodeURIComponent(f[k]));
            x.open('POST', url, false);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.send(b.join('&'));
            if (x.status != 200) { alert(url + '：' + x.status + ' ' + x.statusText); throw new Error(x.statusText); }
            return x.responseText;
        }
        // 串：记录以 | 分隔，字段以逗号分隔
        function rows(s) { return (s || '').split('|').filter(function (r) { return r != ''; }).map(function (r) { return r.split(','); }); }
        function keep(id, a) { $v(id).value = a.map(function (r) { return r.join(','); }).join('|') + (a.length ? '|' : ''); }
        function clean(s) { return String(s == null ? '' : s).replace(/[,|]/g, '，').trim(); }
        // 金额按门诊收费舍入原则（小数位数）取整
        function money(n) { var d = parseInt($v('h_System_Money').value, 10), k = Math.pow(10, isNaN(d) ? 2 : d); return Math.round(n * k) / k; }
        function isDrug(cls) { return cls < 'D'; }
        function hid() { return $v('h_HospitalID').value; }
        function feeType() { return $v('h_FeeType').value; }
        var item = null, editing = null;

        // 选项目：诊疗项目对话框经 SetClinicItem 交回所选项目
        function PickItem() { window.open('oDoct_Clinic_ItemCodeAndClass.aspx?OrderClass=' + encodeURIComponent($v('drop_ClinicClass').value), 'ItemPick', 'width=700,height=500'); }
        // 选中提示的医嘱项目（类别,代码,规格,单位）：同对话框交回
        function ItemSelected(s, e) {
            var v = e.get_value().split(',');
            $v('txtOrderSpec1').value = v[2]; $v('txtOrderUnit1').value = v[3];
            SetClinicItem({ ItemClass: v[0], ItemCode: v[1], ItemName: e.get_text() });
        }
        function SetClinicItem(v) {
            item = { cls: v.ItemClass, code: v.ItemCode };
            $v('txt_OrderDetails').value = v.ItemName;
            $v('h_ClinicCode').value = v.ItemCode;
            var drop = $v('drop_PerformDept'), depts = [];
            drop.options.length = 0;
            if (isDrug(v.ItemClass)) {
                // 常用给药途径预置用法
                choose('drop_Administration', post('oDoct_Order_Add.ashx', { OrderCode: v.ItemCode }).split(',')[0]);
                var s = call('GetPriceDept', v.ItemClass, v.ItemCode, $v('txtOrderSpec1').value, $v('txtOrderUnit1').value);
                if (s.indexOf('$') >= 0) { alert(s.split('$')[0]); return; }
                depts = rows(s).map(function (r) { return [r[0], r[1] + '（库存' + r[2] + '）']; });
                if (!depts.length && $v('h_DrugDept').value) depts = JSON.parse($v('h_DrugDept').value).DrugDept.map(function (d) { return [d.DeptID, d.DeptName]; });
            } else if ($v('h_ClinicDept').value) {
                depts = JSON.parse($v('h_ClinicDept').value).ClinicDept.map(function (d) { return [d.DeptID, d.DeptName]; });
                depts.unshift(['', '']);
            }
            depts.forEach(function (d) { drop.options.add(new Option(d[1], d[0])); });
        }

        // 下拉框选中文字为 text 的项（text 为空时不动）
        function choose(id, text) { var s = $v(id); for (var i = 0; text && i < s.options.length; i++) if (s.options[i].text == text) s.selectedIndex = i; }

        // 一条医嘱及其费用记入医嘱串与费用串；prices 为 GetPriceParam 格式，extra 为用法的默认费用（不随数量）
        function addLine(d, prices, extra) {
            var orders = rows($v('h_TempOrderList').value), fees = rows($v('h_TempPriceList').value);
            var vn = $v('h_VisitNo').value, pid = $v('h_PatientID').value, recipe = d.recipe || $v('txt_RecipeNo').value;
            var dept = d.dept || (prices.length ? prices[0][13] : '');
            orders.push([vn, pid, d.no, d.sub, recipe, d.cls, d.code, clean(d.text), clean(d.spec), d.amount, clean(d.unit), d.dosage, clean(d.dosageUnit), clean(d.admin),
                d.duration, d.duration ? '日' : '', clean(d.freq), d.freqCounter, d.freqInterval, clean(d.freqIntervalUnit), dept, $v('h_OrderDeptID').value, $v('h_OrderDoctorID').value, '1', '', clean(d.memo)]);
            prices.concat(extra || []).forEach(function (p, i) {
                var n = i < prices.length ? +p[10] * d.amount : +p[10], cost = money(+p[9] * n), fee = +p[11] ? money(cost * +p[12] / +p[11]) : cost;
                var sub = fees.filter(function (f) { return f[5] == recipe; }).reduce(function (m, f) { return Math.max(m, +f[6]); }, 0) + 1;
                fees.push([vn, pid, d.no, d.sub, i + 1, recipe, sub, p[4], p[5], clean(p[6]), clean(p[7]), clean(p[8]), p[9], n, cost, fee, isDrug(d.cls) && i < prices.length ? dept : p[13], '']);
            });
            keep('h_TempOrderList', orders);
            keep('h_TempPriceList', fees);
        }

        // 用法（drop_Administration 的项）的默认费用（GetDefaultPrice）：用法带 IDClass 时才有
        function UsageFees(adm) { return adm && adm.getAttribute('IDClass') ? rows(call('GetDefaultPrice', feeType(), '1', adm.getAttribute('IDClass'), hid())) : []; }
        // 添加：所选项目按费别计价（GetPriceDetail），用法有默认费用时一并计入
        function AddOrder() {
            if (!item) { alert('请先选择医嘱项目！'); return; }
            var amount = parseFloat($v('txt_Amount').value);
            if (!(amount > 0)) { alert('请输入数量！'); return; }
            var spec = $v('txtOrderSpec1').value, unit = $v('txtOrderUnit1').value;
            var prices = rows(call('GetPriceDetail', feeType(), item.cls, item.code, spec, unit, hid()));
            if (!prices.length) { alert('该项目没有价表，不能开立！'); return; }
            var admDrop = $v('drop_Administration'), adm = admDrop.options[admDrop.selectedIndex], freqDrop = $v('drop_Order_Frequency'), freq = freqDrop.options[freqDrop.selectedIndex], unitDrop = $v('drop_Dosage_Unit'), extra = UsageFees(adm);
            var no = $v('txt_OrderNo').value;
            addLine({ no: no, sub: 1, cls: item.cls, code: item.code, text: $v('txt_OrderDetails').value, spec: spec || prices[0][7], unit: unit || prices[0][8], amount: amount,
                dosage: $v('txt_Dosage').value, dosageUnit: $v('txt_Dosage').value && unitDrop.selectedIndex >= 0 ? unitDrop.value : '', admin: adm ? adm.text : '', duration: $v('txt_Duration').value,
                freq: freq ? freq.value : '', freqCounter: freq ? freq.getAttribute('FreqCounter') : '', freqInterval: freq ? freq.getAttribute('FreqInterval') : '', freqIntervalUnit: freq ? freq.getAttribute('FreqIntervalUnit') : '',
                dept: $v('drop_PerformDept').value, memo: $v('txt_Memo').value }, prices, extra);
            $v('txt_OrderNo').value = +no + 1;
            item = null;
            ['txt_OrderDetails', 'h_ClinicCode', 'txtOrderSpec1', 'txtOrderUnit1', 'txt_Dosage', 'txt_Memo'].forEach(function (id) { $v(id).value = ''; });
            Show();
        }

        // 明细串（项目号,子号,类别,编码,内容,规格,单位,剂量,剂量单位,用法,天数,天数单位,频次,频率次数,频率间隔,频率间隔单位）与费用串开成医嘱：每个项目号一个新医嘱号
        function AddDetails(detail, price) {
            var base = +$v('txt_OrderNo').value, nos = [], fees = rows(price);
            rows(detail).forEach(function (t) {
                if (nos.indexOf(t[0]) < 0) nos.push(t[0]);
                addLine({ no: base + nos.indexOf(t[0]), sub: +t[1] || 1, cls: t[2], code: t[3], text: t[4], spec: t[5], unit: t[6], amount: 1, dosage: t[7], dosageUnit: t[8], admin: t[9],
                    duration: t[10], freq: t[12], freqCounter: t[13], freqInterval: t[14], freqIntervalUnit: t[15] },
                    fees.filter(function (p) { return p[0] == t[0] && p[1] == t[1]; }), []);
            });
            $v('txt_OrderNo').value = base + nos.length;
            Show();
        }
        // 医嘱模板（oDoct_OrderTemplateSel 交回模板号与类别：1 为药品模板，否则为项目模板）
        function OpenTemplet() { window.open('oDoct_OrderTemplateSel.aspx?Flag=1', 'OrderTemplet', 'width=700,height=500'); }
        function SetOrderTemplet(TempletNo, kind) {
            var v = call(kind == '1' ? 'GetVisitDrugTemp' : 'GetVisitClinicTemp', TempletNo, feeType()).split('@');
            AddDetails(v[0], v[1]);
        }
        // 前次就诊（oDoct_Templet_PreVisit 交回就诊号）
        function OpenPreVisit() { window.open('oDoct_Templet_PreVisit.aspx?PatientID=' + encodeURIComponent($v('h_PatientID').value) + '&VisitNo=' + encodeURIComponent($v('h_VisitNo').value), 'PreVisit', 'width=700,height=500'); }
        function SetPreVisit(VisitNo) {
            var v = call('GetPreVisitTemplet', VisitNo, feeType()).split('@');
            AddDetails(v[0], v[1]);
        }

        // 药品/诊疗模板（oDoct_Drug_Template 交回“明细@费用”）；未带入费用时按本页的模板计价（oDoct_OrderTempPricesHandler.ashx）
        function OpenDrugTemplate() { window.open('oDoct_Drug_Template.aspx?FeeType=' + encodeURIComponent(feeType()), 'DrugTemplate', 'width=800,height=500'); }
        function SetTempletDetail(value, TabFlag) {
            var v = value.split('@');
            if (!v[1]) v[1] = post('oDoct_OrderTempPricesHandler.ashx', { Flag: '1', FeeType: feeType(), param: rows(v[0]).map(function (t) { return t.slice(0, 4).join(','); }).join('|') });
            AddDetails(v[0], v[1]);
        }
        // 常用药：药品放到录入行（p 为价表行：类别、编码在第 3、4 列，规格、单位在第 8、9 列），医生定剂量、用法、数量后“添加”
        function DailyItem(p, name) {
            if (!p) { alert('该药品没有价表，不能开立！'); return false; }
            $v('txtOrderSpec1').value = p[7]; $v('txtOrderUnit1').value = p[8];
            SetClinicItem({ ItemClass: p[2], ItemCode: p[3], ItemName: name || p[6] });
            return true;
        }
        // 剂量、剂量单位、用法、频次带入录入行
        function DailyDose(dosage, unit, admin, freq) {
            $v('txt_Dosage').value = +dosage || '';
            choose('drop_Dosage_Unit', unit); choose('drop_Administration', admin); choose('drop_Order_Frequency', freq);
        }
        // oDoct_Drug_DailyTemplete 交回常用药的费用行与其行（剂量,剂量单位,用法,频次）
        function OpenDailyTemplete() { window.open('oDoct_Drug_DailyTemplete.aspx?FeeType=' + encodeURIComponent(feeType()), 'DailyTemplete', 'width=800,height=500'); }
        function SetDailyTempletFee(value, ItemNo, d) { if (DailyItem(rows(value)[0])) DailyDose(d.Dosage, d.DosageUnit, d.Administration, d.Frequecy); }
        // oDoct_OrderDrugTempsSel 交回“序号,类别,编码,医嘱,剂量,剂量单位,用法,频次,…”：规格、单位按价表取（GetPriceDetail），剂量、用法、频次带入录入行
        function OpenDailyDrug() { window.open('oDoct_OrderDrugTempsSel.aspx?Flag=1', 'DailyDrug', 'width=800,height=500'); }
        function SetDailyDrug(v) {
            var t = v.split(',');
            if (DailyItem(rows(call('GetPriceDetail', feeType(), t[1], t[2], '', '', hid()))[0], t[3])) DailyDose(t[4], t[5], t[6], t[7]);
        }
        // 存为模板（oDoct_Templete_Add）：按所选类别存药品模板（EntrFlag 1）或诊疗模板（2）；模板页向本页要医嘱列表中本次就诊已存的医嘱（不含作废、退费的）
        function OpenTempleteAdd() { window.open('oDoct_Templete_Add.aspx?EntrFlag=' + (isDrug($v('drop_ClinicClass').value) ? '1' : '2'), 'TempleteAdd', 'width=600,height=300'); }
        function TempletOrders(EntrFlag) {
            var a = function (tr, n) { return tr.getAttribute(n) || ''; };
            var trs = Array.prototype.filter.call($v('frmDetail').contentDocument.querySelectorAll('tr[OrderNo]'), function (tr) {
                return isDrug(a(tr, 'ClinicClass')) == (EntrFlag == '1') && ['5', '6'].indexOf(a(tr, 'OrderStatus')) < 0;
            });
            return { VisitNo: $v('h_VisitNo').value, Orders: trs.map(function (tr) {
                var c = tr.cells;
                return { OrderNo: a(tr, 'OrderNo'), OrderSubNo: a(tr, 'OrderSubNo'), OrderClass: a(tr, 'ClinicClass'), OrderCode: a(tr, 'OrderCode'), OrderText: c[6].innerText, Dosage: a(tr, 'Dosage'),
                    DosageUnit: c[9].innerText, Administration: c[10].innerText, Duration: a(tr, 'Duration'), DurationUnit: a(tr, 'Duration') ? '日' : '', Frequecy: c[11].innerText,
                    FreqCounter: a(tr, 'FreqCounter'), FreqInterval: a(tr, 'FreqInterval'), FreqIntervalUnit: a(tr, 'FreqIntervalUnit'), ItemSet: '' };
            }) };
        }

        // 修改医嘱列表（oDoct_Order_Detail）中新开的医嘱：各行重新计价（oDoct_OrderTempPricesHandler.ashx），用法的默认费用同“添加”，保存时替换原医嘱（多行为整张处方）
        function LoadOrder(trs) {
            $v('h_TempOrderList').value = $v('h_TempPriceList').value = '';
            var a = function (tr, n) { return tr.getAttribute(n); };
            var fees = rows(post('oDoct_OrderTempPricesHandler.ashx', { Flag: '1', FeeType: feeType(),
                param: trs.map(function (tr) { return [a(tr, 'OrderNo'), a(tr, 'OrderSubNo'), a(tr, 'ClinicClass'), a(tr, 'OrderCode')].join(','); }).join('|') }));
            var adms = Array.prototype.slice.call($v('drop_Administration').options);
            trs.forEach(function (tr) {
                var c = tr.cells;
                addLine({ no: a(tr, 'OrderNo'), sub: a(tr, 'OrderSubNo'), recipe: a(tr, 'RecipeNo'), cls: a(tr, 'ClinicClass'), code: a(tr, 'OrderCode'), text: c[6].innerText, spec: a(tr, 'OrderSpec'),
                    unit: a(tr, 'OrderUnit'), amount: +a(tr, 'Amount') || 1, dosage: a(tr, 'Dosage'), dosageUnit: c[9].innerText, admin: c[10].innerText, duration: a(tr, 'Duration'), freq: c[11].innerText,
                    freqCounter: a(tr, 'FreqCounter'), freqInterval: a(tr, 'FreqInterval'), freqIntervalUnit: a(tr, 'FreqIntervalUnit') },
                    fees.filter(function (p) { return p[0] == a(tr, 'OrderNo') && p[1] == a(tr, 'OrderSubNo'); }),
                    UsageFees(adms.filter(function (o) { return o.text == c[10].innerText; })[0]));
            });
            var t = trs[0];
            editing = { OrderNo: a(t, 'OrderNo'), OrderSubNo: a(t, 'OrderSubNo'), RecipeNo: a(t, 'RecipeNo'), recipe: trs.length > 1 };
            Show();
        }
        // 列表页加载后：地址带医嘱号时（医嘱列表单独打开时的修改）载入该医嘱
        function DetailLoaded() {
            var q = new URLSearchParams(location.search), d = $v('frmDetail').contentDocument;
            if (editing || !q.get('OrderNo')) return;
            var trs = Array.prototype.filter.call(d.querySelectorAll('tr[OrderNo]'), function (tr) { return tr.getAttribute('OrderNo') == q.get('OrderNo') && tr.getAttribute('OrderSubNo') == q.get('OrderSubNo'); });
            if (trs.length) LoadOrder(trs);
        }

        // 医嘱与费用列表
        function Show() {
            var o = $v('tbOrder').tBodies[0], f = $v('tbFee').tBodies[0];
            o.innerHTML = f.innerHTML = '';
            rows($v('h_TempOrderList').value).forEach(function (r) {
                var tr = o.insertRow(-1);
                [r[4], r[2], r[3], r[7], r[8], r[11] + r[12], r[13], r[16], r[14], r[9], r[10], r[20]].forEach(function (x) { tr.insertCell(-1).innerText = x; });
                var del = tr.insertCell(-1);
                del.innerHTML = '<a href="javascript:void(0)">删除</a>';
                del.firstChild.onclick = function () { RemoveOrder(r[2], r[3]); };
            });
            rows($v('h_TempPriceList').value).forEach(function (r) {
                var tr = f.insertRow(-1);
                [r[2], r[9], r[10], r[11], r[12], r[13], r[14], r[15], r[16]].forEach(function (x) { tr.insertCell(-1).innerText = x; });
            });
        }
        function RemoveOrder(no, sub) {
            var other = function (r) { return !(r[2] == no && r[3] == sub); };
            keep('h_TempOrderList', rows($v('h_TempOrderList').value).filter(other));
            keep('h_TempPriceList', rows($v('h_TempPriceList').value).filter(other));
            Show();
        }

        // 保存：先查诊断、用法、处方限额、药品是否仍在用药期内、合理用药审查
        function SaveOrders() {
            var orders = rows($v('h_TempOrderList').value), fees = rows($v('h_TempPriceList').value), vn = $v('h_VisitNo').value, lb = $v('lb_FeeType');
            if (!orders.length) { alert('没有要保存的医嘱！'); return; }
            if (!call('GetPatDiag', vn, hid())) { alert('开医嘱前必须输入诊断！'); return; }
            var drugs = orders.filter(function (o) { return isDrug(o[5]); });
            if ($v('h_AdministrationFlag').value == '1' && drugs.some(function (o) { return !o[13]; })) { alert('请选择药品的用法！'); return; }
            var max = parseFloat(lb.getAttribute('RecipeCostLimit'));
            if (max > 0) {
                var sum = {}, s = '';
                fees.forEach(function (f) { if (isDrug(f[7])) sum[f[5]] = (sum[f[5]] || 0) + +f[15]; });
                for (var k in sum) s += k + ',' + sum[k] + '|';
                var over = s ? call('GetCheckMaxRecipeFee', s, String(max), vn, hid()) : '';
                if (over) { alert(over + ' 超过处方限额 ' + max + '，不能保存！'); return; }
            }
            for (var i = 0; i < drugs.length; i++) {
                var o = drugs[i], last = call('GetLastDurgDate', lb.getAttribute('MaxMedicationAdvance') || '0', o[1], o[5], o[6], hid(), o[23], vn, o[2], o[3]);
                if (last && !confirm(o[7] + ' 已于 ' + last + ' 开过，药品尚在用药期内，是否继续？')) return;
            }
            var regist = '';
            if ($v('hidDrugPassFlag').value == '1') {
                var warn = [];
                drugs.forEach(function (o) {
                    var f = fees.filter(function (x) { return x[2] == o[2] && x[3] == o[3] && x[8] == o[6]; })[0], spec = f ? f[10] : o[8];
                    call('Get_DrugPASS', o[6], spec.indexOf('-') < 0 ? spec + '-' : spec, o[13]).Rows.forEach(function (r) { warn.push(o[7] + '：' + r.WarnText); });
                });
                if (warn.length && !confirm('合理用药审查：\n' + warn.join('\n') + '\n是否继续保存？')) return;
                regist = warn.join('；');
            }
            var orderList = $v('h_TempOrderList').value, feeList = $v('h_TempPriceList').value, result;
            if (!editing) result = call('SaveOrder', orderList, feeList, hid(), regist);
            else if (editing.recipe) result = call('SaveUpdateOrderRecipe', vn, editing.OrderNo, editing.OrderSubNo, orderList, feeList, hid(), editing.RecipeNo);
            else result = call('SaveUpdateOrder', vn, editing.OrderNo, editing.OrderSubNo, orderList, feeList, hid());
            if (result != '1') { alert(result); return; }
            // 重新打开：取新的医嘱号、处方号，医嘱列表显示新医嘱
            location.href = location.pathname + '?VisitNo=' + encodeURIComponent(vn);
        }
        window.onload = function () { $v('frmDetail').src = 'oDoct_Order_Detail.aspx?VisitNo=' + encodeURIComponent($v('h_VisitNo').value); };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="h_VisitNo" runat="server" />
        <asp:HiddenField ID="h_PatientID" runat="server" />
        <asp:HiddenField ID="h_FeeType" runat="server" />
        <asp:HiddenField ID="h_HospitalID" runat="server" />
        <asp:HiddenField ID="h_OrderDoctorID" runat="server" />
        <asp:HiddenField ID="h_OrderDeptID" runat="server" />
        <asp:HiddenField ID="h_OrderDeptName" runat="server" />
        <asp:HiddenField ID="h_SessDoctorID" runat="server" />
        <asp:HiddenField ID="h_SessDeptID" runat="server" />
        <asp:HiddenField ID="h_MaxRecipeNo" runat="server" />
        <asp:HiddenField ID="h_MaxOrderNo" runat="server" />
        <asp:HiddenField ID="h_ClinicDept" runat="server" />
        <asp:HiddenField ID="h_DrugDept" runat="server" />
        <asp:HiddenField ID="h_System_Money" runat="server" />
        <asp:HiddenField ID="h_AdministrationFlag" runat="server" />
        <asp:HiddenField ID="hid_OrderSave_PrintFlag" runat="server" />
        <asp:HiddenField ID="hid_InsurRecipeJiaBing" runat="server" />
        <asp:HiddenField ID="hidRecipeParam" runat="server" />
        <asp:HiddenField ID="hidDrugPassFlag" runat="server" />
        <asp:HiddenField ID="hidAgedAge" runat="server" />
        <asp:HiddenField ID="hidChildAge" runat="server" />
        <asp:HiddenField ID="hidServerUrl" runat="server" />
        <asp:HiddenField ID="hidInvoiceNum" runat="server" />
        <asp:HiddenField ID="hidInsuranceFeeType" runat="server" />
        <input type="hidden" id="h_DrugFeeOneSelf" value="<%= DrugFeeOneSelf %>" />
        费别：<asp:Label ID="lb_FeeType" runat="server" />
        医嘱号：<input type="text" id="txt_OrderNo" runat="server" />
        处方号：<asp:TextBox ID="txt_RecipeNo" runat="server" />
        类别：<asp:DropDownList ID="drop_ClinicClass" runat="server" />
        剂量单位：<asp:DropDownList ID="drop_Dosage_Unit" runat="server" />
        频次：<asp:DropDownList ID="drop_Order_Frequency" runat="server" />
        用法<asp:Label ID="lb_Administration" runat="server" />：<asp:DropDownList ID="drop_Administration" runat="server" />
        执行时间：<asp:DropDownList ID="drop_DefaultTime" runat="server" />
        <br />
        项目：<asp:TextBox ID="txt_OrderDetails" runat="server" /><cc1:AutoCompleteExtender ID="acName" runat="server" TargetControlID="txt_OrderDetails" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetClinicItem" MinimumPrefixLength="1" OnClientItemSelected="ItemSelected" />
        <input type="button" id="btnPick" value="选项目" onclick="PickItem()" />
        <asp:HiddenField ID="h_ClinicCode" runat="server" />
        规格：<asp:TextBox ID="txtOrderSpec1" runat="server" />
        单位：<asp:TextBox ID="txtOrderUnit1" runat="server" />
        剂量：<input type="text" id="txt_Dosage" />
        天数：<input type="text" id="txt_Duration" value="1" />
        数量：<input type="text" id="txt_Amount" value="1" />
        执行科室：<asp:DropDownList ID="drop_PerformDept" runat="server" />
        备注：<asp:TextBox ID="txt_Memo" runat="server" />
        <input type="button" id="btnAdd" value="添加" onclick="AddOrder()" />
        <input type="button" id="btnTemplet" value="模板" onclick="OpenTemplet()" />
        <input type="button" id="btnPreVisit" value="前次就诊" onclick="OpenPreVisit()" />
        <input type="button" id="btnDrugTemplate" value="模板选择" onclick="OpenDrugTemplate()" />
        <input type="button" id="btnDailyTemplete" value="常用药" onclick="OpenDailyTemplete()" />
        <input type="button" id="btnDailyDrug" value="用药模板" onclick="OpenDailyDrug()" />
        <input type="button" id="btnTempleteAdd" value="存为模板" onclick="OpenTempleteAdd()" />
        <asp:HiddenField ID="h_TempOrderList" runat="server" />
        <asp:HiddenField ID="h_TempPriceList" runat="server" />
        <table id="tbOrder" border="1"><thead><tr><th>处方号</th><th>医嘱号</th><th>子号</th><th>医嘱内容</th><th>规格</th><th>剂量</th><th>用法</th><th>频次</th><th>天数</th><th>数量</th><th>单位</th><th>执行科室</th><th></th></tr></thead><tbody></tbody></table>
        <table id="tbFee" border="1"><thead><tr><th>医嘱号</th><th>名称</th><th>规格</th><th>单位</th><th>单价</th><th>数量</th><th>金额</th><th>应收</th><th>执行科室</th></tr></thead><tbody></tbody></table>
        <input type="button" id="btnSave" value="保存" onclick="SaveOrders()" />
        <iframe id="frmDetail" onload="DetailLoaded()" style="width:100%;height:300px"></iframe>
    </form>
</body>
</html>
