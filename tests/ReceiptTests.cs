/*
 * Exercises the core receipt flow of the register facade: version strings, coupling and
 * disconnection, a full sale with voids and mixed payments, the unique receipt number, status
 * strings and how device errors surface. Separate facade instances show that calls before connect
 * are refused. The flags set here switch errors between thrown exceptions, returned codes and
 * message boxes.
 */
using System;
using BmsSdkDLL;
using Tremol;
using Xunit;

namespace BmsDll4Delphi.Tests
{
    public class ReceiptTests : RegisterTest
    {
        [Fact]
        public void VersionsAndTheDemoSumAfterItsMessageBox()
        {
            Assert.Equal("CSharpDll v3.0.3.2", ecr.getDemoSDKVersionCSharp());
            Assert.Equal("BmsDll4Delphi v3.0.3.2", ecr.getDemoSDKVersionDelphi());
            Assert.Equal(BmsSdkLib.demoSDKVersion, ecr.getDemoSDKVersion());
            int sum = 0;
            // toplama shows one message box before returning its sum, so the call is wrapped to
            // close that box and count it.
            Assert.Equal(1, ClosingMessageBoxes(() => sum = ecr.toplama(2, 3)));
            Assert.Equal(5, sum);
        }

        [Fact]
        public void ConnectCouplesAndDisconnectUncouples()
        {
            var other = new BmsDllForDelphi();
            Assert.False(other.checkConnectGMP3Coupling());
            Assert.Equal(0, other.checkConnectGMP3CouplingStatus());
            other.connect();
            Assert.True(other.checkConnectGMP3Coupling());
            int id = other.checkConnectGMP3CouplingStatus();
            // A second facade joins the coupling already held by ecr and reports the same id.
            Assert.Equal(ecr.checkConnectGMP3CouplingStatus(), id);
            other.setgmp_force(true);
            other.connect();
            // With force set, connect creates a new coupling whose id differs.
            Assert.NotEqual(id, other.checkConnectGMP3CouplingStatus());
            other.disConnect();
            Assert.False(other.checkConnectGMP3Coupling());
            Assert.Equal(0, other.checkConnectGMP3CouplingStatus());
            other.setgmp(false);
            // After setgmp(false) the coupling check is true without calling connect.
            Assert.True(other.checkConnectGMP3Coupling());
        }

        [Fact]
        public void ASaleIsComputedPaidAndClosedByTheRegister()
        {
            ecr.setOperatorName("AYSE");
            Sale();
            Assert.Equal(0, ecr.SellDep(3, "KEK", 0, 0, 1));
            ecr.voidLast();
            // The SellDep line of KEK is voided, so the subtotal stays at the 47.25 from Sale.
            Assert.Equal(47.25m, ecr.TSubtotal(false, false, 0, false));
            Assert.Equal(0, ecr.payInOther(2, 10));
            // The first payment of 10 is voided. 20 in the other type and 30 in cash then cover
            // 47.25 and leave 2.75 change.
            Assert.Equal(0, ecr.voidLastPayment());
            Assert.Equal(0, ecr.payInOther(2, 20));
            Assert.Equal(0, ecr.payInCash(30));
            Assert.Equal(0, ecr.closeReceipt());
            uint receipt, z, eku;
            Assert.Equal("1-1-1", ecr.getFiscalInformation(out receipt, out z, out eku));
            string text = printed.ToString();
            foreach (var line in new[] { "KASIYER: AYSE", "KEK %1", "DUZELTME KEK", "IPTAL YEMEK KARTI", "PARA USTU                   2.75", "FIS NO: 1" })
                Assert.Contains(line, text);
            Assert.Equal(0, ecr.openReceipt(64, false));
            ecr.SellItem("SU", "1", "AD", 5, 1);
            // The cancelled receipt consumes no fiscal number, so the information still reads
            // 1-1-1.
            Assert.Equal(0, ecr.cancelFR());
            Assert.Equal("1-1-1", ecr.getFiscalInformation(out receipt, out z, out eku));
        }

