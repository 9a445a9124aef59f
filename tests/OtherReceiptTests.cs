/*
 * Exercises receipt kinds other than a plain sale: food, advance, meal ticket, bill and invoice
 * receipts. It also covers discounts, additions, service and hospital charges, and cash moved in
 * and out of the drawer. Each test opens the receipt through the inherited ecr, pays, closes and
 * then looks for expected lines in the printed text. Failures are read as codes through Code.
 */
using System;
using Xunit;

namespace BmsDll4Delphi.Tests
{
    public class OtherReceiptTests : RegisterTest
    {
        [Fact]
        public void AFoodReceiptEndsWithTheBufferedFooters()
        {
            // The footer is buffered before the receipt is opened and is printed only when the
            // receipt closes, just after the total.
            Assert.Equal(0, ecr.sendBufferFoodFooters("1", "01000000", "AFIYET OLSUN"));
            Assert.Equal(0, ecr.OpenFoodReceipt(64, false, ""));
            ecr.SellItem("HAMBURGER", "2", "AD", 120, 1);
            ecr.payInCash(120);
            // Closing with these flags fails with 261 and leaves the receipt open. The next close
            // with different flags succeeds.
            Assert.Equal(261, Code(() => ecr.closeNonFiscallReceipt(false, true, true, false, false)));
            Assert.Equal(0, ecr.closeNonFiscallReceipt(true, false, false, false, false));
            Assert.Matches("TOPLAM +120.00\\s+ECR\\| AFIYET OLSUN\\s+ECR\\| FIS NO: 1", printed.ToString());
            // Sending option 0 with empty texts clears the buffer, so the second receipt prints no
            // footer and AFIYET appears only once.
            Assert.Equal(0, ecr.sendBufferFoodFooters("0", "", ""));
            ecr.OpenFoodReceipt(0, false, "");
            ecr.SellItem("HAMBURGER", "2", "AD", 120, 1);
            ecr.payInCash(120);
            ecr.closeNonFiscallReceipt(true, false, false, false, false);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(printed.ToString(), "AFIYET"));
            Assert.Contains("IADE", printed.ToString());
        }

        [Fact]
        public void AnAdvanceReceiptCarriesTheClientAndTheAmount()
        {
            // Everything is paid in cash, so the amount is fully covered before the non-fiscal
            // close.
            Assert.Equal(0, ecr.AdvanceReceipt(100, "12345678901", 0, "ALI VELI", "ANKARA", false));
            ecr.payInCash(100);
            Assert.Equal(0, ecr.closeNonFiscallReceipt(false, true, false, false, true));
            string text = printed.ToString();
            foreach (var line in new[] { "AVANS FISI", "MUSTERI NO (0): 12345678901", "ALI VELI", "ANKARA", "AVANS                     100.00", "*** KOPYA ***" })
                Assert.Contains(line, text);
        }

        [Fact]
        public void AMealTicketSaleIsPrintedWhenClosed()
        {
            Assert.Equal(0, ecr.openTickSale(250, "999", 'S', "FIRMA", "IZMIR", new DateTime(2026, 12, 1), "SN-7", true));
            // Opening a ticket sale prints nothing yet. All of its lines appear only after the
            // close.
            Assert.DoesNotContain("YEMEK CEKI SATISI", printed.ToString());
            ecr.payInCash(250);
            Assert.Equal(0, ecr.closeNonFiscallReceipt(false, false, true, true, false));
            foreach (var line in new[] { "YEMEK CEKI SATISI", "TIP: S", "SERI NO: SN-7", "TARIH: 01.12.2026", "YEMEK CEKI                250.00" })
                Assert.Contains(line, printed.ToString());
        }

        [Fact]
        public void BillsAreCollectedOnFiscalAndNonFiscalReceipts()
        {
            var date = new DateTime(2026, 11, 30);
            Assert.Equal(0, ecr.BillReceipt(0, 2, "E-101", 300, date, "555", "ELEKTRIK AS", 0, "", false, true));
            Assert.Equal(0, ecr.doBillTransaction(2, 1.5f, "S-7", 80, date, "777", "SU IDARESI", 1, "HIZMET BEDELI", false, true));
            // 383.5 is the sum of the two amounts, 300 and 80, plus the 2 and 1.5 passed just
            // after each call's first argument.
            Assert.Equal(383.5m, ecr.TSubtotal(false, false, 0, false));
            ecr.payInCash(383.5f);
            Assert.Equal(0, ecr.closeReceipt());
            Assert.Equal(0, ecr.BillReceipt(false, false));
            ecr.doBillTransaction(1, 0, "G-9", 60, date, "888", "DOGALGAZ", 0, "", false, false);
            ecr.payInCash(60);
            // A bill receipt opened with BillReceipt(false, false) will not close through
            // closeReceipt and needs closeNFR.
            Assert.Equal(261, Code(() => ecr.closeReceipt()));
            Assert.Equal(0, ecr.closeNFR());
            uint receipt, z, eku;
            // The fiscal information still reads 1-1-1 after both bill receipts.
            Assert.Equal("1-1-1", ecr.getFiscalInformation(out receipt, out z, out eku));
            foreach (var line in new[] { "ELEKTRIK AS", "ABONE NO: 555  30.11.2026", "FATURA E-101", "KOMISYON %20", "HIZMET BEDELI %10", "G-9" })
                Assert.Contains(line, printed.ToString());
        }

