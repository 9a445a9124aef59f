// STAND-IN for the Tremol fiscal-printer driver (Tremol.FP) and the fiscal register behind it, a
// device that can't be had here: a plain in-memory register. It keeps what a register keeps (the
// open receipt, the journal of closed receipts, receipt / Z / EKU numbers, its settings, the files
// sent to it, its display, its bank app's batch), writes what it prints to standard output as
// "ECR| ..." and what it displays as "LCD| ...", and refuses a command that its state does not allow
// with an FPException carrying the driver's error code (257 bad input, 261 wrong receipt state,
// 271 port not open). It has only the members that BmsSdkLib and the facade call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Tremol
{
    public class FPException : Exception
    {
        public readonly int Code;
        public FPException(int code, string message) : base(message) { Code = code; }
    }

    public class FP
    {
        public enum DepFreePrice { DepartmentPrice, FreePrice }

        public class Status
        {
            public bool AutoCut, AutoOpenCashDrawer, BusyUpdatingTheParameters, ClockFailure, CoupleError, DecimalPoint,
                DeletedWrongDocLogs, DeviceCoverOpen, DuplicatePrinted, EEPROM_Err, EventCoverOpened, Fiscalized,
                FiscalMemoryAlmostFull, FiscalMemoryError, FiscalMemoryFull, FiscalReceiptType2, FLASH_Err, FMProduced,
                GMP3NeedsCoupling, IncludeLogoInReceipt, IncorectClock, IncorectDate, MAINHashErr, NewCurrencyRates,
                NewMAINUpdate, NewPOSUpdate, NewProductGroups, NoCertificateLoaded, NoFiscalMemory, NoFMModule,
                NonZeroDailyReport, NoSdCard, NoSecurityIC, OpenFiscalReceipt, OpenNonFiscalReceipt, POSHashErr,
                PowerDownWhileFiscalReceiptOpen, PrinterBusy, PrinterLowVoltage, PrinterNoPaper, PrinterOverheat,
                PrinterOverheat1, PrinterPrinting, RAMError, ReadOnlyFiscalMemory, ReportsAccumulationOverflow,
                SDCardClosed, SdCardError_wrongSD, SdCardEventLogHashError, SDcardFull, SDcardNearFull, SDcardNEW,
                SDcardNotFormatted, SDcardUnMatched, SecurityICblocked, ServiceJumper, TamperOpen, Test,
                TransparentDisplay, ZRepUnsentBufOverflow;
        }

        /// <summary>A request to the bank app. ProcessType: 1 sale, 2 void, 3 refund.</summary>
        public class CardRequest
        {
            public int ProcessType, SequenceNo;
            public decimal Amount, DiscountAmount;
            public uint Installment, ReceiptNo;
            public string BankIDBankTermID, EkuNo, BankReferenceNo;
        }

        public class CardResponse
        {
            public int batch_no, is_receipt, response_code, SwipeMode, Instalment, SequenceNumber;
            public string receipt_data, txn_no, pan, bankID, BankRefNo, ERROR = "";
            public bool discountApplied, IsOnline;
        }

        class Line { public string Name, Group; public int Tax, Step; public decimal Amount; } // Step: the lines one command added share it

        class Doc
        {
            public char Kind; // F sale, I invoice, B bill, N non-fiscal bill, D food, A advance, T meal ticket, R cash in/out
            public bool Return, Deferred;
            public int No, Z;
            public DateTime Time;
            public string Operator;
            public readonly List<Line> Lines = new List<Line>();
            public readonly List<KeyValuePair<int, decimal>> Payments = new List<KeyValuePair<int, decimal>>();
            public readonly List<string> Text = new List<string>();
            public bool Fiscal => Kind != 'N' && Kind != 'R';
            public int Sign => Return ? -1 : 1;
            public decimal Total => Lines.Sum(l => l.Amount);
            public decimal Paid => Payments.Sum(p => p.Value);
            public decimal Change => Math.Max(0, Paid - Total);
            public decimal Tax(int g) => Lines.Where(l => l.Tax == g).Sum(l => l.Amount);
            public decimal PaidBy(int t) => Payments.Where(p => p.Key == t).Sum(p => p.Value) - (t == 0 ? Change : 0);
        }

        class Txn { public int No, Batch, Type; public decimal Amount; public uint ReceiptNo; public string EkuNo, Ref, Bank; public bool Voided; }

        // The register's settings.
        const string FactoryNumber = "FP0012345678", VatNumber = "1234567890", MerchantNumber = "000000012345",
            TerminalNumber = "FT000001", Eku = "1", DefaultBank = "62", CardPan = "454361******1234";
        const decimal ReceiptAmountLimit = 5000, CardLimit = 20000;
        static readonly string[] Logo = { "ORNEK MAGAZA", "MERKEZ MAH. 1. CAD. NO:1", "ISTANBUL", "VN: " + VatNumber };
        static readonly string[] PaymentNames = { "NAKIT", "KREDI KARTI", "YEMEK KARTI", "CEK" };
        static readonly decimal[] TaxRates = { 20, 10, 1, 0, 0, 0, 0, 0 };
        static readonly decimal[] DepartmentPrices = { 10, 20, 50, 100, 5, 5, 5, 5 };
        static readonly string[][] Banks = { new[] { "10", "T1000001", "ZIRAAT" }, new[] { "62", "T6200001", "GARANTI" } };
        static readonly Dictionary<char, string> Reports = new Dictionary<char, string> {
            { 'X', "X RAPORU" }, { 'Z', "Z RAPORU" }, { 'E', "GENISLETILMIS GUNLUK RAPOR" },
            { 'G', "URUN GRUBU RAPORU" }, { 'O', "KASIYER RAPORU" }, { 'R', "GUNLUK FIS RAPORU" } };

        bool open, displayOn, duplicate;
        int couplingId, pairings, lastError, z = 1, rcp, batch = 1, txnNo;
        string op = "", display = "", lastZ = "";
        Doc doc;
        readonly List<Doc> journal = new List<Doc>();
        readonly List<Txn> txns = new List<Txn>();
        readonly List<string> footers = new List<string>();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        static decimal Money(decimal v) => Math.Round(v, 2, MidpointRounding.AwayFromZero);
        static string F(decimal v) => v.ToString("0.00", CultureInfo.InvariantCulture);
        static string Row(string name, decimal v) => string.Format("{0,-22}{1,10}", name, F(v));
        static FPException Bad(string what) => new FPException(257, "BAD_INPUT_DATA: " + what);
        static FPException State(string what) => new FPException(261, "BAD_RECEIPT: " + what);
        /// <summary>A file's name on the register: the part of its path after the last '\', the register's separator.</summary>
        static string Key(string path) => path.Substring(path.LastIndexOf('\\') + 1).ToLowerInvariant();
        static decimal Vat(int g, decimal amount) => g == 0 ? 0 : Money(amount * TaxRates[g - 1] / (100 + TaxRates[g - 1]));

        /// <summary>Runs a command: refused with 271 while the port is closed; LastError is 0 after success.</summary>
        T Cmd<T>(Func<T> command)
        {
            try
            {
                if (!open) throw new FPException(271, "PORT_NOT_OPEN");
                T result = command();
                lastError = 0;
                return result;
            }
            catch (FPException ex) { lastError = ex.Code; throw; }
        }

        void Cmd(Action command) => Cmd(() => { command(); return 0; });

        /// <summary>Prints past the open receipt, as reprints, copies and the drawer do.</summary>
        static void Out(IEnumerable<string> lines)
        {
            foreach (var s in lines) Console.WriteLine("ECR| " + s);
        }

        void Print(string s)
        {
            doc?.Text.Add(s);
            if (doc == null || !doc.Deferred) Out(new[] { s });
        }

        void Print(string name, decimal v) => Print(Row(name, v));

        void Show(string s)
        {
            display = s;
            if (displayOn) Console.WriteLine("LCD| " + s);
        }

        Doc Current(string kinds = null)
        {
            if (doc == null || kinds != null && kinds.IndexOf(doc.Kind) < 0) throw State("no such receipt is open");
            return doc;
        }

        IEnumerable<Doc> Day(bool fiscal) => journal.Where(d => d.Z == z && (d.Fiscal || !fiscal));
        decimal Drawer(int type) => Day(false).Sum(d => d.Sign * d.PaidBy(type));

        public int LastError => lastError;

        public void Open() { open = true; lastError = 0; }

        public void Close() => open = false;

        /// <summary>GMP3 coupling with the POS: keeps the coupling it has unless a new one is forced.</summary>
        public int Couple(bool force) => Cmd(() => force || couplingId == 0 ? couplingId = 1000 + ++pairings : couplingId);

        public Status GetStatus() => Cmd(() => new Status
        {
            Fiscalized = true,
            OpenFiscalReceipt = doc != null && doc.Fiscal,
            OpenNonFiscalReceipt = doc != null && !doc.Fiscal,
            NonZeroDailyReport = Day(true).Any(),
            GMP3NeedsCoupling = couplingId == 0,
            DuplicatePrinted = duplicate
        });

        public void SetOperator(string name) => Cmd(() =>
        {
            if (doc != null) throw State("a receipt is open");
            op = name ?? "";
        });

        /// <summary>Opens a receipt of the given kind; sale type 0 makes it a return.</summary>
        public void OpenReceipt(char kind, int saleType, bool deferred, string unq, params string[] header) => Cmd(() =>
        {
            if (doc != null) throw State("a receipt is open");
            if (unq != null && unq.Length > 25) throw Bad("unique number longer than 25");
            doc = new Doc { Kind = kind, Return = saleType == 0, Deferred = deferred, Operator = op };
            foreach (var s in Logo.Concat(header)) Print(s);
            if (doc.Return) Print("IADE");
            if (!string.IsNullOrEmpty(unq)) Print("UNQ NO: " + unq);
            if (op != "") Print("KASIYER: " + op);
            duplicate = false;
        });

        /// <summary>Sells into a product group "1".."8", which is also its tax group; "0" is outside VAT.</summary>
        public decimal Sell(string name, string group, string measure, decimal price, decimal quantity) => Cmd(() =>
        {
            var d = Current();
            int g;
            if (!int.TryParse(group, out g) || g < 0 || g > 8 || price <= 0 || quantity <= 0 || string.IsNullOrEmpty(name))
                throw Bad("sale");
            if (d.Payments.Count > 0) throw State("payment has started");
            decimal amount = Money(price * quantity);
            if (d.Kind != 'I' && d.Total + amount > ReceiptAmountLimit) throw Bad("over the receipt amount limit");
            d.Lines.Add(new Line { Name = name, Group = group, Tax = g, Step = d.Lines.Count, Amount = amount });
            if (quantity != 1) Print(quantity.ToString("0.###", CultureInfo.InvariantCulture) + " " + measure + " X " + F(price));
            Print(g == 0 ? name : name + " %" + TaxRates[g - 1].ToString("0"), amount);
            return amount;
        });

        public decimal SellDepartment(int department, string name, decimal price, DepFreePrice free, decimal quantity) => Cmd(() =>
        {
            if (department < 1 || department > 8) throw Bad("department");
            return Sell(name, department.ToString(), "AD", free == DepFreePrice.FreePrice ? price : DepartmentPrices[department - 1], quantity);
        });

        public void VoidLast() => Cmd(() =>
        {
            var d = Current();
            if (d.Lines.Count == 0 || d.Payments.Count > 0) throw State("nothing to void");
            var l = d.Lines.Last();
            decimal undone = d.Lines.Where(x => x.Step == l.Step).Sum(x => x.Amount);
            d.Lines.RemoveAll(x => x.Step == l.Step);
            Print("DUZELTME " + l.Name, -undone);
        });

        /// <summary>Kinds 0, 1, 4, 5 act on the subtotal, 2 and 3 on the last sale; even kinds discount, odd ones add.</summary>
        public decimal Adjust(int kind, string name, decimal value, bool percent) => Cmd(() =>
        {
            var d = Current();
            if (d.Lines.Count == 0 || d.Payments.Count > 0) throw State("no sale to adjust");
            if (kind < 0 || kind > 5 || value <= 0) throw Bad("discount or addition");
            var lines = kind == 2 || kind == 3 ? new List<Line> { d.Lines.Last(l => l.Group != "") } : d.Lines.ToList();
            decimal basis = lines.Sum(l => l.Amount);
            decimal amount = Money(percent ? basis * value / 100 : value) * (kind % 2 == 0 ? -1 : 1);
            if (basis + amount < 0) throw Bad("discount larger than the amount");
            // Spread over the tax groups of the lines it acts on; the last group takes the rounding.
            var groups = lines.GroupBy(l => l.Tax).Select(g => new { g.Key, Sum = g.Sum(l => l.Amount) }).Where(g => g.Sum != 0).ToList();
            decimal left = amount;
            int step = d.Lines.Count;
            foreach (var g in groups)
            {
                decimal share = g == groups.Last() ? left : Money(amount * g.Sum / basis);
                left -= share;
                d.Lines.Add(new Line { Name = name, Group = "", Tax = g.Key, Step = step, Amount = share });
            }
            Print(name, amount);
            return amount;
        });

        public decimal Subtotal(bool print, bool show) => Cmd(() =>
        {
            decimal total = Current().Total;
            if (print) Print("ARA TOPLAM", total);
            if (show) Show("ARA TOPLAM " + F(total));
            return total;
        });

        public decimal Due() => Cmd(() =>
        {
            var d = Current();
            return Math.Max(0, d.Total - d.Paid);
        });

        public void Pay(int type, decimal amount) => Cmd(() =>
        {
            var d = Current();
            if (type < 0 || type >= PaymentNames.Length || amount <= 0) throw Bad("payment");
            if (d.Lines.Count == 0 || d.Paid >= d.Total) throw State("nothing is due");
            if (type != 0 && amount > d.Total - d.Paid) throw Bad("only cash gives change");
            d.Payments.Add(new KeyValuePair<int, decimal>(type, amount));
            Print(PaymentNames[type], amount);
        });

        public void VoidLastPayment() => Cmd(() =>
        {
            var d = Current();
            if (d.Payments.Count == 0) throw State("no payment to void");
            var p = d.Payments.Last();
            d.Payments.RemoveAt(d.Payments.Count - 1);
            Print("IPTAL " + PaymentNames[p.Key], -p.Value);
        });

        /// <summary>Closes the open receipt when it is one of the given kinds and fully paid.</summary>
        public void CloseReceipt(string kinds, bool copy) => Cmd(() =>
        {
            var d = Current(kinds);
            if (d.Lines.Count == 0 || d.Paid < d.Total) throw State("the receipt is not paid");
            Print("TOPLAM", d.Total);
            if (d.Change > 0) Print("PARA USTU", d.Change);
            if (d.Kind == 'D') foreach (var s in footers) Print(s);
            d.Time = DateTime.Now;
            d.Z = z;
            if (d.Fiscal) Print("FIS NO: " + (d.No = ++rcp) + "  Z NO: " + z + "  EKU NO: " + Eku);
            Print(d.Time.ToString("dd-MM-yyyy HH:mm") + (d.Fiscal ? "  MF " + FactoryNumber : ""));
            journal.Add(d);
            doc = null;
            if (d.Deferred) Out(d.Text);
            if (copy) Out(new[] { "*** KOPYA ***" }.Concat(d.Text));
        });

        public void CancelReceipt() => Cmd(() =>
        {
            Current();
            doc = null;
            Out(new[] { "*** FIS IPTAL ***" });
        });

        /// <summary>Cash received on account (amount above 0) or paid out (below 0).</summary>
        public void CashInOut(decimal amount, string text) => Cmd(() =>
        {
            if (doc != null) throw State("a receipt is open");
            if (amount == 0 || -amount > Drawer(0)) throw Bad("amount");
            doc = new Doc { Kind = 'R', Operator = op };
            doc.Lines.Add(new Line { Name = text, Group = "", Amount = amount });
            doc.Payments.Add(new KeyValuePair<int, decimal>(0, amount));
            Print(amount > 0 ? "KASAYA GIRIS" : "KASADAN CIKIS");
            Print(text, amount);
            CloseReceipt("R", false);
        });

        public void OpenDrawer() => Cmd(() => Out(new[] { "[CEKMECE ACILDI]" }));

        /// <summary>Font "0" empties the food footer buffer; any other adds a footer line.</summary>
        public void FoodFooter(string font, string style, string text) => Cmd(() =>
        {
            if (font == "0") footers.Clear();
            else if (text == null || text.Length > 120) throw Bad("footer text");
            else footers.Add(text);
        });

        public void PrintLine(string text, int align, string font) => Cmd(() =>
        {
            if (align < 0 || align > 2) throw Bad("alignment");
            text = text ?? "";
            Print((font == "" ? "" : "<" + font + ">") + (align == 0 ? text : text.PadLeft(align == 1 ? (32 + text.Length) / 2 : 32)));
        });

        public void SendFile(string path, byte[] data) => Cmd(() => { files[Key(path)] = data; });

        public void PrintBitmap(string name) => Cmd(() =>
        {
            byte[] b;
            if (!files.TryGetValue(Key(name), out b) || b.Length < 30 || b[0] != 'B' || b[1] != 'M') throw Bad("no such bitmap");
            Print(string.Format("[BMP {0} {1}x{2} {3}bpp]", name, BitConverter.ToInt32(b, 18), BitConverter.ToInt32(b, 22), BitConverter.ToInt16(b, 28)));
        });

        public void PrintLogo() => Cmd(() => { foreach (var s in Logo) Print(s); });

        public void DisplayOn(bool on) => Cmd(() =>
        {
            displayOn = on;
            Console.WriteLine("LCD| " + (on ? display : "<KAPALI>"));
        });

        public void DisplayText(string text) => Cmd(() =>
        {
            if (text == null || text.Length > 40) throw Bad("display text");
            Show(text);
        });

        public void GetFiscalInfo(out uint receipt, out uint zNumber, out uint eku, out string lastFiscalTime)
        {
            Cmd(() => 0);
            receipt = (uint)rcp;
            zNumber = (uint)z;
            eku = uint.Parse(Eku);
            lastFiscalTime = journal.LastOrDefault(d => d.Fiscal)?.Time.ToString("dd-MM-yyyy HH:mm") ?? "";
        }

        /// <summary>Reprints the journal's fiscal receipts from..to of Z number zNumber ("" for this day).</summary>
        public void Reprint(string zNumber, string from, string to, bool asDuplicate) => Cmd(() =>
        {
            int zz = z, a, b;
            if (zNumber != "" && !int.TryParse(zNumber, out zz) || !int.TryParse(from, out a) || !int.TryParse(to, out b)) throw Bad("number");
            var docs = journal.Where(d => d.Fiscal && d.Z == zz && d.No >= a && d.No <= b).ToList();
            if (docs.Count == 0) throw Bad("not in the journal");
            foreach (var d in docs) Out(new[] { asDuplicate ? "*** DUPLICATE ***" : "*** EKU KOPYASI ***" }.Concat(d.Text));
            duplicate |= asDuplicate;
        });

        /// <summary>X: the day's figures; Z: the same, then the day closes; E: extended; G: product groups; O: operators; R: receipts.</summary>
        public void Report(char type) => Cmd(() =>
        {
            if (!Reports.ContainsKey(type)) throw Bad("report type");
            if (doc != null) throw State("a receipt is open");
            var fis = Day(true).ToList();
            var text = new List<string> { Reports[type], "Z NO: " + z + "  FIS SAYISI: " + fis.Count };
            if ("XZE".IndexOf(type) >= 0)
            {
                for (int t = 0; t < PaymentNames.Length; t++) text.Add(Row(PaymentNames[t], fis.Sum(d => d.Sign * d.PaidBy(t))));
                for (int g = 0; g <= 8; g++)
                {
                    decimal sum = fis.Sum(d => d.Sign * d.Tax(g));
                    if (sum == 0) continue;
                    text.Add(Row(g == 0 ? "KDV DISI" : "%" + TaxRates[g - 1].ToString("0") + " TOPLAM", sum));
                    if (g > 0) text.Add(Row("%" + TaxRates[g - 1].ToString("0") + " KDV", Vat(g, sum)));
                }
                text.Add(Row("GENEL TOPLAM", fis.Sum(d => d.Sign * d.Total)));
                text.Add(Row("KASA NAKIT", Drawer(0)));
            }
            if ("EG".IndexOf(type) >= 0)
                foreach (var g in fis.SelectMany(d => d.Lines.Where(l => l.Group != "").Select(l => new { l.Group, V = d.Sign * l.Amount })).GroupBy(l => l.Group).OrderBy(g => g.Key))
                    text.Add(Row("GRUP " + g.Key, g.Sum(l => l.V)));
            if ("EO".IndexOf(type) >= 0)
                foreach (var g in fis.GroupBy(d => d.Operator).OrderBy(g => g.Key))
                    text.Add(Row("KASIYER " + g.Key, g.Sum(d => d.Sign * d.Total)));
            if (type == 'R')
                foreach (var d in fis) text.Add(Row("FIS " + d.No + " " + d.Time.ToString("HH:mm"), d.Sign * d.Total));
            text.Add(DateTime.Now.ToString("dd-MM-yyyy HH:mm"));
            text.ForEach(Print);
            if (type == 'Z')
            {
                lastZ = string.Join("\n", text);
                z++;
                rcp = 0;
            }
        });

        /// <summary>Data sets, as named in BmsDllForDelphi.getCommandOutPutFieldName, and a few more.</summary>
        public string[] ReadData(string name) => Cmd(() =>
        {
            switch (name)
            {
                case "TAXnumber": return new[] { VatNumber, "0", MerchantNumber, TerminalNumber };
                case "TaxRates": return TaxRates.Select(r => F(r) + "%").ToArray();
                case "DecimalPoint": return new[] { "2" };
                case "FPR_Numbers": return new[] { FactoryNumber };
                case "PaymentType": return PaymentNames.SelectMany((n, i) => new[] { i.ToString(), n }).ToArray();
                case "Currency": return new[] { "4", "0840", "USD", "$", "1", "34.50000" };
                case "AvailableAmounts": return Enumerable.Range(0, 9).Select(t => F(Drawer(t))).ToArray();
                case "ReceiptAmountLimit": return new[] { F(ReceiptAmountLimit) };
                case "Banks": return new[] { DefaultBank }.Concat(Banks.SelectMany(b => b)).ToArray();
                case "LastZReport": return new[] { lastZ };
                case "CurrentReceipt":
                    var d = Current();
                    var groups = Enumerable.Range(1, 8).Select(d.Tax).ToList();
                    var vat = Enumerable.Range(1, 8).Select(g => Vat(g, d.Tax(g))).ToList();
                    string started = d.Payments.Count > 0 ? "1" : "0";
                    return new[] { d.Return ? "1" : "0", d.Lines.Count.ToString() }.Concat(groups.Select(F))
                        .Concat(new[] { started, "1", "1", started, d.Paid >= d.Total ? "1" : "0", "0", d.Kind == 'I' ? "1" : "0", F(d.Change), "0" })
                        .Concat(groups.Select(F)).Concat(new[] { F(groups.Sum()) }).Concat(vat.Select(F)).Concat(new[] { F(vat.Sum()), "0" })
                        .Concat(Enumerable.Range(0, 9).Select(t => F(d.Payments.Where(p => p.Key == t).Sum(p => p.Value)))).ToArray();
                default: throw Bad("unknown data set " + name);
            }
        });

        // The bank app.

        public void BankMenu() => Cmd(() => Show("BANKA MENUSU"));

        /// <summary>Sale (1) or refund (3) of an amount, or void (2) of the batch's last transaction or the one with BankReferenceNo.</summary>
        public CardResponse ProcessCard(CardRequest q) => Cmd(() =>
        {
            var r = new CardResponse { batch_no = batch, SequenceNumber = q.SequenceNo, Instalment = (int)q.Installment, IsOnline = true, SwipeMode = 1, pan = CardPan };
            var bank = Banks.FirstOrDefault(b => q.BankIDBankTermID == null ? b[0] == DefaultBank : q.BankIDBankTermID == b[0] + ":" + b[1]);
            var t = new Txn { No = txnNo + 1, Batch = batch, Type = q.ProcessType, Amount = q.Amount - q.DiscountAmount, ReceiptNo = q.ReceiptNo, EkuNo = q.EkuNo };
            if (bank == null) { r.response_code = 58; r.ERROR = "BANKA TANIMSIZ"; }
            else if (q.ProcessType == 2)
            {
                var old = txns.LastOrDefault(x => x.Batch == batch && !x.Voided && x.Type != 2 && (q.BankReferenceNo == null || x.Ref == q.BankReferenceNo));
                if (old == null) { r.response_code = 25; r.ERROR = "ISLEM BULUNAMADI"; }
                else { old.Voided = true; t.Amount = old.Amount; }
            }
            else if (q.ProcessType != 1 && q.ProcessType != 3) { r.response_code = 12; r.ERROR = "GECERSIZ ISLEM"; }
            else if (t.Amount <= 0) { r.response_code = 13; r.ERROR = "GECERSIZ TUTAR"; }
            else if (q.ProcessType == 1 && t.Amount > CardLimit) { r.response_code = 51; r.ERROR = "LIMIT YETERSIZ"; }
            if (r.response_code != 0) return r;
            txnNo++;
            t.Bank = bank[2];
            t.Ref = bank[0] + t.No.ToString("D6");
            txns.Add(t);
            r.bankID = bank[0];
            r.txn_no = t.No.ToString("D6");
            r.BankRefNo = t.Ref;
            r.discountApplied = q.DiscountAmount > 0;
            r.is_receipt = 1;
            r.receipt_data = string.Join("\n", Slip(t));
            return r;
        });

        string[] Slip(Txn t) => new[] { t.Bank + "  " + TerminalNumber, new[] { "", "SATIS", "IPTAL", "IADE" }[t.Type], CardPan,
            Row("TUTAR", t.Amount), "ONAY NO: " + t.Ref + "  BATCH: " + t.Batch };

        /// <summary>Pays by card in the open receipt: the bank app is asked, and an approved amount is paid as type 1.</summary>
        public CardResponse PayByCard(decimal amount) => Cmd(() =>
        {
            var d = Current();
            if (d.Lines.Count == 0 || amount <= 0 || amount > d.Total - d.Paid) throw Bad("card payment");
            var r = ProcessCard(new CardRequest { ProcessType = 1, Amount = amount, ReceiptNo = (uint)rcp + 1, EkuNo = Eku });
            if (r.response_code == 0) Pay(1, amount);
            return r;
        });

        /// <summary>Slip types: 1 customer slip, 2 refund slip, 3 end of day totals, 4 the batch's transactions.</summary>
        public void PrintSlip(int type, string ekuNo, uint receiptNo) => Cmd(() =>
        {
            if (type == 3) BatchTotals().ForEach(Print);
            else if (type == 4) txns.Where(t => t.Batch == batch).SelectMany(Slip).ToList().ForEach(Print);
            else
            {
                var t = txns.LastOrDefault(x => (type == 1 && x.Type == 1 || type == 2 && x.Type == 3) && x.ReceiptNo == receiptNo && x.EkuNo == ekuNo);
                if (t == null) throw Bad("no such slip");
                Slip(t).ToList().ForEach(Print);
            }
        });

        List<string> BatchTotals()
        {
            var live = txns.Where(t => t.Batch == batch && !t.Voided && t.Type != 2).ToList();
            return new List<string> { "BANKA GUN SONU  BATCH: " + batch,
                Row("SATIS " + live.Count(t => t.Type == 1), live.Where(t => t.Type == 1).Sum(t => t.Amount)),
                Row("IADE " + live.Count(t => t.Type == 3), live.Where(t => t.Type == 3).Sum(t => t.Amount)) };
        }

        public void BankEndOfDay() => Cmd(() =>
        {
            BatchTotals().ForEach(Print);
            batch++;
        });
    }
}
