/*
 * Checks that createBarcode returns an EAN-13 bitmap and writes it as a 1-bit BMP, and that
 * PrintBMP sends that file to the register by name or fails when the file was never written.
 */
using System.IO;
using Xunit;
using ZXing;

namespace BmsDll4Delphi.Tests
{
    public class BarcodeTests : RegisterTest
    {
        [Fact]
        public void ABarcodeIsSavedAsA1BitBmpAndSentToTheRegister()
        {
            string file = Path.Combine(Path.GetTempPath(), "barcode-test.bmp");
            var bitmap = ecr.createBarcode("24", "1", "55", file, "\\Flash");
            Assert.Equal("0000241000555", new BarcodeReader { Options = { PossibleFormats = new[] { BarcodeFormat.EAN_13 } } }.Decode(bitmap).Text);
            byte[] bmp = File.ReadAllBytes(file);
            // Byte 28 of a BMP file is the low byte of the info header's bits-per-pixel field, so
            // 1 means a monochrome image.
            Assert.Equal(1, bmp[28]);
            ecr.PrintBMP("barcode-test.bmp");
            Assert.Contains("[BMP barcode-test.bmp 300x120 1bpp]", printed.ToString());
        }

        [Fact]
        public void ABarcodeThatCannotBeSavedIsNotSent()
        {
            string file = Path.Combine(Path.GetTempPath(), "no-such-dir", "unsaved.bmp");
            // A bitmap is still returned when the path cannot be written. No file appears, and
            // printing it by name fails with 257.
            Assert.NotNull(ecr.createBarcode("24", "1", "56", file, "\\Flash"));
            Assert.False(File.Exists(file));
            Assert.Equal(257, Code(() => ecr.PrintBMP("unsaved.bmp")));
        }
    }
}
