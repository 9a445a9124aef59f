/*
 * Tests the register's reports, journal reprints, fiscal information, data-set strings, free-text
 * and bitmap printing, and customer display, all through the facade. Each test starts from the
 * freshly connected register that the base class builds, whose console output is captured in
 * printed. Most tests first ring up a sale and then compare either returned strings or the text
 * the register wrote.
 */
using System;
using Tremol;
using Xunit;

namespace BmsDll4Delphi.Tests
{
    public class ReportTests : RegisterTest
    {
        /// <summary>
        /// Completes one receipt for operator AYSE: Sale's 47.25, paid with 50 in cash, then
        /// closed. The reports below expect 47.25, not 50, as cash.
        /// </summary>
        void SoldAndPaid()
        {
            ecr.setOperatorName("AYSE");
            Sale();
            ecr.payInCash(50);
            ecr.closeReceipt();
        }

        /// <summary>
        /// Clearing the captured builder first means the returned text holds only what this one
        /// print wrote.
        /// </summary>
        string Report(Action print)
        {
            printed.GetStringBuilder().Clear();
            print();
            return printed.ToString();
        }

        [Fact]
        public void ReportsShowTheDaysSalesAndZClosesTheDay()
        {
            SoldAndPaid();
            string x = Report(ecr.XReport);
            // The 20% group's 32.25 includes 5.375 tax (32.25 / 1.2 = 26.875), which rounds to
            // 5.38. The 10% group's 15.00 includes 1.3636 tax, which rounds to 1.36.
            foreach (var line in new[] { "FIS SAYISI: 1", "NAKIT                      47.25", "%20 TOPLAM                 32.25",
                "%20 KDV                     5.38", "%10 TOPLAM                 15.00", "%10 KDV                     1.36", "KASA NAKIT                 47.25" })
                Assert.Contains(line, x);
            Assert.Contains("GRUP 2                     15.00", Report(ecr.ProductGroupReport));
            Assert.Contains("KASIYER AYSE               47.25", Report(ecr.OperatorReport));
            Assert.Contains("FIS 1 ", Report(ecr.DailyReceiptReport));
            string extended = Report(ecr.ExtendedDailyReport);
            Assert.Contains("GRUP 1                     32.25", extended);
            Assert.Contains("KASIYER AYSE", extended);
            // After the Z report, ZRepData still returns the closed day's cash.
            Assert.Contains("Z RAPORU", Report(ecr.ZReport));
            Assert.Contains("NAKIT                      47.25", ecr.ZRepData());
            // A second X report shows Z number 2 with no receipts and zero cash, so the Z report
            // reset the day's totals.
            x = Report(ecr.XReport);
            Assert.Contains("Z NO: 2  FIS SAYISI: 0", x);
            Assert.Contains("KASA NAKIT                  0.00", x);
        }

        [Fact]
        public void ReceiptsAreReprintedFromTheJournal()
        {
            SoldAndPaid();
            // A reprint from the journal returns 0 and prints a copy header. Any reprint argument
            // set other than this one throws code 257 below.
            Assert.Equal(0, ecr.FiscalNumberPrinting("1", "1", ""));
            Assert.Contains("*** EKU KOPYASI ***", printed.ToString());
            ecr.PrintDuplicate();
            Assert.Contains("*** DUPLICATE ***", printed.ToString());
            // getStatus returns a string array, and one element must equal both DuplicatePrinted
            // markers joined together.
            Assert.Contains("[DuplicatePrinted][DuplicatePrinted]", (string[])ecr.getStatus());
            Assert.Equal(257, Code(() => ecr.FiscalNumberPrinting("2", "5", "")));
            Assert.Equal(257, Code(() => ecr.FiscalNumberPrinting("1", "1", "2")));
        }

        [Fact]
        public void FiscalInformationComesFromTheRegister()
        {
            SoldAndPaid();
            uint receipt, z, eku;
            string time;
            // The returned string joins receipt, Z and journal numbers with the time using dashes.
            // The time starts with today's date in dd-MM-yyyy.
            string info = ecr.getFiscalInformation(out receipt, out z, out eku, out time);
            Assert.Equal("1-1-1-" + time, info);
            Assert.Equal(DateTime.Now.ToString("dd-MM-yyyy"), time.Substring(0, 10));
            Assert.Equal("FP0012345678", ecr.getFactoryNumber());
            Assert.Equal("5000.00", ecr.getReceiptAmountLimit());
        }