        [Fact]
        public void AGeneratedUniqueNumberIsPrintedOnTheReceipt()
        {
            ecr.setUseUniqueNum(true);
            // GenerateNewUnqNum returns the number that is then printed on the next receipt's UNQ
            // NO line.
            Assert.Equal("FP001234567800010001", ecr.GenerateNewUnqNum());
            Sale();
            Assert.Contains("UNQ NO: FP001234567800010001", printed.ToString());
        }

        [Fact]
        public void StatusComesFromTheRegistersState()
        {
            Assert.DoesNotContain("[OpenFiscalReceipt][Mali Fis Açik]", (string[])ecr.getStatus());
            Sale();
            Assert.Contains("[OpenFiscalReceipt][Mali Fis Açik]", (string[])ecr.getStatus());
            Assert.Equal(0, ecr.getStatusLastException());
            ecr.disConnect();
            Assert.Equal(new[] { "[PORT_NOT_OPEN][PORT_NOT_OPEN]" }, (string[])ecr.getStatus());
            // The status falls back to the port-not-open entry, and the last exception code
            // becomes 271.
            Assert.Equal(271, ecr.getStatusLastException());
            BmsSdkLib.fp = new FP();
            ecr.setgmp(false);
            ecr.connect();
            Assert.Contains("[GMP3NeedsCoupling][GMP3 Eslestirilmesi yapilmali]", (string[])ecr.getStatus());
        }

        [Fact]
        public void ReceiptCallsBeforeConnectAreRefusedByTheFacade()
        {
            var other = new BmsDllForDelphi();
            // A facade that is not connected returns the not-coupled code from receipt calls
            // instead of reaching the device, except voidLast, which throws.
            Assert.Equal(Parameters.returnCode.Error_NotConnectCoupling, other.openReceipt(64, false));
            Assert.Equal(Parameters.returnCode.Error_NotConnectCoupling, other.SellItem("SU", "1", "AD", 5, 1));
            Assert.Equal("NotConnectedGMP3Coupling", Assert.Throws<Exception>(() => other.voidLast()).Message);
        }

        [Fact]
        public void DeviceErrorsAreThrownOrReturnedAndShown()
        {
            // By default a device error is thrown and read through Code. After the flag below,
            // SellItem returns the same code as its value.
            Assert.Equal(261, Code(() => ecr.SellItem("SU", "1", "AD", 5, 1)));
            ecr.setResponceExceptionHandleGetLastError(true);
            Assert.Equal(261m, ecr.SellItem("SU", "1", "AD", 5, 1));
            ecr.openReceipt(64, false);
            Assert.Equal(257m, ecr.SellItem("SU", "1", "AD", 0, 1));
            Assert.Equal(257, ecr.SellDep(9, "KEK", 0, 0, 1));
            // voidLastPayment with no payment returns 261 here instead of throwing.
            Assert.Equal(261, ecr.voidLastPayment());
            ecr.setShowErrorLogMessage(true);
            int code = 0;
            // With error log messages on, the failing payment shows one message box and still
            // returns 257.
            Assert.Equal(1, ClosingMessageBoxes(() => code = ecr.payInCash(-1)));
            Assert.Equal(257, code);
        }

        [Fact]
        public void AnUnpaidReceiptDoesNotCloseAndCardTypeIsRefusedAsOther()
        {
            Sale();
            // Payment type 1 is refused as a general error.
            Assert.Equal(Parameters.returnCode.Error_General, ecr.payInOther(1, 10));
            Assert.Equal(0, ecr.payInCash(40));
            Assert.Equal(261, Code(() => ecr.closeReceipt()));
            // Cash of 40 leaves 7.25 due, so the receipt will not close, and an 8 payment in the
            // other type fails with 257 while exactly 7.25 is accepted.
            Assert.Equal(257, Code(() => ecr.payInOther(2, 8)));
            Assert.Equal(0, ecr.payInOther(2, 7.25f));
            Assert.Equal(0, ecr.closeReceipt());
        }
    }
}
