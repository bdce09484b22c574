// Stand-in for the vendor's report renderer (DevExpress.XtraReports.UI): a report is not rendered
// here; it keeps its data source, filter and controls, saves and loads them as a plain XML layout,
// and its preview shows the report's data rows in a grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.XtraReports.UI
{
    /// <summary>A binding of a report control's property to a data member.</summary>
    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember) { PropertyName = propertyName; DataSource = dataSource; DataMember = dataMember; }
        public string PropertyName { get; }
        public object DataSource { get; }
        public string DataMember { get; }
    }

    public class XRBindingCollection : Collection<XRBinding> { }

    /// <summary>A control of a report.</summary>
    public class XRControl : Component
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public XRBindingCollection DataBindings { get; } = new XRBindingCollection();
        public XRControlCollection Controls { get; } = new XRControlCollection();
        public event PrintEventHandler BeforePrint;
        internal void RaiseBeforePrint() => BeforePrint?.Invoke(this, new PrintEventArgs());
    }

    public class XRControlCollection : Collection<XRControl>
    {
        public void AddRange(XRControl[] controls) { foreach (XRControl c in controls) Add(c); }
    }

    public class XRLabel : XRControl { }

    /// <summary>A report: data source, filter and controls; ShowPreview lists the data rows.</summary>
    public class XtraReport : XRControl
    {
        public object DataSource { get; set; }
        public string DataMember { get; set; }
        public string FilterString { get; set; }
        public string DisplayName { get; set; }
        /// <summary>Components stored with the layout (data sources).</summary>
        public List<IComponent> ComponentStorage { get; } = new List<IComponent>();

        /// <summary>Every control of the report, at any depth, of a type.</summary>
        public IEnumerable<T> AllControls<T>() where T : XRControl
        {
            IEnumerable<XRControl> Walk(XRControlCollection controls)
            {
                foreach (XRControl c in controls)
                {
                    yield return c;
                    foreach (XRControl child in Walk(c.Controls)) yield return child;
                }
            }
            return Walk(Controls).OfType<T>();
        }

        /// <summary>Writes the layout: the report's settings and its controls with their bindings.</summary>
        public void SaveLayout(Stream stream)
        {
            XElement Save(XRControl c) => new XElement("Control",
                new XAttribute("Type", c.GetType().Name), new XAttribute("Name", c.Name ?? ""), new XAttribute("Text", c.Text ?? ""), new XAttribute("Tag", c.Tag as string ?? ""),
                c.DataBindings.Select(b => new XElement("Binding", new XAttribute("Property", b.PropertyName), new XAttribute("DataMember", b.DataMember ?? ""))),
                c.Controls.Select(Save));
            var root = new XElement("Report", new XAttribute("Name", Name ?? ""), new XAttribute("DisplayName", DisplayName ?? ""),
                new XAttribute("DataMember", DataMember ?? ""), new XAttribute("FilterString", FilterString ?? ""), Controls.Select(Save));
            var writer = new StreamWriter(stream);
            writer.Write(root.ToString());
            writer.Flush();
        }

        public void SaveLayout(string fileName) { using (FileStream f = File.Create(fileName)) SaveLayout(f); }

        /// <summary>Reads a layout written by SaveLayout; an unreadable layout leaves the report empty.</summary>
        public void LoadLayout(Stream stream)
        {
            XElement root;
            try { root = XElement.Load(stream); }
            catch (System.Xml.XmlException) { return; }
            XRControl Load(XElement e)
            {
                XRControl c = (string)e.Attribute("Type") == nameof(XRLabel) ? new XRLabel() : new XRControl();
                c.Name = (string)e.Attribute("Name");
                c.Text = (string)e.Attribute("Text");
                string tag = (string)e.Attribute("Tag");
                c.Tag = string.IsNullOrEmpty(tag) ? null : tag;
                foreach (XElement b in e.Elements("Binding")) c.DataBindings.Add(new XRBinding((string)b.Attribute("Property"), null, (string)b.Attribute("DataMember")));
                foreach (XElement child in e.Elements("Control")) c.Controls.Add(Load(child));
                return c;
            }
            Name = (string)root.Attribute("Name");
            DisplayName = (string)root.Attribute("DisplayName");
            DataMember = (string)root.Attribute("DataMember");
            FilterString = (string)root.Attribute("FilterString");
            Controls.Clear();
            foreach (XElement e in root.Elements("Control")) Controls.Add(Load(e));
        }

        public void LoadLayout(string fileName) { using (FileStream f = File.OpenRead(fileName)) LoadLayout(f); }

        /// <summary>The data rows of the report: the data source (or its data member), filtered by FilterString.</summary>
        public IList<object> GetRows()
        {
            object source = DataSource is IListSource ls ? ls.GetList() : DataSource;
            if (!string.IsNullOrEmpty(DataMember) && source != null && !(source is IEnumerable))
                source = TypeDescriptor.GetProperties(source).Find(DataMember, false)?.GetValue(source);
            var rows = (source as IEnumerable)?.Cast<object>().ToList() ?? (source == null ? new List<object>() : new List<object> { source });
            if (!string.IsNullOrEmpty(FilterString)) rows = rows.Where(r => ReportFilter.Fits(r, FilterString)).ToList();
            return rows;
        }

        /// <summary>Shows the report's data rows in a window, one column per bound data member (or per property).</summary>
        public void ShowPreview()
        {
            OnBeforePrint();
            IList<object> rows = GetRows();
            List<string> members = AllControls<XRControl>().SelectMany(c => c.DataBindings).Select(b => b.DataMember).Where(m => !string.IsNullOrEmpty(m)).Distinct().ToList();
            if (members.Count == 0 && rows.Count > 0)
                members = TypeDescriptor.GetProperties(rows[0]).Cast<PropertyDescriptor>().Where(p => p.IsBrowsable).Select(p => p.Name).ToList();
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
            foreach (string m in members) grid.Columns.Add(m, m);
            foreach (object row in rows)
                grid.Rows.Add(members.Select(m => (object)Convert.ToString(Value(row, m))).ToArray());
            using (var form = new Form { Text = string.IsNullOrEmpty(DisplayName) ? Name ?? "Report" : DisplayName, Width = 900, Height = 600, StartPosition = FormStartPosition.CenterScreen })
            {
                form.Controls.Add(grid);
                form.ShowDialog();
            }
        }

        public void ShowPreviewDialog() => ShowPreview();

        protected virtual void OnBeforePrint()
        {
            RaiseBeforePrint();
        }

        static object Value(object row, string path)
        {
            object value = row;
            foreach (string part in path.Split('.'))
            {
                if (value == null) return null;
                value = TypeDescriptor.GetProperties(value).Find(part, false)?.GetValue(value);
            }
            return value;
        }
    }

    /// <summary>Evaluates a report's filter against a row with the object layer's criteria evaluator.</summary>
    internal static class ReportFilter
    {
        public static bool Fits(object row, string filter) =>
            new ExpressionEvaluator(EvaluatorContextDescriptorDefault.Instance, CriteriaOperator.Parse(filter)).Fit(row);
    }
}
