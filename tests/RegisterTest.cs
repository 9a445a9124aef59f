using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BmsSdkDLL;
using Tremol;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BmsDll4Delphi.Tests
{
    /// <summary>Each test gets a new register, connected through a new facade, and reads what it printed.</summary>
    public abstract class RegisterTest
    {
        protected readonly BmsDllForDelphi ecr = new BmsDllForDelphi();
        protected readonly StringWriter printed = new StringWriter();

        protected RegisterTest()
        {
            BmsSdkLib.fp = new FP();
            BmsSdkLib.useUniqueNum = false;
            BmsSdkLib.showErrorLogMessage = false;
            ecr.setResponceExceptionHandleGetLastError(false);
            Console.SetOut(printed);
            ecr.connect();
        }

        /// <summary>Opens a sale receipt: 2 x 7.50 in group 2 (10%) and 32.25 in group 1 (20%), 47.25 in all.</summary>
        protected void Sale()
        {
            Assert.Equal(0, ecr.openReceipt(64, false));
            Assert.Equal(15m, ecr.SellItem("EKMEK", "2", "AD", 7.5f, 2));
            Assert.Equal(32.25m, ecr.SellItem("SUT", "1", "LT", 32.25f, 1));
        }

        protected static int Code(Action call) => Assert.Throws<FPException>(call).Code;

        /// <summary>Runs a call that shows modal message boxes, closing each with a Windows Forms timer; returns how many it closed.</summary>
        protected static int ClosingMessageBoxes(Action call)
        {
            int closed = 0;
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().ToList()) { f.Close(); closed++; } };
                timer.Start();
                call();
            }
            return closed;
        }
    }
}
