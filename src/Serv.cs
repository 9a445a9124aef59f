using System;
using System.Collections.Generic;
using System.Linq;
using BmsSdkDLL;
using Tremol;

namespace Serv
{
    public class Banks
    {
        public string Id, TerminalId, Name;
    }

    public class Bank
    {
        /// <summary>Reads the register's bank list and its default bank.</summary>
        public void getBankList(out string terminalId, out string bankId, out string bankName, out List<Banks> banks)
        {
            var d = BmsSdkLib.fp.ReadData("Banks");
            banks = new List<Banks>();
            for (int i = 1; i + 2 < d.Length; i += 3)
                banks.Add(new Banks { Id = d[i], TerminalId = d[i + 1], Name = d[i + 2] });
            bankId = d[0];
            var defaultBank = banks.Find(b => b.Id == d[0]);
            terminalId = defaultBank?.TerminalId;
            bankName = defaultBank?.Name;
        }
    }

    /// <summary>The bank transactions that the SDK made, oldest first.</summary>
    public class BTransLog
    {
        static readonly List<BTransLog> log = new List<BTransLog>();

        public DateTime Time;
        public int ProcessType, ResponseCode;
        public decimal Amount;
        public string TxnNo, BankRefNo, Error;

        /// <summary>Logs the bank app's answer and returns its response code.</summary>
        public static int Add(int processType, decimal amount, FP.CardResponse r)
        {
            log.Add(new BTransLog { Time = DateTime.Now, ProcessType = processType, Amount = amount, ResponseCode = r.response_code,
                TxnNo = r.txn_no, BankRefNo = r.BankRefNo, Error = r.ERROR });
            return r.response_code;
        }

        public static BTransLog GetLast() => log.LastOrDefault();
    }
}
