/*
 * Exercises the bank side of the register facade through the connected ecr instance inherited from
 * RegisterTest. It covers reading the bank list, paying and closing a receipt by card, building
 * credit card requests field by field, incomplete and declined requests, voids and the bank end of
 * day. Results are checked through return codes, the response getters, the last logged bank
 * transaction and the accumulated printed text.
 */
using System;
using BmsSdkDLL;
using Serv;
using Xunit;

namespace BmsDll4Delphi.Tests
{
    public class BankTests : RegisterTest
    {
        /// <summary>
        /// Sets only the process type and amount on a new request and returns the processing code:
        /// 0 when approved, a decline code otherwise. The first assertion fails the test if no
        /// request can be created.
        /// </summary>
        int Card(int processType, float amount)
        {
            Assert.True(ecr.new_CreditCardRequest());
            ecr.set_CreditCardRequest_cardProcessType(processType);
            ecr.set_CreditCardRequest_amount(amount);
            return ecr.processCreditCard();
        }

        [Fact]
        public void TheBankListIsReadFromTheRegister()
        {
            Assert.True(ecr.readBankList());
            Assert.Equal("62", ecr.getDefaultBankId());
            Assert.Equal("T6200001", ecr.getDefaultBankTerminalId());
            Assert.Equal("GARANTI", ecr.getDefaultBankName());
            // Each entry joins bank id, terminal id and name with commas.
            Assert.Equal(new[] { "10,T1000001,ZIRAAT", "62,T6200001,GARANTI" }, (string[])ecr.getBanksList());
            ecr.disConnect();
            // Once disconnected, the same read returns false.
            Assert.False(ecr.readBankList());
        }

        [Fact]
        public void AReceiptIsPaidAndClosedByCard()
        {
            Sale();
            // Sale leaves 47.25 due. 20 is paid by card here, and closeFRwithBank settles the
            // remaining 27.25, which is the amount the last bank transaction records.
            Assert.Equal(0, ecr.payWithBankCard(20));
            Assert.Equal(0, ecr.closeFRwithBank());
            var last = (BTransLog)ecr.GetLastBTrans();
            Assert.Equal(27.25m, last.Amount);
            Assert.Equal(0, last.ResponseCode);
            Assert.Contains("KREDI KARTI                27.25", printed.ToString());
            Assert.Contains("FIS NO: 1", printed.ToString());
            // The bank menu appears as an LCD line in the printed output, so the display is
            // switched on first.
            ecr.LCD_ON();
            ecr.goToBankMenu();
            Assert.Contains("LCD| BANKA MENUSU", printed.ToString());
        }

        [Fact]
        public void ACardRequestIsAnsweredByTheBankApp()
        {
            Assert.True(ecr.new_CreditCardRequest());
            ecr.set_CreditCardRequest_cardProcessType(1);
            ecr.set_CreditCardRequest_amount(120);
            // Amount 120 minus discount 20 gives the 100.00 checked in the receipt data below.
            ecr.set_CreditCardRequest_discountAmount(20);
            ecr.set_CreditCardRequest_Installment(3);
            ecr.set_CreditCardRequest_BankIDBankTermID("10", "T1000001");
            ecr.set_CreditCardRequest_receipt_no(7);
            ecr.set_CreditCardRequest_eku_no("1");
            ecr.set_CreditCardRequest_SequenceNo(5);
            Assert.Equal(0, ecr.processCreditCard());
            Assert.Equal(0, ecr.get_CreditCardResponse_response_code());
            Assert.Equal("000001", ecr.get_CreditCardResponse_txn_no());
            Assert.Equal("10000001", ecr.get_CreditCardResponse_BankRefNo());
            Assert.Equal("10", ecr.get_CreditCardResponse_BankID());
            Assert.Equal(1, ecr.get_CreditCardResponse_batch_no());
            Assert.Equal(3, ecr.get_CreditCardResponse_Instalment());
            Assert.Equal(5, ecr.get_CreditCardResponse_SequenceNumber());
            Assert.True(ecr.get_CreditCardResponse_DiscountApplied());
            Assert.Contains("TUTAR                     100.00", ecr.get_CreditCardResponse_receipt_data());
            // Printing with type 1 succeeds, while the same receipt with type 2 fails with 257.
            Assert.Equal(0, ecr.printCreditCard(1, "1", 7));
            Assert.Contains("ZIRAAT  FT000001", printed.ToString());
            Assert.Equal(257, Code(() => ecr.printCreditCard(2, "1", 7)));
            // The void is logged as a transaction with process type 2. A second void finds nothing
            // and throws with the message checked.
            ecr.voidBankTrans();
            Assert.Equal(2, ((BTransLog)ecr.GetLastBTrans()).ProcessType);
            Assert.Equal("ISLEM BULUNAMADI", Assert.Throws<Exception>(() => ecr.voidBankTrans()).Message);
        }

        [Fact]
        public void IncompleteAndDeclinedRequests()
        {
            // A facade that never called connect throws instead of creating a request.
            Assert.Equal("NotConnectedGMP3Coupling", Assert.Throws<Exception>(() => new BmsDllForDelphi().new_CreditCardRequest()).Message);
            Assert.True(ecr.new_CreditCardRequest());
            // An empty request returns 101. With only the amount set it returns 103, so both
            // fields used by Card are needed before a request is processed.
            Assert.Equal(101, ecr.processCreditCard());
            ecr.set_CreditCardRequest_amount(10);
            Assert.Equal(103, ecr.processCreditCard());
            // 25000 is declined with 51, and both the error text and the logged response code
            // carry that decline.
            Assert.Equal(51, Card(1, 25000));
            Assert.Equal("LIMIT YETERSIZ", ecr.get_CreditCardResponse_ERROR());
            Assert.Equal(51, ((BTransLog)ecr.GetLastBTrans()).ResponseCode);
            Assert.Equal(12, Card(9, 10));
        }

        [Fact]
        public void BankEndOfDayClosesTheBatch()
        {
            // The 60 sale is voided below, so the end-of-day report lists one sale of 100.00 and
            // the type 3 transaction of 40.00 as IADE.
            Assert.Equal(0, Card(1, 100));
            Assert.Equal(0, Card(3, 40));
            Assert.Equal(0, Card(1, 60));
            ecr.voidBankTrans();
            Assert.True(ecr.BankEndOfDay());
            Assert.Contains("SATIS 1                   100.00", printed.ToString());
            Assert.Contains("IADE 1                     40.00", printed.ToString());
            // This transaction reports batch 2, after the earlier ones were in batch 1, so
            // BankEndOfDay closed that batch.
            Assert.Equal(0, Card(1, 10));
            Assert.Equal(2, ecr.get_CreditCardResponse_batch_no());
        }
    }
}