        [Fact]
        public void AnInvoiceReceiptCarriesTheInvoicesData()
        {
            Assert.Equal(0, ecr.openInvoice(new DateTime(2026, 12, 13), "1234567890", "A-1", 0, 0, 0));
            ecr.SellItem("MASA", "1", "AD", 6000, 1);
            ecr.payInCash(6000);
            Assert.Equal(0, ecr.closeReceipt());
            // MASA %20 is the sold item followed by its tax rate.
            foreach (var line in new[] { "FATURA NO: A-1", "TARIH: 13.12.2026", "VKN: 1234567890", "MASA %20" })
                Assert.Contains(line, printed.ToString());
        }

        [Fact]
        public void DiscountsAdditionsAndChargesChangeWhatIsDue()
        {
            Sale();
            ecr.DiscountAddition(4, "INDIRIM", 50, true, false);
            // voidLast removes the 50 discount, so the subtotal returns to the 47.25 left by Sale.
            ecr.voidLast();
            Assert.Equal(47.25m, ecr.TSubtotal(false, false, 0, false));
            // With the percentage flag, 20 on 47.25 gives -9.45. Without it, 5 is taken off as a
            // fixed -5.
            Assert.Equal(-9.45m, ecr.DiscountAddition(4, "INDIRIM", 20, true, false));
            Assert.Equal(6.45m, ecr.DiscountAddition(3, "ARTIRIM", 20, true, false));
            Assert.Equal(-5m, ecr.DiscountAddition(0, "KUPON", 5, false, false));
            // 47.25 - 9.45 + 6.45 - 5 = 39.25.
            Assert.Equal(39.25m, ecr.TSubtotal(false, false, 0, false));
            ecr.TServiceCharge("SERVIS", 'B', 10);
            ecr.HospitalCharge("ECZ-1", 2.5f);
            // The service charge of 10% on 39.25 is 3.925, printed as 3.93. Adding the 2.5
            // hospital charge gives 45.68.
            Assert.Equal(45.68m, ecr.TSubtotal(true, false, 0, false));
            // Passing -5 as the third argument gives 5 less than the 45.68 above.
            Assert.Equal(40.68m, ecr.TSubtotal(false, false, -5, false));
            Assert.Contains("SERVIS %10                  3.93", printed.ToString());
        }

        [Fact]
        public void ADiscountNeedsASaleAndMayNotExceedIt()
        {
            Assert.Equal(0, ecr.openReceipt(64, false));
            // Any discount before an item is sold fails with 261.
            Assert.Equal(261, Code(() => ecr.DiscountAddition(4, "INDIRIM", 1, false, false)));
            ecr.SellItem("SU", "1", "AD", 5, 1);
            // A fixed discount of 6 on a sale of 5 fails with 257, and so does the subtotal call
            // with -101.
            Assert.Equal(257, Code(() => ecr.DiscountAddition(4, "INDIRIM", 6, false, false)));
            Assert.Equal(257, Code(() => ecr.TSubtotal(false, false, -101, true)));
        }

        [Fact]
        public void CashInAndOutMoveTheDrawer()
        {
            ecr.TRAandPOamounts(100, "BANKADAN");
            ecr.TRAandPOamounts(-30, "KIRA");
            // 100 in and 30 out leave 70.00 available, so taking out 71 fails with 257.
            Assert.StartsWith("70.00*0.00", ecr.getCommandAvailableAamountsOfVariousPayments());
            Assert.Equal(257, Code(() => ecr.TRAandPOamounts(-71, "KIRA")));
            Assert.Equal(0, ecr.openingSafeBox());
            Assert.Contains("KASADAN CIKIS", printed.ToString());
            Assert.Contains("[CEKMECE ACILDI]", printed.ToString());
        }
    }
}
