// Stand-in for the FastReport report engine, its designer and the printer, which no registry here
// serves and which are not rebuilt: only what src/Utils/PrintHelper.cs uses. No layout is rendered;
// Print() writes one page of plain text to Printed.txt in the current folder instead of printing,
// and Design() stands in for the designer window, which cannot open here.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FastReport.Data;

namespace FastReport
{
    public enum PrintMode { Split }

    public class PrintSettings
    {
        public bool ShowDialog { get; set; }

        public string Printer { get; set; }

        public PrintMode PrintMode { get; set; }
    }

    public class Report : IDisposable
    {
        private string fileName;
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        public bool DoublePass { get; set; }

        public Data.Dictionary Dictionary { get; } = new Data.Dictionary();

        public PrintSettings PrintSettings { get; } = new PrintSettings();

        /// <summary>
        /// Reads the .frx template as XML, so a missing or broken file throws; the report's
        /// parameters become those the template declares, without values.
        /// </summary>
        public void Load(string fileName)
        {
            XDocument frx = XDocument.Load(fileName);
            this.fileName = fileName;
            parameters = frx.Root.Elements("Dictionary").Elements("Parameter")
                .ToDictionary(p => (string)p.Attribute("Name"), p => (object)null);
        }

        public void SetParameterValue(string complexName, object value)
        {
            parameters[complexName] = value;
        }

        /// <summary>One data source per table, named after the table and not yet enabled.</summary>
        public void RegisterData(DataSet data)
        {
            foreach (DataTable table in data.Tables)
            {
                Dictionary.DataSources.Add(new DataSourceBase(table));
            }
        }

        /// <summary>
        /// Appends one page to Printed.txt: the printer, the template's file name, each parameter
        /// as name=value and the rows of each enabled data source, a byte[] cell by its length.
        /// </summary>
        public void Print()
        {
            StringBuilder page = new StringBuilder();
            page.AppendLine("Printer: " + PrintSettings.Printer);
            page.AppendLine("Template: " + Path.GetFileName(fileName));
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                page.AppendLine(parameter.Key + "=" + parameter.Value);
            }
            foreach (DataSourceBase source in Dictionary.DataSources.Where(s => s.Enabled))
            {
                page.AppendLine("[" + source.Name + "]");
                foreach (DataRow row in source.Table.Rows)
                {
                    page.AppendLine(string.Join("\t", row.ItemArray.Select(cell => cell is byte[] bytes ? "byte[" + bytes.Length + "]" : Convert.ToString(cell))));
                }
            }
            page.AppendLine();
            File.AppendAllText("Printed.txt", page.ToString());
        }

        /// <summary>The designer window cannot open here: nothing is opened.</summary>
        public void Design()
        {
        }

        /// <summary>Nothing is held that needs releasing.</summary>
        public void Dispose()
        {
        }
    }
}

namespace FastReport.Data
{
    public class Dictionary
    {
        public List<DataSourceBase> DataSources { get; } = new List<DataSourceBase>();
    }

    public class DataSourceBase
    {
        public DataSourceBase(DataTable table)
        {
            Table = table;
        }

        public string Name => Table.TableName;

        public DataTable Table { get; }

        public bool Enabled { get; set; }
    }
}

namespace FastReport.Utils
{
    public class EnvironmentSettings
    {
        public ReportSettings ReportSettings { get; } = new ReportSettings();
    }

    public class ReportSettings
    {
        /// <summary>No progress window is shown here either way.</summary>
        public bool ShowProgress { get; set; } = true;
    }
}
