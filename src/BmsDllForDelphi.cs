using System;
using BmsSdkDLL;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using ParkApp_demo;
using Tremol;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Serv;


namespace BmsDll4Delphi
{
    /// <summary>
    /// COM-visible facade for the fiscal register, exposed through an auto-dual class interface so
    /// a Delphi client can call members by name. Most members delegate to static BmsSdkLib members,
    /// so all instances share one device state; only coupling, gmp and operator fields live on this
    /// instance's lib.
    /// </summary>
    [Guid("DFDF8289-7A47-44a6-A12A-F6D67B4F03D2")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class BmsDllForDelphi
    {
        public BmsSdkLib lib = new BmsSdkLib();

        public BmsDllForDelphi()
        {
        }

        #region "Demo"

        public string getDemoSDKVersionCSharp() {
            return "CSharpDll v3.0.3.2";
        }

        public string getDemoSDKVersionDelphi() {
            return "BmsDll4Delphi v3.0.3.2";
        }

        public string getDemoSDKVersion() {
            return BmsSdkDLL.BmsSdkLib.demoSDKVersion;
        }
        
        /// <summary>
        /// Shows a modal message box before adding, so every call blocks until a user closes the
        /// box.
        /// </summary>
        public int toplama(int sayi1, int sayi2)
        {
            System.Windows.Forms.MessageBox.Show("Delphi DLL deyim");
            return BmsSdkDLL.BmsSdkLib.ToplamaYapacak(sayi1, sayi2);
        }
        #endregion

        #region "Basic Functions"

        /// <summary>
        /// Always returns true. Failures in Load or Close reach the caller only as exceptions.
        /// </summary>
        public bool connect()
        {
            lib.Load();
            return true;
        }

        public bool disConnect()
        {
            lib.Close();            
            return true;
        }

        #endregion

        #region "GMP3 Coupling Functions"

        public bool checkConnectGMP3Coupling()
        {
            return lib.checkGMP3Coupling();
        }

        public int checkConnectGMP3CouplingStatus()
        {
            return lib.checkConnectionId;
        }

        #endregion

        #region "GMP3 Receipt Functions"

        /// <summary>
        /// Each guarded call checks coupling first. When it is not coupled, the call returns
        /// Error_NotConnectCoupling instead of reaching the device.
        /// </summary>
        public int openReceipt(int _saleType, bool defer_print)
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.openReceipt(_saleType, defer_print);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        /// <summary>
        /// Price and quantity come in as float for COM and are widened to decimal, so binary float
        /// error comes along with them. For example, 0.1f becomes roughly 0.100000001. The error
        /// code for not coupled comes back as a decimal value.
        /// </summary>
        public decimal SellItem(string _name, string _prodGroup, string _measure, float _Price, float _Quantity) // decimal
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.SellItem(_name, _prodGroup, _measure, (decimal)_Price, (decimal)_Quantity);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        public int SellDep(int _num, string _name, decimal _price, int _depFreePrice, decimal _quantity) 
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.SellDep(_num, _name, _price, (Tremol.FP.DepFreePrice)_depFreePrice, _quantity);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        /// <summary>
        /// The void variants cannot return a code, so not being coupled is reported by throwing an
        /// exception with the text "NotConnectedGMP3Coupling".
        /// </summary>
        public void voidLast()
        {
            if (lib.checkGMP3Coupling())
                BmsSdkLib.voidLast();
            else
                throw new Exception("NotConnectedGMP3Coupling");
        }

        /// <summary>
        /// Cash is always payment type 0.
        /// </summary>
        public int payInCash(float _pay)
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.payInCash(0, (decimal)_pay);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        /// <summary>
        /// Payment type 1 is rejected with Error_General before reaching the device. Every other
        /// type, including 0, goes through the same cash payment call with that type.
        /// </summary>
        public int payInOther(int _PayType, float _pay)
        {
            if (lib.checkGMP3Coupling())
                if (_PayType == 1)
                    return Parameters.returnCode.Error_General;
                else
                    return BmsSdkLib.payInCash(_PayType, (decimal)_pay);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        public int payWithBankCard(float _pay)
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.payWithBankCard((decimal)_pay); // satis
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        public int cancelFR()
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.cancelFR();
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        public int closeReceipt()
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.closeReceipt();
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        public int closeNFR()
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.closeNFR();
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        /// <summary>
        /// Not guarded by the coupling check, unlike the receipt calls around it.
        /// </summary>
        public void goToBankMenu()
        {
            BmsSdkLib.GoToBankMenu();
        }

        public int closeFRwithBank()
        {
            return BmsSdkLib.closeFRwithBank();
        }

        /// <summary>
        /// Only stores the number in shared static state for later receipt calls. It does not
        /// contact the device and always returns true.
        /// </summary>
        public bool setUnqNum(string _unq_rcp_num)
        {
            BmsSdkLib.unq_rcp_num = _unq_rcp_num;
            return true;
        }

        public string GenerateNewUnqNum()
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.GenerateNewUnqNum();
            else
                throw new Exception("NotConnectedGMP3Coupling");
        }

        public void setgmp(bool _gmp3)
        {
            lib.gmp=_gmp3;
        }

        public void setShowErrorLogMessage(bool _log)
        {
            BmsSdkLib.showErrorLogMessage=_log;
        }

        public void setgmp_force(bool _gmp_force)
        {
            lib.gmp_force=_gmp_force;
        }

        /// <summary>
        /// Calls getStatus only for its side effects: it refreshes the SDK's last error and may
        /// clear the coupling flags. The returned array is discarded.
        /// </summary>
        public int getStatusLastException()
        {
            getStatus();
            return BmsSdkLib.getFPExceptionLastError();
        }

        /// <summary>
        /// Returns a string[] boxed as object so COM marshals it as a variant array. Each entry has
        /// the form "[Code][Text]". A failure to read status adds one or two error entries, then
        /// falls through to the flag checks on the freshly constructed Status.
        /// </summary>
        public object getStatus()
        {
            List<string> response = new List<string>();
            Tremol.FP.Status statusResponse = new Tremol.FP.Status();
            
            try
            {
                statusResponse = BmsSdkLib.fp.GetStatus();
            }
            catch (Exception ex)
            {
                // The last error id is read from the SDK rather than from the exception, so it
                // must be read here, before any other device call can overwrite it.
                int responseId = BmsSdkLib.getFPExceptionLastError();
                if (responseId == 256) response.Add("[UNDEFINED][UNDEFINED]");
                else if (responseId == 257) response.Add("[BAD_INPUT_DATA][BAD_INPUT_DATA]");
                else if (responseId == 258) response.Add("[TIMEOUT][TIMEOUT]");
                else if (responseId == 259) response.Add("[NACK][NACK]");
                else if (responseId == 260) response.Add("[CRC][CRC]");
                else if (responseId == 261) response.Add("[BAD_RECEIPT][BAD_RECEIPT]");
                else if (responseId == 262) response.Add("[BAD_RESPONSE][BAD_RESPONSE]");
                else if (responseId == 263) response.Add("[RETRIED][RETRIED]");
                else if (responseId == 265) response.Add("[NO_PRINTER][NO_PRINTER]");
                else if (responseId == 266) response.Add("[PRINTER_BUSY][PRINTER_BUSY]");
                else if (responseId == 267) response.Add("[NBL_NOT_SAME][NBL_NOT_SAME]");
                else if (responseId == 269) response.Add("[BUSY_TIMEOUT][BUSY_TIMEOUT]");
                else if (responseId == 270) response.Add("[UNKNOWN_DEVICE][UNKNOWN_DEVICE]");
                else if (responseId == 271) response.Add("[PORT_NOT_OPEN][PORT_NOT_OPEN]");
                // Id 272 has no single meaning in this mapping, so both a paper-out entry and a
                // cover-open entry are reported.
                else if (responseId == 272) { response.Add("[PrinterNoPaper][Kagit Bitti]");  response.Add("[DeviceCoverOpen][Cihaz Kapaklari Açik]"); }
                else if (responseId == 273) response.Add("[PrinterLowVoltage][Printer Voltaji Düsük]");
                else if (responseId == 274) response.Add("[BUSY_PARAMETERS][BUSY_PARAMETERS]");
                else if (ex is NullReferenceException) {
                    response.Add("[OTHER-NotIsCoupling][Kasaya Ulaşılamıyor!]");
                    // Clearing isCoupling and checkConnectionId marks the link as lost, so later
                    // coupling checks and checkConnectCoupling status calls reflect the lost
                    // connection.
                    lib.isCoupling = false; lib.checkConnectionId = 0;
                }
                else if (ex is IOException && (ex.InnerException as SocketException)?.SocketErrorCode == SocketError.ConnectionReset) {
                    response.Add("[OTHER-NotIsCoupling][Kasaya Ulaşılamıyor!]");
                    lib.isCoupling = false; lib.checkConnectionId = 0;
                } else if (ex is IOException && (ex.InnerException as SocketException)?.SocketErrorCode == SocketError.ConnectionAborted) {
                    response.Add("[OTHER-NotIsCoupling][Kasaya Ulaşılamıyor!]");
                    lib.isCoupling = false; lib.checkConnectionId = 0;
                }
                else response.Add("[OTHER][" + ex.Message + "]");
                // Every entry in the exception's Data dictionary is shown in its own modal message
                // box, so this call blocks until a user closes each box.
                if (ex.Data.Count > 0) {
                    foreach (System.Collections.DictionaryEntry de in ex.Data) {
                        MessageBox.Show(String.Format("    Key: {0,-20}      Value: {1}", "'" + de.Key.ToString() + "'", de.Value));
                    }
                }
            }

            // When GetStatus threw, statusResponse is still the default-constructed Status, so
            // these checks report whatever flags that object holds by default.
            if (statusResponse.AutoCut) response.Add("[AutoCut][Otomatik Kagit Kesme]");
            if (statusResponse.AutoOpenCashDrawer) response.Add("[AutoOpenCashDrawer][Para çekmecesini otomatik Açma]");
            if (statusResponse.BusyUpdatingTheParameters) response.Add("[BusyUpdatingTheParameters][Cihaz Mali Parametrelerini aliyor/almali]");
            if (statusResponse.ClockFailure) response.Add("[ClockFailure][Saat hatali]");
            if (statusResponse.CoupleError) response.Add("[CoupleError][Eslesme hatali]");
            if (statusResponse.DecimalPoint) response.Add("[DecimalPoint][DecimalPoint]");
            if (statusResponse.DeletedWrongDocLogs) response.Add("[DeletedWrongDocLogs][DeletedWrongDocLogs]");
            if (statusResponse.DeviceCoverOpen) response.Add("[DeviceCoverOpen][Cihaz Kapaklari Açik]");
            if (statusResponse.DuplicatePrinted) response.Add("[DuplicatePrinted][DuplicatePrinted]");
            if (statusResponse.EEPROM_Err) response.Add("[EEPROM_Err][EEPROM Hatasi]");
            if (statusResponse.EventCoverOpened) response.Add("[EventCoverOpened][Olay Kapagi Açildi]");
            if (statusResponse.Fiscalized) response.Add("[Fiscalized][Mali Cihaz]");
            if (statusResponse.FiscalMemoryAlmostFull) response.Add("[FiscalMemoryAlmostFull][Mali Hafiza Dolmak üzere]");
            if (statusResponse.FiscalMemoryError) response.Add("[FiscalMemoryError][Mali Hafiza hatasi]");
            if (statusResponse.FiscalMemoryFull) response.Add("[FiscalMemoryFull][Mali Hafiza Doldu]");
            if (statusResponse.FiscalReceiptType2) response.Add("[FiscalReceiptType2][Mali Fis Tip 2]");
            if (statusResponse.FLASH_Err) response.Add("[FLASH_Err][Flash hatasi]");
            if (statusResponse.FMProduced) response.Add("[FMProduced][Mali Modül Üretildi]");
            if (statusResponse.GMP3NeedsCoupling) response.Add("[GMP3NeedsCoupling][GMP3 Eslestirilmesi yapilmali]");
            if (statusResponse.IncludeLogoInReceipt) response.Add("[IncludeLogoInReceipt][Fisin Içinde logo var]");
            if (statusResponse.IncorectClock) response.Add("[IncorectClock][Saat Yanlis]");
            if (statusResponse.IncorectDate) response.Add("[IncorectDate][Tarih Yanlis]");
            if (statusResponse.MAINHashErr) response.Add("[MAINHashErr][Mali Yazilim Hash Hatasi]");
            if (statusResponse.NewCurrencyRates) response.Add("[NewCurrencyRates][Döviz Kurlari Güncellendi]");
            if (statusResponse.NewMAINUpdate) response.Add("[NewMAINUpdate][Mali Yazilim Güncellendi]");
            if (statusResponse.NewPOSUpdate) response.Add("[NewPOSUpdate][POS Güncellendi]");
            if (statusResponse.NewProductGroups) response.Add("[NewProductGroups][Yeni ürün Guruplari]");
            if (statusResponse.NoCertificateLoaded) response.Add("[NoCertificateLoaded][Sertifikalar yüklü degil]");
            if (statusResponse.NoFiscalMemory) response.Add("[NoFiscalMemory][Mali Hafiza Takili degil]");
            if (statusResponse.NoFMModule) response.Add("[NoFMModule][Mali Modül takili degil]");
            if (statusResponse.NonZeroDailyReport) response.Add("[NonZeroDailyReport][Satis Islemi baslatildi]");
            if (statusResponse.NoSdCard) response.Add("[NoSdCard][SD kart takili degil]");
            if (statusResponse.NoSecurityIC) response.Add("[NoSecurityIC][Security IC ye ulasilamiyor]");
            if (statusResponse.OpenFiscalReceipt) response.Add("[OpenFiscalReceipt][Mali Fis Açik]");
            if (statusResponse.OpenNonFiscalReceipt) response.Add("[OpenNonFiscalReceipt][Mali Olmayan Fis Açik]");
            if (statusResponse.POSHashErr) response.Add("[POSHashErr][POS Hash Hatasi]");
            if (statusResponse.PowerDownWhileFiscalReceiptOpen) response.Add("[PowerDownWhileFiscalReceiptOpen][Mali Fis Açikken Elektrik Kesildi]");
            if (statusResponse.PrinterBusy) response.Add("[PrinterBusy][Printer mesgul]");
            if (statusResponse.PrinterLowVoltage) response.Add("[PrinterLowVoltage][Printer Voltaji Düsük]");
            if (statusResponse.PrinterNoPaper) response.Add("[PrinterNoPaper][Kagit Bitti]");
            if (statusResponse.PrinterOverheat) response.Add("[PrinterOverheat][Printer asiri isindi]");
            if (statusResponse.PrinterOverheat1) response.Add("[PrinterOverheat1][Printer asiri isindi1]");
            if (statusResponse.PrinterPrinting) response.Add("[PrinterPrinting][Printer yazdiriyor]");
            if (statusResponse.RAMError) response.Add("[RAMError][RAM Hatasi]");
            if (statusResponse.ReadOnlyFiscalMemory) response.Add("[ReadOnlyFiscalMemory][Salt Okunur Mali]");
            if (statusResponse.ReportsAccumulationOverflow) response.Add("[ReportsAccumulationOverflow][Z raporu alinmali]");
            if (statusResponse.SDCardClosed) response.Add("[SDCardClosed][SD kart ]");
            if (statusResponse.SdCardError_wrongSD) response.Add("[SdCardError_wrongSD][Yanlis Ekü]");
            if (statusResponse.SdCardEventLogHashError) response.Add("[SdCardEventLogHashError][Olay Kayitlari Hash Hatasi]");
            if (statusResponse.SDcardFull) response.Add("[SDcardFull][EKÜ Doldu]");
            if (statusResponse.SDcardNearFull) response.Add("[SDcardNearFull][EKÜ Dolmak Üzere]");
            if (statusResponse.SDcardNEW) response.Add("[SDcardNEW][Yeni EKÜ]");
            if (statusResponse.SDcardNotFormatted) response.Add("[SDcardNotFormatted][EKÜ Formatlanmadi]");
            if (statusResponse.SDcardUnMatched) response.Add("[SDcardUnMatched][EKÜ Eslesme Hatasi]");
            if (statusResponse.SecurityICblocked) response.Add("[SecurityICblocked][Secure IC Bloke Oldu]");
            if (statusResponse.ServiceJumper) response.Add("[ServiceJumper][ServiceJumper]");
            if (statusResponse.TamperOpen) response.Add("[TamperOpen][Tapmer açildi]");
            if (statusResponse.Test) response.Add("[Test][test amaçli]");
            if (statusResponse.TransparentDisplay) response.Add("[TransparentDisplay][TransparentDisplay]");
            if (statusResponse.ZRepUnsentBufOverflow) response.Add("[ZRepUnsentBufOverflow][GIB’e Gönderilmemis Z raporlari var]");

            return response.ToArray();
        }

        /// <summary>
        ///  Kasiyer atilmak istendiginde kullanilacak method.
        /// </summary>
        /// <param name="_operatorName">Kasiyer Ismi</param>
        /// <returns>True : Basari , False : Basarisiz </returns>
        public bool setOperatorName(String _operatorName)
        {
            // The name is kept on lib and also sent through lib. The method returns true no matter
            // what the SDK call did.
            lib.operatorName = _operatorName;
            lib.setOperatorName(_operatorName);
            return true;
        }

        /// <summary>
        /// Bu metot gıda yazar kasalarda Hamburger Mali Fişleri icin kullanilir.
        /// </summary>
        /// <param name="_SaleType">[64] : Satış Modu , [0] : İade Modu</param>
        /// <param name="_PosponedPrint">Ertelenmiş baskı : False: Varsayılan Değeri - Anında Baskı Yapılacak.  True :  Ertelenmiş Baskı Yapılacak.</param>
        /// <param name="_unq_rcp_num">Optional: unique receipt number. Max 25 chars. Used only for ECR-RCP Book.</param>
        /// <returns>Response : 0  =>  Succes Transaction</returns>
        public int OpenFoodReceipt(Int32 _SaleType, bool _PosponedPrint, string _unq_rcp_num)
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.OpenFoodReceipt(_SaleType, _PosponedPrint, _unq_rcp_num);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        /// <summary>
        /// This method gehts the right food footers in the Hamburger Receipt, it invokes a "sendBufferDetails" if the Font defined is 0 it erases the buffer.
        /// </summary>
        /// <param name="_Font">Specifies the Font Number</param>
        /// <param name="_Style">Bold: 0=Normal, 1=Bold
        ///Italic: 0=Normal, 1=Italic
        ///Underlined: 0=Normal, 1=Underlined
        ///DoubleWidth: 0=Normal, 1=Width
        ///DoubleHeight: 0=Normal, 1=Height
        ///DoubleWidthHeight: 0=Normal, 1=WidthHeight
        ///Smoothing: 0=Normal, 1=Smoothing
        ///Reserved: 0=must always be 0
        ///</param>
        /// <param name="_Text">Text to be printed, Maximum 120 symbols</param>
        /// <returns>Response: 0 =>  Succes Transaction</returns>
        public int sendBufferFoodFooters(string _Font, string _Style, string _Text)
        {
            return BmsSdkLib.sendBufferFoodFooters(_Font, _Style, _Text);
        }


        /// <summary>
        /// This method is used for Sales Advance (Pake/Akaropark) in TREMOL type.
        /// </summary>
        /// <param name="_Amount">In the receipt it should be the same as the amount of the advance.</param>
        /// <param name="_clientID">EIK of the Client</param>
        /// <param name="_type">TaxpayerIDType:
        /// 0 - EGN
        /// 1 - BULSTAT (EIK)
        /// 2 - VAT No (IDN)
        /// 3 - OTHER</param>
        /// <param name="_name">Client Name</param>
        /// <param name="_address">Client Address</param>
        /// <param name="_PosponedPrint">"Postponed" Print, false=Print immediately, true=Postpone the print</param>
        /// <returns>Response: 0 =>  Succes Transaction</returns>
        public int AdvanceReceipt(float _Amount, string _clientID, int _type, string _name, string _address, bool _PosponedPrint)
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.AdvanceReceipt((decimal)_Amount, _clientID, _type, _name, _address, _PosponedPrint);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

        /// <summary>
    /// This function opens a fiscal bill receipt.
    /// </summary>
    /// <param name="_BillCommissionType"> Bill Commission Type 0 = contains "Bill", 1 = no "Bill word", 2 = is Commission</param>
    /// <param name="_BCommFiscValue">Specifies the Amount of the Bill</param>
    /// <param name="_BillNumber">Specifies the Bill Number</param>
    /// <param name="_Amount">Specifies the Amount</param>
    /// <param name="_BillDate">Specifies Bill Date</param>
    /// <param name="_SubscriberNum">Specifies the Subscriber Number</param>
    /// <param name="_InstitutionName">Specifies the Institution Name</param>
    /// <param name="_VatGroup">Specifies the Group "0 or 1" Default 0</param>
    /// <param name="_CommissionName">Commission Name - It is empty in non commission types - Max 31 chars. </param>
    /// <param name="_PosponedPrint">Postpone or not the printing</param>
    /// <param name="_isFiscal"> If the Receipt should be a Fiscal ( or nonfiscal if LCD printer is allowed ). </param>
    /// <returns>response : 0  =>  Succes Transaction</returns>
    public int BillReceipt(
            int _BillCommissionType,
            float _BCommFiscValue,
            string _BillNumber,
            float _Amount,
            DateTime _BillDate,
            string _SubscriberNum,
            string _InstitutionName,
            int _VatGroup,
            string _CommissionName,
            bool _PosponedPrint,
            bool _isFiscal
        ) {
          if (lib.checkGMP3Coupling())
                return BmsSdkLib.BillReceipt(_BillCommissionType, (decimal)_BCommFiscValue, _BillNumber, (decimal)_Amount, _BillDate, _SubscriberNum, _InstitutionName, _VatGroup, _CommissionName, _PosponedPrint, _isFiscal);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

    /// <summary>
    /// This function starts a virgin Fiscal Bill Receipt.
    /// </summary>
    /// <param name="_PosponedPrint">Postpone or not the Printing</param>
    /// <param name="_isFiscal">If the Receipt should be a Fiscal (or nonfiscal if LCD printer is allowed)</param>
    /// <returns></returns>
    public int BillReceipt(bool _PosponedPrint, bool _isFiscal)
    {
        if (lib.checkGMP3Coupling())
            return  BmsSdkLib.BillReceipt(_PosponedPrint, _isFiscal);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
    }

    /// <summary>
    /// This method is called for: 1) Invoice sale and 2)Inner invoice receipt. 
    /// After successfull gets the statement and clean the receipt buffer. 
    /// Blocks execution until operation is not successfully finished or event occurred.
    /// </summary>
    /// <param name="_invDate">Specifies the Date of the Invoice</param>
    /// <param name="_clientIdNum">TaxpayerIDType:
    /// 0 - EGN
    /// 1 - BULSTAT (EIK)
    /// 2 - VAT No (IDN)
    /// 3 - OTHER</param>
    /// <param name="_invNum">Specifies the Invoice Number</param>
    /// <param name="_typeClientIdNum">0 - 9 Digits, 1 - 13 Digits</param>
    /// <param name="_typeFatura">The Type of the Invoice 0 = Invoice, 1 = Invoice_storno</param>
    /// <param name="_typeInvRec">Invoice Receipt 0 = Invoice Transaction, 1 = InvoiceReceipt Storno</param>
    /// <returns>response : 0  =>  Succes Transaction</returns>
    public int openInvoice(DateTime _invDate, string _clientIdNum, string _invNum, int _typeClientIdNum, int _typeFatura, int _typeInvRec)
    {
        if (lib.checkGMP3Coupling())
            return  BmsSdkLib.openInvoice(_invDate, _clientIdNum, _invNum, _typeClientIdNum, _typeFatura, _typeInvRec);
        else
            return Parameters.returnCode.Error_NotConnectCoupling;
    }

    /// <summary>
    /// This method calulates the taxes of given discount/addition, cannot be used for Food Receipts
    /// </summary>
    /// <param name="_DeviceDefined">
    /// <list type="bullet">
    /// <item>
    /// <description>0=operand1 - амount for discount in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>0=operand2 - percentage for discount in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>1=operand1 - amount for addition in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>1=operand2 - percentage for addition in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>2=operand1 - percentage for discount on the last sale;</description>
    /// </item>
    /// <item>
    /// <description>2=operand2 - amount for discount on the last sale in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>3=operand1 - percentage for addition on the last sale;</description>
    /// </item>
    /// <item>
    /// <description>3=operand2 - amount for addition on the last sale in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>4=operand1 - amount for discount on subtotal in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>4=operand2 - percentage for discount on subtotal in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>5=operand1 - amount for addition on subtotal in currency amount;</description>
    /// </item>
    /// <item>
    /// <description>5=operand2 - percentage for addition on subtotal in currency amount;</description>
    /// </item></list></param>
    /// <param name="_name">Arbitrary service name, not neccessarily coinciding with the name of the discount or the addition. </param>
    /// <param name="_discount_addition">The amount of the discount or the addition</param>
    /// <param name="_inPercents">The type of value: true - percentage, false -amount</param>
    /// <param name="_onDisplay">Show on display?</param>
    /// <returns>Dicount_Aditions_Amounts gets Amounts by Taxgroups.</returns>
    public decimal DiscountAddition(int _DeviceDefined, string _name, float _discount_addition, bool _inPercents, bool _onDisplay)
    {
        if (lib.checkGMP3Coupling())
            return BmsSdkLib.DiscountAddition(_DeviceDefined, _name, (decimal)_discount_addition, _inPercents, _onDisplay);
        else
            throw new Exception("NotConnectedGMP3Coupling");
    }

    /// <summary>
    /// Z-Report method gets the following information from the last Z-report.
    /// </summary>
    /// <returns>The following patterns: <Number of Z-Report> <Serial number of the last issued receipt> <Number of issued receipts till now>
    ///<Amounts by types of payment> := {<Type of ECR> <Short name of type of payment> <Amount by type>}
    ///<Amounts by taxgroup> := {<Tax symbol> <Amount by taxgroup>}
    ///<Net amount by taxgroup> := {<Tax symbol> <Net amount by taxgroup>}
    ///<Tax amounts by taxgroup> := {<Tax symbol> <Tax amount by taxgroup>}
    ///<Non zero tax amount groups... > := {<Tax symbol> <Non zero tax amount...> {<Sum by symbol> {<Tax amount groups..> {ECR-Date>}
    ///<Saved receipts till now> := <Number of documents till now> <Starting number of saved receip t till now> <Ending number of saved till now>
    ///<Initiated receipts till now> := < Number of documents till now > <Starting number of initiated receipt till now> <Ending number of initiated receipt till now>
    ///<Saved swapped invoice sales till now> := < Number of documents till now > <Starting number of saved swapped invoice sales till now> <Ending number of saved swapped invoice sales till now>
    ///<Saved swapped invoice reversal till now> := < Number of documents till now > <Starting number of saved swapped invoice reversal till now> <Ending number of saved swapped invoice reversa ltill now>
    ///<Date and time of the report> := < Date and time of report generation </returns>
    public string ZRepData()
    {
        return BmsSdkLib.ZRepData();
    }

    /// <summary>
    /// This Method uses the Product Groups to determin the sell or return amount by taxgroup or currency, The report can be generated through Fiscal Memory Ecrebon.
    /// </summary>
    public void ProductGroupReport()
    {
        BmsSdkLib.ProductGroupReport();
    }

    /// <summary>
    /// This Method connects to the SD card reads and print all the transactions made by that specified Operator.
    /// </summary>
    public void OperatorReport()
    {
        BmsSdkLib.OperatorReport();
    }

    /// <summary>
    /// This Method prints all the receipt in a single Z-Report that can be searched in the EcrEBon.
    /// </summary>
    public void DailyReceiptReport()
    {
        BmsSdkLib.DailyReceiptReport();
    }

    /// <summary>
    /// This Method Resets the device by printing the Z-Report
    /// </summary>
    public void ZReport()
    {
        BmsSdkLib.ZReport();
    }

    /// <summary>
    /// This method prints the daily financial information and zeroes resettable counters for the day from the journal and DayReport, but no daily fiscal report is printed.
    /// </summary>
    public void XReport()
    {
        BmsSdkLib.XReport();

    }
    #endregion

    #region "Bank Functions"

    public string getDefaultBankTerminalId()
    {
        return BmsSdkLib.DefaultBankTerminalId;
    }

    public string getDefaultBankId()
    {
        return BmsSdkLib.DefaultBankId;
    }

    public string getDefaultBankName()
    {
        return BmsSdkLib.DefaultBankName;
    }

    /// <summary>
    /// Each bank becomes "Id,TerminalId,Name". Any failure, including a null list, returns null
    /// instead of an array.
    /// </summary>
    public object getBanksList()
    {
        try
        {
            List<string> response = new List<string>();
            foreach (Banks item in BmsSdkLib.BanksList)
            {
                response.Add(item.Id + "," + item.TerminalId + "," + item.Name);
            }

            return response.ToArray();
        }
        catch (Exception)
        {            
            return null;
        }        
    }

    /// <summary>
    /// Refreshes the static default bank and bank list from the device. The default name is then
    /// taken from the list entry whose Id matches the default id; if several match, the last one
    /// wins. Any failure returns false, and fields already written stay written.
    /// </summary>
    public bool readBankList()
    {
        try
        {
            BmsSdkLib.bank.getBankList(out BmsSdkLib.DefaultBankTerminalId, out BmsSdkLib.DefaultBankId, out BmsSdkLib.DefaultBankName, out BmsSdkLib.BanksList);

            foreach (Banks item in BmsSdkLib.BanksList)
            {                
                if (item.Id == BmsSdkLib.DefaultBankId)
                {
                    BmsSdkLib.DefaultBankName = item.Name;
                }
            }            

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    #endregion

    public void PrintDuplicate()
    {
        BmsSdkLib.PrintDuplicate();
    }

    public void HospitalCharge(string _PharmacyNum, float _PharmacyAmount)
    {
        if(lib.checkGMP3Coupling())
            BmsSdkLib.THospitalCharge(_PharmacyNum,(decimal)_PharmacyAmount);
        else
            throw new Exception("NotConnectedGMP3Coupling");
    }

    public void PrintText(string _txt,int _TextAlign)
    {
        BmsSdkLib.PrintText(_txt, _TextAlign);
    }

    public void PaperFeed()
    {
        BmsSdkLib.PaperFeed();
    }

    /// <summary>
    /// Only "Brown" is accepted; any other colour throws. The text ends with "@" followed by the
    /// caller's bitmap name, so the bitmap prints after the font samples.
    /// </summary>
    public void PrintRcp(String _Color,String _bmp)
    {
        string _text = "";

        switch (_Color) {
            case "Brown":                
                    _text = "@f2       QUICK BROWN FOX\r\n        \r\n" +
                    "@f2=f2=32=norm===================================\r\n" +
                    "@fw2=fw2=32=norm=b===============================\r\n" +
                    "@fh2=fh2=32=norm=h===============================\r\n" +
                    "\r\n@f3=f3=32=low====================================\r\n" +
                    "@fw3=fw3=32=low=b================================\r\n" +
                    "@fh3=fh3=32=low=h================================\r\n" +
                    "\r\n@f1=f1=48=small====================================\r\n" +
                    "@fw1=fw1=48=small=b================================\r\n" +
                    "@fh1=fh1=48=small=h================================\r\n" +
                    "\r\n@f4=f4=24=big====================================\r\n" +
                    "@fw4=fw4=24=big=b================================\r\n" +
                    "@fh4=fh4=24=big=h================================\r\n                \r\n" +
                    "@" + _bmp;
                break;
            default:
                    throw new Exception("Hatalı Renk Adı");
        }

        BmsSdkLib.PrintRcp(_text);

    }

    public void PrintBMP(String _image)
    {
        BmsSdkLib.PrintBMP(_image);
    }

    public void PrintLogo() {

        BmsSdkLib.PrintLogo();

    }

    public void LCD_ON() {

        BmsSdkLib.LCD_ON();

    }

    public void LCD_OFF()
    {

        BmsSdkLib.LCD_OFF();

    }

    public void LCD_CLEAR()
    {

        BmsSdkLib.LCD_CLEAR();

    }

    public void LCD_WRITE(string _text)
    {

        BmsSdkLib.LCD_WRITE(_text);

    }

    /// <summary>
    /// Banka Satış Call Request Metodu
    /// </summary>
    /// <returns></returns>
    public bool new_CreditCardRequest()
    {
        // Starts a new card request. Setting newValue to 100 and clearing every *_assign flag
        // means fields from an earlier request are not flagged as set, while their values stay in
        // the shared static request. MerchantPass, BankReferenceNo, SequenceNo and OnlyCreditCard
        // are not reset here, so their last values carry over.
        try {
            if (lib.checkGMP3Coupling())
            {
                Parameters.setCreditCardSaleRequest.newValue = 100;
                Parameters.setCreditCardSaleRequest.cardProcessType_assign = false;
                Parameters.setCreditCardSaleRequest.amount_assign = false;
                Parameters.setCreditCardSaleRequest.datetime_assign = false;
                Parameters.setCreditCardSaleRequest.eku_no_assign = false;
                Parameters.setCreditCardSaleRequest.flag_first_req_assign = false;
                Parameters.setCreditCardSaleRequest.flag_invoice_assign = false;
                Parameters.setCreditCardSaleRequest.invoice_no_assign = false;
                Parameters.setCreditCardSaleRequest.receipt_no_assign = false;
                Parameters.setCreditCardSaleRequest.z_no_assign = false;
                Parameters.setCreditCardSaleRequest.Installment_assign = false;
                Parameters.setCreditCardSaleRequest.LEN_assign = false;
                Parameters.setCreditCardSaleRequest.BankIDBankTermID_assign = false;
                Parameters.setCreditCardSaleRequest.discountAmount_assign = false;
                return true;
            }
            else
                throw new Exception("NotConnectedGMP3Coupling");
        } catch (Exception) {
            // A bare throw keeps the original stack trace of the not-coupled exception.
            throw;
        }        
    }

    public int set_CreditCardRequest_cardProcessType(int cardProcessType)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.cardProcessType = cardProcessType;
            Parameters.setCreditCardSaleRequest.cardProcessType_assign = true;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_OnlyCreditCard(bool OnlyCreditCard)
    {
        try
        {
            // Unlike the other setters, this one has no assign flag and does not change newValue,
            // so calling it alone still leaves processCreditCard returning 101.
            Parameters.setCreditCardSaleRequest.OnlyCreditCard = OnlyCreditCard;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_amount(float amount)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.amount = (decimal)amount;
            // Rounds to two decimals through a string round trip. The float is converted first, so
            // 12.345f becomes 12.35 or 12.34 depending on float error. Parsing uses the current
            // culture for both steps, so the round trip is consistent.
            Parameters.setCreditCardSaleRequest.amount = Decimal.Parse(Parameters.setCreditCardSaleRequest.amount.ToString("0.00"));
            Parameters.setCreditCardSaleRequest.amount_assign = true;
            // 102 marks that at least one field has been set since the request was reset, which is
            // what lets processCreditCard get past its 101 check.
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_datetime(DateTime datetime)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.datetime = datetime;
            Parameters.setCreditCardSaleRequest.datetime_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_eku_no(string eku_no)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.eku_no = eku_no;
            Parameters.setCreditCardSaleRequest.eku_no_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_flag_first_req(byte flag_first_req)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.flag_first_req = flag_first_req;
            Parameters.setCreditCardSaleRequest.flag_first_req_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_flag_invoice(byte flag_invoice)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.flag_invoice = flag_invoice;
            Parameters.setCreditCardSaleRequest.flag_invoice_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_invoice_no(string invoice_no)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.invoice_no = invoice_no;
            Parameters.setCreditCardSaleRequest.invoice_no_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_receipt_no(int receipt_no)
    {
        try
        {
            // A negative int wraps when cast to uint. For example, -1 becomes 4294967295 in an
            // unchecked context, so the cast does not throw and the catch is not reached for it.
            Parameters.setCreditCardSaleRequest.receipt_no = (uint)receipt_no;
            Parameters.setCreditCardSaleRequest.receipt_no_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_z_no(int z_no)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.z_no = (uint)z_no;
            Parameters.setCreditCardSaleRequest.z_no_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_Installment(int Installment)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.Installment = (uint)Installment;
            Parameters.setCreditCardSaleRequest.Installment_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_LEN(int LEN)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.LEN = (uint)LEN;
            Parameters.setCreditCardSaleRequest.LEN_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_BankIDBankTermID(string BankID, string BankTermID)
    {
        try
        {
            // Bank id and terminal id are joined with a colon, for example "12" and "T01" become
            // "12:T01".
            Parameters.setCreditCardSaleRequest.BankIDBankTermID = BankID + ":" + BankTermID;
            Parameters.setCreditCardSaleRequest.BankIDBankTermID_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_discountAmount(float discountAmount)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.discountAmount = (decimal)discountAmount;
            Parameters.setCreditCardSaleRequest.discountAmount = Decimal.Parse(Parameters.setCreditCardSaleRequest.discountAmount.ToString("0.00"));
            Parameters.setCreditCardSaleRequest.discountAmount_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_MerchantPass(string MerchantPass)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.MerchantPass = MerchantPass;
            Parameters.setCreditCardSaleRequest.MerchantPass_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_BankReferenceNo(string BankReferenceNo)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.BankReferenceNo = BankReferenceNo;
            Parameters.setCreditCardSaleRequest.BankReferenceNo_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }

    public int set_CreditCardRequest_SequenceNo(int SequenceNo)
    {
        try
        {
            Parameters.setCreditCardSaleRequest.SequenceNo = SequenceNo;
            Parameters.setCreditCardSaleRequest.SequenceNo_assign = true;
            Parameters.setCreditCardSaleRequest.newValue = 102;
            return 0;
        }
        catch (Exception)
        {
            return Parameters.returnCode.Error_General;
        }
    }


    /// <summary>
    /// Return codes set by this wrapper: 101 means new_CreditCardRequest was called but no setter
    /// has run since (newValue is still 100), and 103 means no card process type was set. Any
    /// exception is turned into -1, so SDK errors are never seen by the caller.
    /// </summary>
    public int processCreditCard()
    {
        try
        {
            if (Parameters.setCreditCardSaleRequest.newValue == 100)
                return 101;
            if (!Parameters.setCreditCardSaleRequest.cardProcessType_assign)
                return 103;

            return BmsSdkLib.processCreditCard();
        }
        catch (Exception )
        {
            return -1;
        }
    }

    /// <summary>
    /// Banka Carlculation giderlerinin fiş bastırma metodu
    /// </summary>
    /// <param name="ptype">1 : Müşteri Fişi, 2 : Iade Fişi, 3 : Gün Sonu, 4 : Islem Özeti</param>
    /// <param name="_eku_no">Son fis ekü numarası</param>
    /// <param name="_receipt_no">Son fis numarası</param>
    /// <returns></returns>
    public int printCreditCard(Int32 ptype, string _eku_no, Int32 _receipt_no)
    {
        try
        {
            return BmsSdkLib.printCreditCard(ptype, _eku_no, (uint)_receipt_no);
        }
        catch (Exception ex)
        {
            // throw ex resets the stack trace to this line. The same happens in every other
            // catch-and-rethrow in this class.
            throw ex;
        }
    }

    public int get_CreditCardResponse_batch_no()
    {
        return Parameters.CreditCardResponse.batch_no;        
    }

    public int get_CreditCardResponse_is_receipt()
    {
        return Parameters.CreditCardResponse.is_receipt;
    }

    public string get_CreditCardResponse_receipt_data()
    {
        return Parameters.CreditCardResponse.receipt_data;
    }

    public int get_CreditCardResponse_response_code()
    {
        return Parameters.CreditCardResponse.response_code;
    }

    public string get_CreditCardResponse_txn_no()
    {
        return Parameters.CreditCardResponse.txn_no;
    }

    public string get_CreditCardResponse_Pan()
    {
        return Parameters.CreditCardResponse.pan;
    }

    public string get_CreditCardResponse_BankID()
    {
        return Parameters.CreditCardResponse.bankID;
    }

    public bool get_CreditCardResponse_DiscountApplied()
    {
        return Parameters.CreditCardResponse.discountApplied;
    }

    public bool get_CreditCardResponse_IsOnline()
    {
        return Parameters.CreditCardResponse.IsOnline;
    }

    public int get_CreditCardResponse_SwipeMode()
    {
        return Parameters.CreditCardResponse.SwipeMode;
    }

    public string get_CreditCardResponse_BankRefNo()
    {
        return Parameters.CreditCardResponse.BankRefNo;
    }

    public int get_CreditCardResponse_Instalment()
    {
        return Parameters.CreditCardResponse.Instalment;
    }

    public int get_CreditCardResponse_SequenceNumber()
    {
        return Parameters.CreditCardResponse.SequenceNumber;
    }

    public string get_CreditCardResponse_ERROR()
    {
        return Parameters.CreditCardResponse.ERROR;
    }

    #region "Command Helper Methods"

    public string getCommandOutPutFieldName()
    {
        try
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("TAXnumber='<VATNo[15]> <;><reserve[1]><;>< MerchNo><;><TermNo>'");
            sb.Append("\n TaxRates='<xx.xx%[6]> <;> <xx.xx%[6]> <;> <xx.xx%[6]> <;> <xx.xx%[6]> <;> <xx.xx%[6]> <;> <xx.xx%[6]> <;> <xx.xx%[6]> <;> <xx.xx%[6]>'");
            sb.Append("\n FPR_Numbers='<FactNo[12]>'");
            sb.Append("\n PaymentType='<NoPayment[1]><;> <PaymentName[10]>'");
            sb.Append("\n Currency='<NoPayment[1]><;> < CurrCode[4]> <;> < CurrAbbr [3]> <;> < CurrSign[3]> <;> <CurrDirection>[1]><;> ExRate[10]'");
            sb.Append("\n Current Receipt='<ParOpenRec[1]> <;> {<NoSales[3]> <;> <SbtotTaxGr1[11]> <;> <SbtotTaxGr2[11]> <;> <SbtotTaxGr3[11]> <;> <SbtotTaxGr4[11]> <;> <SbtotTaxGr5[11]><;> <SbtotTaxGr6[11]><;> <SbtotTaxGr7[11]><;> <SbtotTaxGr8[11]><;> <ParForbVoid[1]> <;> <ParVATinRec[1]> <;> <ParDetRec[1]> <;> <ParInitPmnt[1]> <;> <ParFinPmnt[1]> <;> <ParPowDown[1]> <;> <ParInv[1]> <;><ChangeAmount[11]> <;> <ParChangeType[1]>}'");
            sb.Append("\n <AmntTaxGr1[11]> <;> <AmntTaxGr2[11]> <;> <AmntTaxGr3[11]> <;><AmntTaxGr4[11]> <;><AmntTaxGr5[11]> <;> <AmntTaxGr6[11]> <;> <AmntTaxGr7[11]> <;> <AmntTaxGr8[11]> <;> <SumTaxGr [11]> <;><VATsumGr1[11]> <;> < VATsumGr 2[11]> <;> < VATsumGr 3[11]> <;>< VATsumGr 4[11]> <;>< VATsumGr 5[11]> <;> <VATsumGr6[11]> <;> < VATsumGr 7[11]> <;> < VATsumGr 8[11]> <;> <VATsum [11]>");
            sb.Append("\n <’0’> <;> <AmntPmnt0[11]> <;> < AmntPmnt 1[11]> <;> < AmntPmnt 2[11]> <;> < AmntPmnt 3[11]> <;> < AmntPmnt 4[11]> <;>< AmntPmnt 5[11]> <;>< AmntPmnt 6[11]> <;>< AmntPmnt 7[11]> <;>< AmntPmnt 8[11]> <;>");
            
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// This method invokes SendCommnad but instead of invoking the prop, it reads from the saved serialization data form GetCommand
    /// </summary>
    /// <param name="_str">Input String ie: "<TAXnumber>"</param>
    /// <returns>Response read from the Command Path</returns>
    public string SendCommandGetString(string _str)
    {
        try
        {
            return BmsSdkLib.SendCommandGetString(_str);
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// This method is a one of the functions that uses the SentCommandGetString method to get the VATNumber, Fiscal Terminal Number, Bank Merchant
    /// Number.
    /// </summary>
    /// <returns>Response in the format <VATNo ' ' reserved '*' MerchNo '*' Terminal No"</returns>
    public string getCommandTAXnumber()
    {
        try
        {

            return BmsSdkLib.getCommandTAXnumber();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// This method is tax of the tax rates in the ECR, based on the ECR model, so every ECR will display different values
    /// </summary>
    /// <returns>"Format <xx.xx% each taxrate seperated by '*' with length 6</returns>
    public string getCommandTaxRates()
    {
        try
        {

            return BmsSdkLib.getCommandTaxRates();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// This method is tax of the tax rates in the ECR, based on the ECR model, so every ECR will display different values
    /// </summary>
    /// <returns> string format TAXNumber.TaxRates</returns>
    public string getCommandDecimalPoint()
    {
        try
        {

            return BmsSdkLib.getCommandDecimalPoint();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// The return format is <Factory_number>
    /// </summary>
    /// <returns></returns>
    public string getCommandFPR_Numbers()
    {
        try
        {

            return BmsSdkLib.getCommandFPR_Numbers();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// The Information Returned from the Payment types in theformat <NoPayment, PaymentName>
    /// </summary>
    /// <returns></returns>
    public string getCommandPaymentType() {
        try {

            return BmsSdkLib.getCommandPaymentType();
        }
        catch (Exception ex) {
            throw ex;
        }
    }

    /// <summary>
    /// The Information returned from the Payment type as string array
    /// </summary>
    /// <returns></returns>
    public string[] getCommandPaymentTypeArray() {
        try {

            return BmsSdkLib.getCommandPaymentTypeArray();
        }
        catch (Exception ex) {
            throw ex;
        }
    }

    /// <summary>
    /// Returns the Information about the currency in the format: NoCurrency.CurrencyCode.CurrencyAbbr.CurrencySign.CurrencyDirecrion.ExRate
    /// </summary>
    /// <returns></returns>
    public string getCommandCurrency() {
        try {

            return BmsSdkLib.getCommandCurrency();
        }
        catch (Exception ex) {
            throw ex;
        }
    }

    /// <summary>
    /// gets the information about the Specified open receipt, the format is ParOpenRec 0=sale 1=return '*'< NoSales * '*' {< SbtotTaxGr1 * '*' < SbtotTaxGr2 * '*' <SbtotTaxGr3 * '*' <SbtotTaxGr4 * '*' <SbtotTaxGr5 * '*'<SbtotTaxGr6 * '*' <SbtotTaxGr7 * '*' <SbtotTaxGr8 * '*' <ParForbVoid * '*' For Korea - 5 decimal digits '*' <ParVATinRec * '*' <ParDetRec * '*' <ParInitPmnt * '*' <ParFinPmnt * '*' <ParPowDown * '*' <ParInv> '*' <ChangeAmount '*' <ParChangeType} '*' <AmntTaxGr1 '*' <AmntTaxGr2 '*' <AmntTaxGr3 '*' <AmntTaxGr4 '*' <AmntTaxGr5 '*' <AmntTaxGr6 '*' <AmntTaxGr7 '*' <AmntTaxGr8 '*' <SumTaxGr* VATsumGr1 '*' < VATsumGr 2 '*' <VATsumGr 3 '*' < VATsumGr 4 '*' < VATsumGr 5 '*' < VATsumGr6 '*' < VATsumGr 7 '*' < VATsumGr 8 '*' <VATsum> '0' <'*' AmntPmnt0 '*' < AmntPmnt 1 '*' < AmntPmnt 2'*' < AmntPmnt 3 '*' < AmntPmnt 4 '*' < AmntPmnt 5'*' < AmntPmnt 6 '*' < AmntPmnt 7 '*' < AmntPmnt 8 '*'
    /// </summary>
    /// <returns></returns>
    public string getCommandCurrenctReceipt() {
        try {

            return BmsSdkLib.getCommandCurrenctReceipt();
        }
        catch (Exception ex) {
            throw ex;
        }
    }

    /// <summary>
    /// Format '<AmntTaxGr1>' '*' <AmntTaxGr2> '*' <AmntTaxGr3> '*'<AmntTaxGr4> '*'<AmntTaxGr5> '*' <AmntTaxGr6> '*' <AmntTaxGr7> '*' <AmntTaxGr8> '*' <SumTaxGr>'*' VATsumGr1 '*' < VATsumGr 2> '*' < VATsumGr 3> '*'< VATsumGr 4> '*'<
    /// </summary>
    /// <returns></returns>
    public string getCommandAmountsByTaxGroups() {
        try {

            return BmsSdkLib.getCommandAmountsByTaxGroups();
        }
        catch (Exception ex) {
            throw ex;
        }
    }

    /// <summary>
    /// The Format for the CashAmount 10 decimal digits for each amount '*' {<Amount1> '*' <Amount2> '*' <Amount3> '*' <Amount4> '*' <Amount5> '*' <Amount6> '*' <Amount7> '*' <Amount8>
    /// </summary>
    /// <returns></returns>
    public string getCommandAvailableAamountsOfVariousPayments() {
        try {

            return BmsSdkLib.getCommandAvailableAamountsOfVariousPayments();
        }
        catch (Exception ex) {
            throw ex;
        }
    }

    #endregion

    #region "Additional Helper Methods"

    /// <summary>
    /// This method is used to get the Receipt data and Z data from the Fiscal Device with the following information.
    /// Format : <Serial number of the last issued receipt>-< Number of Z-Report >-<EKU>
    /// </summary>
    /// <returns>Format : <Serial number of the last issued receipt>-< Number of Z-Report >-<EKU></returns>
    public string getFiscalInformation(out UInt32 rcp_num, out UInt32 z_num, out UInt32 eku_num) {
        string DateTimeLastFiscRec = "";
        // The date of the last fiscal receipt is fetched but dropped. The result looks like
        // "rcp-z-eku", for example "15-3-2", or is the SDK's error code as the overload below gives it.
        string returnValue = getFiscalInformation(out rcp_num, out z_num, out eku_num, out DateTimeLastFiscRec);
        if (returnValue.Contains("-")) returnValue = rcp_num.ToString() + "-" + z_num.ToString() + "-" + eku_num.ToString();
        return returnValue;
    }

    public string getFiscalInformation(out UInt32 rcp_num, out UInt32 z_num, out UInt32 eku_num,out string DateTimeLastFiscRec)
    {
        // A nonzero SDK result code is returned in place of the out values.
        int result = BmsSdkLib.getFiscalInformation(out rcp_num, out z_num, out eku_num, out DateTimeLastFiscRec); 
        if (result != 0) return result.ToString();
        return rcp_num.ToString() + "-" + z_num.ToString() + "-" + eku_num.ToString()+"-"+DateTimeLastFiscRec;
    }

    public string getFactoryNumber()
    {
        try
        {
            return BmsSdkLib.getFactoryNumber();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }


    public bool setResponceExceptionHandleGetLastError(bool _ResponceExceptionHandleGetLastError)
    {
        try
        {
            return BmsSdkLib.setResponceExceptionHandleGetLastError(_ResponceExceptionHandleGetLastError);
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Bu metot ile Desktop'da Bitmap oluşturup 
    /// ciahaza olusturulan bitmap'i gonderiyior.
    /// </summary>
    /// <param name="girisYili"></param>
    /// <param name="UrunGrubu"></param>
    /// <param name="urunNumarasi"></param>
    /// <param name="fileName"></param>
    /// <param name="targetDirectory"></param>
    /// <returns></returns>
    public System.Drawing.Bitmap createBarcode(string girisYili, string UrunGrubu, string urunNumarasi, string fileName, string targetDirectory)
    {
        try
        {            
            // The manufacturer code is girisYili followed by UrunGrubu, and the product code is
            // "00" followed by urunNumarasi. For example, "24", "1", "55" gives "241" and "0055".
            // The bitmap is sent to the device only when the 1bpp save succeeds, but it is
            // returned in either case.
            Ean13 ean13 = new Ean13();
            ean13.ManufacturerCode = girisYili + UrunGrubu;
            ean13.ProductCode = "00" + urunNumarasi;
            System.Drawing.Bitmap barcode = ean13.CreateBitmap();
            Image img = new Image();
            if (img.save1bpp(barcode, fileName))
                saveDevice(fileName, targetDirectory);

            return barcode;
        }
        catch (Exception ex)
        {
           throw ex;
        }
    }

    /// <summary>
    /// This method uses the OpenNetCf Dll to write the bmp to the Wince CE device, the Comunication has to be enabled to use the functionality
    /// </summary>
    /// <param name="fileToPushToDevice"></param>
    /// <param name="targetDirectory"></param>
    private void saveDevice_Old(string fileToPushToDevice, string targetDirectory)
    {
        try
        {
             // The passed file name is overwritten, so this always pushes the same fixed local
             // file.
             fileToPushToDevice = @"C:\Temp\barcode.bmp";

             OpenNETCF.Desktop.Communication.RAPI rapi = new OpenNETCF.Desktop.Communication.RAPI();
             // RAPI needs a device that is present and connected before it can copy. The copy
             // overwrites any existing file on the device.
             if(!rapi.DevicePresent){
                throw new Exception("Hiç Bir Cihaza bağlanılamadı.");
             }

             if(!rapi.Connected){
                rapi.Connect();
             }
             
            if (!File.Exists(fileToPushToDevice))
            {
                throw new FileNotFoundException(string.Format("Kaynak Dosya bulunamadı {0}", fileToPushToDevice));
            }

            rapi.CopyFileToDevice(fileToPushToDevice, Path.Combine(targetDirectory, Path.GetFileName(fileToPushToDevice)), true);

        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    private void saveDevice(string fileToPushToDevice, string targetDirectory)
    {
        try
        {
            
            byte[] binData;
            int length; int offset; int currLen;

            using (FileStream fs = new FileStream(fileToPushToDevice, FileMode.Open,
            FileAccess.Read, FileShare.Read))
            {
                offset = 0;
                length = (int)fs.Length;
                binData = new byte[length];

                // A FileStream Read may return fewer bytes than asked for, so this loop keeps
                // reading until the whole file is in the buffer. If the file shrinks while being
                // read, Read returns 0 and the loop never ends.
                while (length > 0)
                {
                    currLen = fs.Read(binData, offset, length);
                    offset += currLen; length -= currLen;
                }
            }

            // The device path is targetDirectory, then a backslash, then the file's name alone.
            string devicePath = targetDirectory +"\\"+ Path.GetFileName(fileToPushToDevice);     
            BmsSdkLib.fp.SendFile(devicePath, binData);

        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    #endregion

    public bool BankEndOfDay()
    {
        // Passes 10 to the SDK end-of-day call.
        return BmsSdkLib.BankEndOfDay(10);        
    }

    public decimal TSubtotal(bool _print,bool _display,decimal _aditionDiscount,bool _percent)
    {
        try
        {
            // A decimal subtotal is returned on success. When not coupled, the error code comes
            // back in the same decimal, so the caller cannot tell the two apart by type.
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.TSubtotal(_print, _display, _aditionDiscount, _percent);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public void TServiceCharge(string _name,char _vatRate, decimal _percents)
    {
        try
        {
            if (lib.checkGMP3Coupling())
                BmsSdkLib.TServiceCharge(_name, _vatRate, _percents);
            else
                throw new Exception("NotConnectedGMP3Coupling");
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public void TRAandPOamounts(decimal _amount, string _text)
    {
        try
        {
            if (lib.checkGMP3Coupling())
                BmsSdkLib.TRAandPOamounts(_amount, _text);
            else
                throw new Exception("NotConnectedGMP3Coupling");
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public void ExtendedDailyReport()
    {
        try
        {
            if (lib.checkGMP3Coupling())
                BmsSdkLib.ExtendedDailyReport();
            else
                throw new Exception("NotConnectedGMP3Coupling");
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public int voidLastPayment()
    {
        try
        {
            if (lib.checkGMP3Coupling())
            {
                return BmsSdkLib.voidLastPayment();
            }
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public string getReceiptAmountLimit()
    { 
        try{
            return BmsSdkLib.getReceiptAmountLimit();            
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Open a Safe box cash Drawer
    /// </summary>
    /// <returns>Error Code</returns>
    public int openingSafeBox()
    {
        try
        {
            if (lib.checkGMP3Coupling())
            {
                BmsSdkLib.openingSafeBox();
                return 0;
            }
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }


    /// <summary>
    /// Bu Method Fis basmak icin
    /// </summary>
    /// <param name="_startFiscalNo">Baslangic Fis Numarasi</param>
    /// <param name="_endFiscalNo">Bitis Fis Numarasi</param>
    /// <param name="_zno">Z Fis No (Opsiyonel)</param>
    /// <returns></returns>
    public int FiscalNumberPrinting(string _startFiscalNo, string _endFiscalNo, string _zno)
    {
        try
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.FiscalNumberPrinting(_startFiscalNo, _endFiscalNo,_zno);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public int openTickSale(decimal _amount, string _cliendID, char _tickType, string _name, string _address, DateTime _date, string _serialNum, bool _responsePrint)
    {
        try
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.openTickSale(_amount,_cliendID, _tickType, _name, _address,_date, _serialNum, _responsePrint);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public int closeNonFiscallReceipt(bool _isFoodOpen, bool _advanceOpen, bool _tickOpen, bool _chkResponsedPrint, bool _printCopy)
    {
        try
        {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.closeNonFiscallReceipt(_isFoodOpen, _advanceOpen, _tickOpen, _chkResponsedPrint, _printCopy);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
    
    public int doBillTransaction(
            int _BillCommissionType,
            float _BCommFiscValue,
            string _BillNumber,
            float _Amount,
            DateTime _BillDate,
            string _SubscriberNum,
            string _InstitutionName,
            int _VatGroup,
            string _CommissionName,
            bool _PosponedPrint,
            bool _isFiscal
        ) {
            if (lib.checkGMP3Coupling())
                return BmsSdkLib.doBillTransaction(_BillCommissionType, (decimal)_BCommFiscValue, _BillNumber, (decimal)_Amount, _BillDate, _SubscriberNum, _InstitutionName, _VatGroup, _CommissionName, _PosponedPrint, _isFiscal);
            else
                return Parameters.returnCode.Error_NotConnectCoupling;
        }

    public decimal str2dec(string s)
    {
        try
        {
            return BmsSdkLib.str2dec(s);
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public void setUseUniqueNum(bool _useUnuquNum)
    {
        BmsSdkLib.useUniqueNum = _useUnuquNum;
    }

    public Object GetLastBTrans()
    {
        try
        {
            return BTransLog.GetLast();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }

    public void voidBankTrans()
    {
        try
        {
            BmsSdkLib.voidBankTrans();
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
}

}
