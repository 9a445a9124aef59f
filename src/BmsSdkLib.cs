using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Serv;
using Tremol;
using Request = BmsSdkDLL.Parameters.setCreditCardSaleRequest;
using Response = BmsSdkDLL.Parameters.CreditCardResponse;

namespace BmsSdkDLL
{
    /// <summary>
    /// The SDK under BmsDllForDelphi: each member turns into commands for the register's driver, fp.
    /// The GMP3 coupling state lives on the instance; the register and everything else are static.
    /// Device errors are FPExceptions; the int and decimal members return their code instead of
    /// throwing after setResponceExceptionHandleGetLastError(true).
    /// </summary>
    public class BmsSdkLib
    {
        public static FP fp = new FP();
        public static string demoSDKVersion = "BmsSdkLib v3.0.3.2";
        public static string unq_rcp_num = "";
        public static bool useUniqueNum, showErrorLogMessage;
        static bool returnLastError;
        public static string DefaultBankTerminalId, DefaultBankId, DefaultBankName;
        public static List<Banks> BanksList;
        public static Bank bank = new Bank();

        public bool gmp = true, gmp_force, isCoupling;
        public int checkConnectionId;
        public string operatorName;

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Opens the register and, with gmp, couples with it (anew with gmp_force).</summary>
        public void Load()
        {
            fp.Open();
            if (gmp)
            {
                checkConnectionId = fp.Couple(gmp_force);
                isCoupling = checkConnectionId != 0;
            }
            if (!string.IsNullOrEmpty(operatorName)) fp.SetOperator(operatorName);
        }

        public void Close()
        {
            fp.Close();
            isCoupling = false;
            checkConnectionId = 0;
        }

        public bool checkGMP3Coupling() => !gmp || isCoupling;

        /// <summary>Kept for Load, and sent at once when the register is open.</summary>
        public void setOperatorName(string name)
        {
            operatorName = name;
            try { fp.SetOperator(name); }
            catch (FPException ex) when (ex.Code == 271) { }
        }

        static int Handle(FPException ex)
        {
            if (showErrorLogMessage) MessageBox.Show(ex.Message, "ECR " + ex.Code);
            if (!returnLastError) throw ex;
            return ex.Code;
        }

        static int Do(Action command)
        {
            try { command(); return 0; }
            catch (FPException ex) { return Handle(ex); }
        }

        static decimal Amount(Func<decimal> command)
        {
            try { return command(); }
            catch (FPException ex) { return Handle(ex); }
        }

        public static int getFPExceptionLastError() => fp.LastError;

        public static bool setResponceExceptionHandleGetLastError(bool value)
        {
            returnLastError = value;
            return true;
        }

        public static int ToplamaYapacak(int a, int b) => a + b;

        #region Receipts

        /// <summary>Sale type 0 opens a return receipt, any other a sale (the food receipt's 64).</summary>
        public static int openReceipt(int saleType, bool deferPrint) =>
            Do(() => fp.OpenReceipt('F', saleType, deferPrint, useUniqueNum ? unq_rcp_num : null));

        public static decimal SellItem(string name, string group, string measure, decimal price, decimal quantity) =>
            Amount(() => fp.Sell(name, group, measure, price, quantity));

        public static int SellDep(int num, string name, decimal price, FP.DepFreePrice free, decimal quantity) =>
            Do(() => fp.SellDepartment(num, name, price, free, quantity));

        public static void voidLast() => fp.VoidLast();

        public static int payInCash(int type, decimal amount) => Do(() => fp.Pay(type, amount));

        /// <summary>Returns the bank's response code when the register took the request.</summary>
        public static int payWithBankCard(decimal amount)
        {
            FP.CardResponse r = null;
            int code = Do(() => r = fp.PayByCard(amount));
            return r == null ? code : BTransLog.Add(1, amount, r);
        }

        public static int cancelFR() => Do(fp.CancelReceipt);

        public static int closeReceipt() => Do(() => fp.CloseReceipt("FIB", false));

        public static int closeNFR() => Do(() => fp.CloseReceipt("N", false));

        public static void GoToBankMenu() => fp.BankMenu();

        /// <summary>Pays what is still due by card, then closes the receipt.</summary>
        public static int closeFRwithBank()
        {
            decimal due = 0;
            int code = Do(() => due = fp.Due());
            if (code == 0 && due > 0) code = payWithBankCard(due);
            return code != 0 ? code : closeReceipt();
        }

