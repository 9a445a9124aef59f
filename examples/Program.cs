// Plays the Delphi point-of-sale client's part: one cash sale through the COM facade.
using System;
using BmsDll4Delphi;

static class Program
{
    static void Main()
    {
        var ecr = new BmsDllForDelphi();
        Console.WriteLine("connect: " + ecr.connect());
        Console.WriteLine("setOperatorName: " + ecr.setOperatorName("AYSE"));
        Console.WriteLine("openReceipt: " + ecr.openReceipt(64, false));
        Console.WriteLine("SellItem: " + ecr.SellItem("EKMEK", "2", "AD", 7.5f, 2));
        Console.WriteLine("SellItem: " + ecr.SellItem("SUT", "1", "LT", 32.25f, 1));
        Console.WriteLine("TSubtotal: " + ecr.TSubtotal(true, false, 0, false));
        Console.WriteLine("payInCash: " + ecr.payInCash(50));
        Console.WriteLine("closeReceipt: " + ecr.closeReceipt());
        uint receipt, z, eku;
        Console.WriteLine("getFiscalInformation: " + ecr.getFiscalInformation(out receipt, out z, out eku));
        Console.WriteLine("getStatus: " + string.Join(" ", (string[])ecr.getStatus()));
        Console.WriteLine("disConnect: " + ecr.disConnect());
    }
}
