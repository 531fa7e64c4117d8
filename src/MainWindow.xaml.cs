/*
 * Drives a small test window that prints or designs two report templates, a ticket and a bill,
 * through PrintHelper. On load it fills the two template path boxes with .frx files under the
 * application base directory and lists the installed printers in the combo box. Each design or
 * print button checks its inputs, builds sample parameters and a DataSet with CreateTicketData or
 * CreateBillData, and hands them with the template path to PrintHelper.Design or
 * PrintHelper.Print. A message box appears when either step reports failure. The ticket sample
 * also encodes a QR image, writes it to a BarCode folder under the current working directory, and
 * stores its JPEG bytes in a table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;
using ObviRix.Printer.Utils;
using ThoughtWorks.QRCode.Codec;

namespace ObviRix.Printer
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            this.InitializeComponent();
            // The handler fills controls that InitializeComponent has just created, so the default
            // paths and printer list appear once the window is loaded.
            this.Loaded += MainWindow_Loaded;
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Both paths are built from the application base directory, so they point beside the
            // executable however the program was started; the QR image file later goes under the
            // working directory instead.
            txtTicketTemp.Text = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "PrintTemplate", "TicketTemp.frx");
            txtBillTemp.Text = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "PrintTemplate", "BillTemp.frx");
            // Each item is an XElement with OPTIONNAME and OPTIONCODE children; the print handlers
            // read SelectedValue as a string, so the combo box's value path must pick out the
            // printer name.
            cbxPrinter.ItemsSource = GetLocalPrinters();
        }
        /// <summary>
        /// Only the template path is checked here, not the printer, since the designer does not
        /// print; any failure to load the file comes back through the message PrintHelper.Design
        /// returns.
        /// </summary>
        private void BtnTicketDesign_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtTicketTemp.Text))
            {
                MessageBox.Show("门票模板不能为空");
            }
            else
            {
                // Sample data is rebuilt on every click, so each click also writes a new QR image
                // file.
                Tuple<bool, Dictionary<string, object>, DataSet> tu= CreateTicketData();
                if (!tu.Item1)
                {
                    MessageBox.Show("模拟数据生成错误");
                }
                else
                {
                    Tuple<bool, string> tpReturn = PrintHelper.Design(txtTicketTemp.Text, tu.Item2, tu.Item3);
                    if (!tpReturn.Item1)
                    {
                        MessageBox.Show("打开设计器失败：" + tpReturn.Item2);
                    }
                }
            }
        }
        /// <summary>
        /// The printer is checked before the template, so when both are missing only the printer
        /// message is shown.
        /// </summary>
        private void BtnTicketPrint_Click(object sender, RoutedEventArgs e)
        {
            // SelectedValue is null when nothing is chosen, and its string form can be empty;
            // either case stops the print.
            if (cbxPrinter.SelectedValue == null || string.IsNullOrEmpty(cbxPrinter.SelectedValue.ToString()))
            {
                MessageBox.Show("请选择打印机");
            }
            else if (string.IsNullOrEmpty(txtTicketTemp.Text))
            {
                MessageBox.Show("门票模板不能为空");
            }
            else
            {
                Tuple<bool, Dictionary<string, object>, DataSet> tu = CreateTicketData();
                if (!tu.Item1)
                {
                    MessageBox.Show("模拟数据生成错误");
                }
                else
                {
                    // printNum is left at its default of 1, so one copy is sent per click.
                    Tuple<bool, string> tpReturn = PrintHelper.Print(cbxPrinter.SelectedValue.ToString(), txtTicketTemp.Text, tu.Item2, tu.Item3);
                    if (!tpReturn.Item1)
                    {
                        MessageBox.Show("打印失败：" + tpReturn.Item2);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the ticket designer, using the bill template and the table-based sample
        /// from CreateBillData.
        /// </summary>
        private void BtnBillDesign_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtBillTemp.Text))
            {
                MessageBox.Show("小票模板不能为空");
            }
            else
            {
                Tuple<bool, Dictionary<string, object>, DataSet> tu = CreateBillData();
                if (!tu.Item1)
                {
                    MessageBox.Show("模拟数据生成错误");
                }
                else
                {
                    Tuple<bool, string> tpReturn = PrintHelper.Design(txtBillTemp.Text, tu.Item2, tu.Item3);
                    if (!tpReturn.Item1)
                    {
                        MessageBox.Show("打开设计器失败：" + tpReturn.Item2);
                    }
                }
            }
        }
        /// <summary>
        /// Same checks and order as the ticket print handler, using the bill template path.
        /// </summary>
        private void BtnBillPrint_Click(object sender, RoutedEventArgs e)
        {
            if (cbxPrinter.SelectedValue == null || string.IsNullOrEmpty(cbxPrinter.SelectedValue.ToString()))
            {
                MessageBox.Show("请选择打印机");
            }
            else if (string.IsNullOrEmpty(txtBillTemp.Text))
            {
                MessageBox.Show("小票模板不能为空");
            }
            else
            {
                // CreateBillData always returns true, so for bills the error branch below is not
                // reached.
                Tuple<bool, Dictionary<string, object>, DataSet> tu = CreateBillData();
                if (!tu.Item1)
                {
                    MessageBox.Show("模拟数据生成错误");
                }
                else
                {
                    Tuple<bool, string> tpReturn = PrintHelper.Print(cbxPrinter.SelectedValue.ToString(), txtBillTemp.Text, tu.Item2, tu.Item3);
                    if (!tpReturn.Item1)
                    {
                        MessageBox.Show("打印失败：" + tpReturn.Item2);
                    }
                }
            }
        }
        #region 模拟门票数据
        /// <summary>
        /// Item1 is false when the QR image cannot be encoded or saved, so the click handlers show
        /// the error instead of the exception escaping them.
        /// </summary>
        private Tuple<bool, Dictionary<string, object>, DataSet> CreateTicketData()
        {
            // PrintHelper passes each key to the report as a parameter name, with its value
            // unchanged.
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam.Add("ticketModelName", "XXX景点门票");
            dicParam.Add("ticketModelKind", "成人票");
            dicParam.Add("ticketModelPrice", "￥100");
            dicParam.Add("barcode", "ET2018000000000000001");
            // The QR image travels as a byte[] column in table dtBarcode, so a template can bind a
            // picture to it; the table and column names are what the template sees.
            DataTable dtBarcode = new DataTable("dtBarcode");
            dtBarcode.Columns.Add("barcode", typeof(byte[]));
            DataSet ds = new DataSet();
            ds.Tables.Add(dtBarcode);
            // Byte mode, scale 4, symbol version 4, error correction M; a fixed version caps how
            // many bytes one symbol can hold.
            QRCodeEncoder qrEncoder = new QRCodeEncoder();
            qrEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            qrEncoder.QRCodeScale = 4;
            qrEncoder.QRCodeVersion = 4;
            qrEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
            try
            {
                // The image is disposed when this block ends, so both the file save and the byte
                // conversion must happen inside it.
                using (System.Drawing.Image imgBarcode = qrEncoder.Encode("ET2018000000000000001"))
                {
                    //图片保存到文件设置
                    if (!Directory.Exists(Path.Combine(Directory.GetCurrentDirectory(), "BarCode")))
                    {
                        Directory.CreateDirectory(Path.Combine(Directory.GetCurrentDirectory(), "BarCode"));
                    }
                    // The name is the local time to the millisecond, 17 digits plus .jpg, so
                    // successive clicks normally produce separate files.
                    string strImgName = DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";
                    string strImgPath = Path.Combine(Directory.GetCurrentDirectory(), "BarCode", strImgName);
                    //保存到文件
                    using (FileStream stream = new FileStream(strImgPath, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        imgBarcode.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    // The row is added only after the file write succeeds; an exception in either
                    // step drops to the catch and discards the whole result.
                    dtBarcode.Rows.Add(ImageToBytes(imgBarcode, System.Drawing.Imaging.ImageFormat.Jpeg));
                }
            }
            catch (Exception)
            {
                // Both data parts are null here; callers check Item1 before touching them.
                return new Tuple<bool, Dictionary<string, object>, DataSet>(false, null, null);
            }
            return new Tuple<bool, Dictionary<string, object>, DataSet>(true, dicParam, ds);
        }
        #endregion
        #region 模拟小票数据
        private Tuple<bool, Dictionary<string, object>, DataSet> CreateBillData()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            dicParam.Add("billNo","2018111100002222");
            dicParam.Add("optorName", "管理员");
            DataTable dtDetail = new DataTable("dtDetail");
            dtDetail.Columns.Add("GOODSCODE");
            dtDetail.Columns.Add("GOODSNAME");
            dtDetail.Columns.Add("GOODSPRICE");
            dtDetail.Columns.Add("GOODSCOUNT");
            dtDetail.Columns.Add("PAYSUM");
            // Ten rows, codes 100001 to 100010.
            for (int i = 1; i < 11; i++)
            {
                // Price, count and sum are fixed, with the sum equal to 10.00 times 5; the columns
                // were added without a type, so each value is stored as a string.
                dtDetail.Rows.Add((100000 + i).ToString(), "测试商品" + i, 10.00M, 5, 50.00M);
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(dtDetail);
            return new Tuple<bool, Dictionary<string, object>, DataSet>(true, dicParam, ds);
        }
        #endregion

        #region 获取打印机
        private List<XElement> GetLocalPrinters()
        {
            // An exception while enumerating printers is swallowed, so the list comes back empty
            // and printing then stops at the printer check.
            List<XElement> lstStd = new List<XElement>();

            try
            {
                foreach (String sPrinterItem in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                {
                    // Name and code hold the same trimmed printer name, so whichever child the
                    // combo box shows or uses as its value, the same name reaches
                    // PrintHelper.Print.
                    XElement xeRes = new XElement("Item",
                                        new XElement("OPTIONNAME", sPrinterItem.Trim()),
                                        new XElement("OPTIONCODE", sPrinterItem.Trim()));
                    if (!lstStd.Contains(xeRes)) lstStd.Add(xeRes);
                }
            }
            catch (Exception) { }
            return lstStd;
        }
        #endregion


        #region 将bitmap转 byte[]
        /// <summary>
        /// 将Bitmap转换成byte[]
        /// </summary>
        /// <param name="Image"></param>
        /// <param name="imageFormat"></param>
        /// <returns></returns>
        private static byte[] ImageToBytes(System.Drawing.Image Image, System.Drawing.Imaging.ImageFormat imageFormat)
        {
            // A null image yields null instead of throwing.
            if (Image == null)
            { return null; }
            byte[] data = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // A Bitmap copy is saved rather than the passed image, which stays with the caller
                // to dispose.
                using (Bitmap bitmap = new Bitmap(Image))
                {
                    bitmap.Save(memoryStream, imageFormat);
                    // Save leaves the position at the end of the stream; without resetting it the
                    // read would copy nothing and the array would stay all zeros.
                    memoryStream.Position = 0;
                    data = new byte[memoryStream.Length];
                    memoryStream.Read(data, 0, Convert.ToInt32(memoryStream.Length));
                    memoryStream.Flush();
                }
            }
            return data;
        }
        #endregion
    }

}