        [Fact]
        public void DataSetsComeInTheirDocumentedForms()
        {
            Sale();
            Assert.Equal("1234567890;0;000000012345;FT000001", ecr.SendCommandGetString("<TAXnumber>"));
            // The raw command separates fields with ';'. This getter joins the first two fields
            // with a space and the rest with '*'.
            Assert.Equal("1234567890 0*000000012345*FT000001", ecr.getCommandTAXnumber());
            Assert.StartsWith("20.00%*10.00%*1.00%*0.00%", ecr.getCommandTaxRates());
            Assert.Equal("2", ecr.getCommandDecimalPoint());
            Assert.Equal("FP0012345678", ecr.getCommandFPR_Numbers());
            Assert.Equal("0,NAKIT*1,KREDI KARTI*2,YEMEK KARTI*3,CEK", ecr.getCommandPaymentType());
            Assert.Equal("1,KREDI KARTI", ecr.getCommandPaymentTypeArray()[1]);
            Assert.Equal("4*0840*USD*$*1*34.50000", ecr.getCommandCurrency());
            Assert.StartsWith("0*2*32.25*15.00*0.00", ecr.getCommandCurrenctReceipt());
            // While the receipt is still open, the current-receipt data has 47 '*'-separated
            // fields.
            Assert.Equal(47, ecr.getCommandCurrenctReceipt().Split('*').Length);
            // There are eight group totals, then the 47.25 sum, then eight group taxes, then the
            // 6.74 tax total (5.38 + 1.36).
            Assert.Equal("32.25*15.00*0.00*0.00*0.00*0.00*0.00*0.00*47.25*5.38*1.36*0.00*0.00*0.00*0.00*0.00*0.00*6.74",
                ecr.getCommandAmountsByTaxGroups());
            Assert.Equal(257, Code(() => ecr.SendCommandGetString("<Nothing>")));
            // str2dec accepts either a comma or a dot as the decimal separator.
            Assert.Equal(12.5m, ecr.str2dec("12,5"));
            Assert.Equal(12.5m, ecr.str2dec("12.5"));
        }

        [Fact]
        public void FreeTextAndBitmapsArePrinted()
        {
            ecr.PrintText("ORTA", 1);
            ecr.PrintText("SAG", 2);
            ecr.PaperFeed();
            ecr.PrintLogo();
            // GetTempFileName creates its own file, so appending .bmp names a different path for
            // the barcode bitmap.
            string file = System.IO.Path.GetTempFileName() + ".bmp";
            ecr.createBarcode("24", "1", "55", file, "\\Flash");
            ecr.PrintRcp("Brown", System.IO.Path.GetFileName(file));
            string text = printed.ToString();
            // Alignment 1 centres the text and 2 right-aligns it. Carriage returns are stripped so
            // the "\n" line ends match.
            foreach (var line in new[] { "ECR|               ORTA\n", "ECR|                              SAG\n", "ECR| \n", "ORNEK MAGAZA",
                "ECR| <f2>       QUICK BROWN FOX", "ECR| <fh4>=fh4=24=big=h", "[BMP " + System.IO.Path.GetFileName(file) + " 300x120 1bpp]" })
                Assert.Contains(line, text.Replace("\r", ""));
            // An unknown colour name throws a plain Exception, not an FPException.
            Assert.Equal("Hatalı Renk Adı", Assert.Throws<Exception>(() => ecr.PrintRcp("Red", "x.bmp")).Message);
            Assert.Equal(257, Code(() => ecr.PrintBMP("none.bmp")));
        }

        [Fact]
        public void TheCustomerDisplayShowsWhatIsWrittenWhileItIsOn()
        {
            ecr.LCD_WRITE("GIZLI");
            ecr.LCD_ON();
            ecr.LCD_WRITE("HOSGELDINIZ");
            ecr.LCD_CLEAR();
            ecr.LCD_OFF();
            ecr.LCD_WRITE("KAPALIYKEN");
            // Text written before LCD_ON still appears, and a clear shows as an empty line. After
            // LCD_OFF only a <KAPALI> line is expected, and the later text does not appear.
            Assert.Equal("LCD| GIZLI\nLCD| HOSGELDINIZ\nLCD| \nLCD| <KAPALI>\n", printed.ToString().Replace("\r", ""));
        }
    }
}
