/*
 * Checks the print helper's print, design and failure paths against the .frx templates copied
 * beside the test assembly. Each print check clears Printed.txt, runs one job and reads back
 * whatever that job appended, so the expected text covers exactly one run. Each result is compared
 * as a (success, message) tuple.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ObviRix.Printer.Utils;
using Xunit;

namespace ObviRix.Printer.Tests
{
    /// <summary>
    /// Calls PrintHelper as MainWindow does, on the templates shipped to the output folder; the
    /// FastReport stand-in prints into Printed.txt in the current folder.
    /// </summary>
    public class PrintHelperTests
    {
        private static string Template(string name)
        {
            // Uses the assembly's base folder rather than the current folder, because the
            // templates are shipped with the build output while Printed.txt is written relative to
            // the current folder.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintTemplate", name);
        }

        private static string PrintedAfter(Func<Tuple<bool, string>> job, out Tuple<bool, string> result)
        {
            // File.Delete does not throw when the file is absent. Deleting first is needed because
            // printing appends, so leftovers from an earlier test would otherwise end up in the
            // comparison.
            File.Delete("Printed.txt");
            result = job();
            // Returning null lets a caller tell apart a job that wrote nothing from one that wrote
            // an empty page.
            return File.Exists("Printed.txt") ? File.ReadAllText("Printed.txt") : null;
        }

        [Fact]
        public void BillPrintPrintsParametersAndRowsOncePerCopy()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object> { { "billNo", "2018111100002222" }, { "optorName", "管理员" } };
            DataTable dtDetail = new DataTable("dtDetail");
            foreach (string column in new[] { "GOODSCODE", "GOODSNAME", "GOODSPRICE", "GOODSCOUNT", "PAYSUM" })
            {
                dtDetail.Columns.Add(column);
            }
            dtDetail.Rows.Add("100001", "测试商品1", "10.00", "5", "50.00");
            dtDetail.Rows.Add("100010", "测试商品10", "10.00", "5", "50.00");
            DataSet ds = new DataSet();
            ds.Tables.Add(dtDetail);

            // With 2 as the last argument, the assertion below expects the same page to be written
            // twice in a row.
            string printed = PrintedAfter(() => PrintHelper.Print("TestPrinter", Template("BillTemp.frx"), dicParam, ds, 2), out Tuple<bool, string> result);

            Assert.Equal(Tuple.Create(true, "打印成功"), result);
            // Parameters come out in insertion order as name=value, followed by the table name in
            // brackets, its tab-separated rows and a closing blank line.
            string page = "Printer: TestPrinter" + Environment.NewLine
                + "Template: BillTemp.frx" + Environment.NewLine
                + "billNo=2018111100002222" + Environment.NewLine
                + "optorName=管理员" + Environment.NewLine
                + "[dtDetail]" + Environment.NewLine
                + "100001\t测试商品1\t10.00\t5\t50.00" + Environment.NewLine
                + "100010\t测试商品10\t10.00\t5\t50.00" + Environment.NewLine
                + Environment.NewLine;
            Assert.Equal(page + page, printed);
        }

        [Fact]
        public void TicketDesignOpensWithTheBarcodeImage()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>
            {
                { "ticketModelName", "XXX景点门票" }, { "ticketModelKind", "成人票" }, { "ticketModelPrice", "￥100" }, { "barcode", "ET2018000000000000001" }
            };
            DataTable dtBarcode = new DataTable("dtBarcode");
            dtBarcode.Columns.Add("barcode", typeof(byte[]));
            dtBarcode.Rows.Add(new byte[] { 0xFF, 0xD8, 0xFF });
            DataSet ds = new DataSet();
            ds.Tables.Add(dtBarcode);

            Assert.Equal(Tuple.Create(true, "设计器打开成功"), PrintHelper.Design(Template("TicketTemp.frx"), dicParam, ds));
        }

        [Fact]
        public void MissingTemplateGivesTheErrorAndPrintsNothing()
        {
            string missing = Template("NoSuchTemp.frx");

            // Null parameters and data are passed deliberately; the missing template must stop the
            // job before anything is written, so Printed.txt never appears.
            Assert.Null(PrintedAfter(() => PrintHelper.Print("TestPrinter", missing, null, null), out Tuple<bool, string> printResult));
            foreach (Tuple<bool, string> result in new[] { printResult, PrintHelper.Design(missing, null, null) })
            {
                Assert.False(result.Item1);
                // Both print and design must report failure with a message that names the missing
                // file.
                Assert.Contains("NoSuchTemp.frx", result.Item2);
            }
        }
    }
}
