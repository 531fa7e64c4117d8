/*
 * Wraps FastReport to open an .frx template either for printing to a named printer or in the
 * interactive designer. Both methods load the file, set each dictionary entry as a report
 * parameter, register the DataSet and enable every data source, then print or open the designer.
 * Neither throws: any exception becomes a false flag with the exception's message, and the Report
 * is disposed in every case.
 */
using FastReport;
using FastReport.Data;
using FastReport.Utils;
using System;
using System.Collections.Generic;
using System.Data;

namespace ObviRix.Printer.Utils
{
    /// <summary>
    /// Holds no state; each call builds and disposes its own Report, so calls share nothing.
    /// </summary>
    public class PrintHelper
    {
        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="printerName">打印机</param>
        /// <param name="frxPath">模板文件路径</param>
        /// <param name="dicParam">模板参数</param>
        /// <param name="dsDataSource">模板数据数据集</param>
        /// <param name="printNum">打印次数</param>
        /// <returns>Item1:是否打印成功,Item2:消息</returns>
        public static Tuple<bool, string> Print(string printerName, string frxPath, Dictionary<string, object> dicParam, DataSet dsDataSource,int printNum=1)
        {
            bool bPrintRes = false;
            string strMsg = "";
            // Created before the try so the finally block can dispose it even when Load throws.
            Report reportPrint = new Report();
            try
            {
                //加载模板
                reportPrint.Load(frxPath);
                reportPrint.DoublePass=true;//解决二次打印的时候，出现分页情况导致条码打印2份
                //加载参数
                if (dicParam != null && dicParam.Count > 0)
                {
                    foreach (var item in dicParam)
                    {
                        reportPrint.SetParameterValue(item.Key, item.Value);
                    }
                }
                //加载数据源
                if (dsDataSource != null && dsDataSource.Tables.Count > 0)
                {
                    //注册数据
                    reportPrint.RegisterData(dsDataSource);
                    //生成数据源
                    foreach (DataSourceBase source in reportPrint.Dictionary.DataSources)
                    {
                        source.Enabled = true;
                    }
                }

                //这里进行设置属性
                //是否显示打印对话框
                reportPrint.PrintSettings.ShowDialog = false;
                //设置打印设备
                reportPrint.PrintSettings.Printer = printerName;
                //设置打印模式
                reportPrint.PrintSettings.PrintMode = PrintMode.Split;

                //隐藏进度条设置
                EnvironmentSettings environmentSettings = new EnvironmentSettings();
                environmentSettings.ReportSettings.ShowProgress = false;//隐藏

                //打印，可以设置打印多次
                for (int i = 0; i < printNum; i++)
                {
                    reportPrint.Print();
                }
                bPrintRes = true;
                strMsg = "打印成功";
            }
            catch (Exception ex)
            {
                bPrintRes = false;
                strMsg = ex.Message;
            }
            finally
            {
                reportPrint.Dispose();
            }
            return new Tuple<bool, string>(bPrintRes, strMsg);
        }
        /// <summary>
        /// 设计
        /// </summary>
        /// <param name="frxPath">模板文件路径</param>
        /// <param name="dicParam">模板参数</param>
        /// <param name="dsDataSource">模板数据数据集</param>
        /// <returns>Item1:是否设计成功,Item2:消息</returns>
        public static Tuple<bool, string> Design(string frxPath, Dictionary<string, object> dicParam, DataSet dsDataSource)
        {
            bool bDesignRes = false;
            string strMsg = "";
            Report reportDesign = new Report();
            try
            {
                //加载模板
                reportDesign.Load(frxPath);
                reportDesign.DoublePass = true;//解决二次打印的时候，出现分页情况导致条码打印2份
                //加载参数
                if (dicParam != null && dicParam.Count > 0)
                {
                    foreach (var item in dicParam)
                    {
                        reportDesign.SetParameterValue(item.Key, item.Value);
                    }
                }
                //加载数据源
                if (dsDataSource != null && dsDataSource.Tables.Count > 0)
                {
                    //注册数据
                    reportDesign.RegisterData(dsDataSource);
                    //生成数据源
                    foreach (DataSourceBase source in reportDesign.Dictionary.DataSources)
                    {
                        source.Enabled = true;
                    }
                }
                //设计
                reportDesign.Design();
                bDesignRes = true;
                strMsg = "设计器打开成功";
            }
            catch (Exception ex)
            {
                bDesignRes = false;
                strMsg = ex.Message;
            }
            finally
            {
                reportDesign.Dispose();
            }
            return new Tuple<bool, string>(bDesignRes, strMsg);
        }
    }
}