        /// <summary>The factory number, the Z number and the number of the next receipt: 20 characters.</summary>
        public static string GenerateNewUnqNum()
        {
            uint receipt, z, eku;
            string time;
            fp.GetFiscalInfo(out receipt, out z, out eku, out time);
            return unq_rcp_num = fp.ReadData("FPR_Numbers")[0] + z.ToString("D4") + (receipt + 1).ToString("D4");
        }

        public static int OpenFoodReceipt(int saleType, bool postponedPrint, string unq) =>
            Do(() => fp.OpenReceipt('D', saleType, postponedPrint, unq, "YEMEK FISI"));

        public static int sendBufferFoodFooters(string font, string style, string text) => Do(() => fp.FoodFooter(font, style, text));

        public static int AdvanceReceipt(decimal amount, string clientID, int type, string name, string address, bool postponedPrint) =>
            Do(() =>
            {
                fp.OpenReceipt('A', 64, postponedPrint, null, "AVANS FISI", "MUSTERI NO (" + type + "): " + clientID, name, address);
                fp.Sell("AVANS", "0", "", amount, 1);
            });

        public static int openTickSale(decimal amount, string clientID, char tickType, string name, string address, DateTime date, string serialNum, bool postponedPrint) =>
            Do(() =>
            {
                fp.OpenReceipt('T', 64, postponedPrint, null, "YEMEK CEKI SATISI", "TIP: " + tickType, "MUSTERI NO: " + clientID, name, address,
                    "TARIH: " + date.ToString("dd.MM.yyyy"), "SERI NO: " + serialNum);
                fp.Sell("YEMEK CEKI", "0", "", amount, 1);
            });

        /// <summary>Closes the food, advance or meal-ticket receipt, whichever is flagged and open.</summary>
        public static int closeNonFiscallReceipt(bool food, bool advance, bool tick, bool checkPostponedPrint, bool printCopy) =>
            Do(() => fp.CloseReceipt((food ? "D" : "") + (advance ? "A" : "") + (tick ? "T" : ""), printCopy));

        public static int BillReceipt(bool postponedPrint, bool isFiscal) =>
            Do(() => fp.OpenReceipt(isFiscal ? 'B' : 'N', 64, postponedPrint, null, "FATURA TAHSILAT FISI"));

        public static int BillReceipt(int commissionType, decimal commission, string billNumber, decimal amount, DateTime billDate,
            string subscriberNum, string institutionName, int vatGroup, string commissionName, bool postponedPrint, bool isFiscal)
        {
            int code = BillReceipt(postponedPrint, isFiscal);
            return code != 0 ? code : doBillTransaction(commissionType, commission, billNumber, amount, billDate, subscriberNum,
                institutionName, vatGroup, commissionName, postponedPrint, isFiscal);
        }

        /// <summary>One bill on the open bill receipt: the bill outside VAT, its commission in tax group vatGroup + 1.</summary>
        public static int doBillTransaction(int commissionType, decimal commission, string billNumber, decimal amount, DateTime billDate,
            string subscriberNum, string institutionName, int vatGroup, string commissionName, bool postponedPrint, bool isFiscal) =>
            Do(() =>
            {
                fp.PrintLine(institutionName, 0, "");
                fp.PrintLine("ABONE NO: " + subscriberNum + "  " + billDate.ToString("dd.MM.yyyy"), 0, "");
                fp.Sell(commissionType == 0 ? "FATURA " + billNumber : billNumber, "0", "", amount, 1);
                if (commission > 0) fp.Sell(commissionType == 2 ? commissionName : "KOMISYON", (vatGroup + 1).ToString(), "", commission, 1);
            });

        public static int openInvoice(DateTime invDate, string clientIdNum, string invNum, int typeClientIdNum, int typeFatura, int typeInvRec) =>
            Do(() => fp.OpenReceipt('I', typeFatura == 1 || typeInvRec == 1 ? 0 : 64, false, null, "FATURA NO: " + invNum,
                "TARIH: " + invDate.ToString("dd.MM.yyyy"), (typeClientIdNum == 0 ? "VKN: " : "TCKN: ") + clientIdNum));

        /// <summary>Returns the amount applied: below 0 for a discount.</summary>
        public static decimal DiscountAddition(int kind, string name, decimal value, bool inPercents, bool onDisplay) =>
            Amount(() =>
            {
                decimal applied = fp.Adjust(kind, name, value, inPercents);
                if (onDisplay) fp.DisplayText(name + " " + applied.ToString("0.00", Inv));
                return applied;
            });

        /// <summary>Applies the addition (above 0) or discount (below 0) to the subtotal, then returns the subtotal.</summary>
        public static decimal TSubtotal(bool print, bool display, decimal additionDiscount, bool percent) =>
            Amount(() =>
            {
                if (additionDiscount != 0)
                    fp.Adjust(additionDiscount < 0 ? 4 : 5, additionDiscount < 0 ? "INDIRIM" : "ARTIRIM", Math.Abs(additionDiscount), percent);
                return fp.Subtotal(print, display);
            });

        /// <summary>A percent of the subtotal, sold in the tax group named by a letter, 'A' for group 1.</summary>
        public static void TServiceCharge(string name, char vatRate, decimal percents)
        {
            decimal charge = Math.Round(fp.Subtotal(false, false) * percents / 100, 2, MidpointRounding.AwayFromZero);
            fp.Sell(name, (vatRate - 'A' + 1).ToString(), "", charge, 1);
        }

        public static void THospitalCharge(string pharmacyNum, decimal amount) => fp.Sell("KATKI PAYI " + pharmacyNum, "0", "", amount, 1);

        public static int voidLastPayment() => Do(fp.VoidLastPayment);

        public static void TRAandPOamounts(decimal amount, string text) => fp.CashInOut(amount, text);

        public static void openingSafeBox() => fp.OpenDrawer();

        #endregion

        #region Reports and information

        public static string ZRepData() => fp.ReadData("LastZReport")[0];
        public static void XReport() => fp.Report('X');
        public static void ZReport() => fp.Report('Z');
        public static void ExtendedDailyReport() => fp.Report('E');
        public static void ProductGroupReport() => fp.Report('G');
        public static void OperatorReport() => fp.Report('O');
        public static void DailyReceiptReport() => fp.Report('R');

        public static int FiscalNumberPrinting(string startNo, string endNo, string zNo) => Do(() => fp.Reprint(zNo ?? "", startNo, endNo, false));

        public static void PrintDuplicate()
        {
            uint receipt, z, eku;
            string time;
            fp.GetFiscalInfo(out receipt, out z, out eku, out time);
            fp.Reprint(z.ToString(), receipt.ToString(), receipt.ToString(), true);
        }

        public static int getFiscalInformation(out uint receipt, out uint z, out uint eku, out string lastFiscalTime)
        {
            receipt = z = eku = 0;
            lastFiscalTime = "";
            try
            {
                fp.GetFiscalInfo(out receipt, out z, out eku, out lastFiscalTime);
                return 0;
            }
            catch (FPException ex) { return Handle(ex); }
        }

        public static string getFactoryNumber() => fp.ReadData("FPR_Numbers")[0];

        public static string getReceiptAmountLimit() => fp.ReadData("ReceiptAmountLimit")[0];

        /// <summary>The data set named "&lt;Name&gt;", its fields separated by ';'.</summary>
        public static string SendCommandGetString(string name) => string.Join(";", fp.ReadData(name.Trim('<', '>', ' ').Replace(" ", "")));

        static string Fields(string name) => string.Join("*", fp.ReadData(name));

        public static string getCommandTAXnumber()
        {
            var d = fp.ReadData("TAXnumber");
            return d[0] + " " + string.Join("*", d.Skip(1));
        }

        public static string getCommandTaxRates() => Fields("TaxRates");
        public static string getCommandDecimalPoint() => Fields("DecimalPoint");
        public static string getCommandFPR_Numbers() => Fields("FPR_Numbers");
        public static string getCommandCurrency() => Fields("Currency");
        public static string getCommandCurrenctReceipt() => Fields("CurrentReceipt");
        public static string getCommandAvailableAamountsOfVariousPayments() => Fields("AvailableAmounts");
        public static string getCommandPaymentType() => string.Join("*", getCommandPaymentTypeArray());

        /// <summary>"No,Name" for each payment type.</summary>
        public static string[] getCommandPaymentTypeArray()
        {
            var d = fp.ReadData("PaymentType");
            return Enumerable.Range(0, d.Length / 2).Select(i => d[2 * i] + "," + d[2 * i + 1]).ToArray();
        }

        /// <summary>AmntTaxGr1..8, SumTaxGr, VATsumGr1..8 and VATsum of the current receipt.</summary>
        public static string getCommandAmountsByTaxGroups() => string.Join("*", fp.ReadData("CurrentReceipt").Skip(19).Take(18));

        public static decimal str2dec(string s) => decimal.Parse(s.Trim().Replace(',', '.'), NumberStyles.Float, Inv);

        #endregion

        #region Free printing and display

        public static void PrintText(string text, int align) => fp.PrintLine(text, align, "");

        public static void PaperFeed() => fp.PrintLine("", 0, "");

        /// <summary>"@f2text" prints text in font f2 (f, fw or fh and a digit); "@name" prints the bitmap name.</summary>
        public static void PrintRcp(string text)
        {
            foreach (var line in text.Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                var font = Regex.Match(line, @"^@(f[wh]?\d)(.*)$");
                if (font.Success) fp.PrintLine(font.Groups[2].Value, 0, font.Groups[1].Value);
                else if (line.StartsWith("@")) fp.PrintBitmap(line.Substring(1));
                else fp.PrintLine(line, 0, "");
            }
        }

        public static void PrintBMP(string name) => fp.PrintBitmap(name);
        public static void PrintLogo() => fp.PrintLogo();
        public static void LCD_ON() => fp.DisplayOn(true);
        public static void LCD_OFF() => fp.DisplayOn(false);
        public static void LCD_CLEAR() => fp.DisplayText("");
        public static void LCD_WRITE(string text) => fp.DisplayText(text);

        #endregion

        #region Bank

        /// <summary>Sends the fields set since new_CreditCardRequest to the bank app; process types 1 sale, 2 void, 3 refund.</summary>
        public static int processCreditCard()
        {
            var q = new FP.CardRequest { ProcessType = Request.cardProcessType };
            if (Request.amount_assign) q.Amount = Request.amount;
            if (Request.discountAmount_assign) q.DiscountAmount = Request.discountAmount;
            if (Request.Installment_assign) q.Installment = Request.Installment;
            if (Request.BankIDBankTermID_assign) q.BankIDBankTermID = Request.BankIDBankTermID;
            if (Request.receipt_no_assign) q.ReceiptNo = Request.receipt_no;
            if (Request.eku_no_assign) q.EkuNo = Request.eku_no;
            if (Request.BankReferenceNo_assign) q.BankReferenceNo = Request.BankReferenceNo;
            if (Request.SequenceNo_assign) q.SequenceNo = Request.SequenceNo;
            var r = fp.ProcessCard(q);
            Response.batch_no = r.batch_no;
            Response.is_receipt = r.is_receipt;
            Response.receipt_data = r.receipt_data;
            Response.response_code = r.response_code;
            Response.txn_no = r.txn_no;
            Response.pan = r.pan;
            Response.bankID = r.bankID;
            Response.discountApplied = r.discountApplied;
            Response.IsOnline = r.IsOnline;
            Response.SwipeMode = r.SwipeMode;
            Response.BankRefNo = r.BankRefNo;
            Response.Instalment = r.Instalment;
            Response.SequenceNumber = r.SequenceNumber;
            Response.ERROR = r.ERROR;
            return BTransLog.Add(q.ProcessType, q.Amount, r);
        }

        public static int printCreditCard(int type, string ekuNo, uint receiptNo) => Do(() => fp.PrintSlip(type, ekuNo, receiptNo));

        /// <summary>Voids the bank batch's last transaction.</summary>
        public static void voidBankTrans()
        {
            var r = fp.ProcessCard(new FP.CardRequest { ProcessType = 2 });
            if (BTransLog.Add(2, 0, r) != 0) throw new Exception(r.ERROR);
        }

        /// <summary>Closes the bank batch; the register answers at once, so the time-out is not used.</summary>
        public static bool BankEndOfDay(int timeOut) => Do(fp.BankEndOfDay) == 0;

        #endregion
    }

    public static class Parameters
    {
        public static class returnCode
        {
            public const int Error_General = 1000;
            public const int Error_NotConnectCoupling = 1001;
        }

        public static class setCreditCardSaleRequest
        {
            public static int newValue, cardProcessType, SequenceNo;
            public static bool OnlyCreditCard;
            public static decimal amount, discountAmount;
            public static DateTime datetime;
            public static string eku_no, invoice_no, BankIDBankTermID, MerchantPass, BankReferenceNo;
            public static byte flag_first_req, flag_invoice;
            public static uint receipt_no, z_no, Installment, LEN;
            public static bool cardProcessType_assign, amount_assign, datetime_assign, eku_no_assign, flag_first_req_assign,
                flag_invoice_assign, invoice_no_assign, receipt_no_assign, z_no_assign, Installment_assign, LEN_assign,
                BankIDBankTermID_assign, discountAmount_assign, MerchantPass_assign, BankReferenceNo_assign, SequenceNo_assign;
        }

        public static class CreditCardResponse
        {
            public static int batch_no, is_receipt, response_code, SwipeMode, Instalment, SequenceNumber;
            public static string receipt_data, txn_no, pan, bankID, BankRefNo, ERROR;
            public static bool discountApplied, IsOnline;
        }
    }
}
