/*
 * Extends the report base class so that texts in bands, table cells, labels, charts and parameter
 * descriptions can hold resource keys such as "ls:Code" and unit tokens in braces. These are
 * resolved when the report is localized or printed. Localize rewrites keys through static resource
 * classes or the serialized Localizations list. SetMeasureUnit swaps tokens for current unit
 * symbols and records each original text with its setter, so that BeforeReportPrint can replay
 * them. BeforeReportPrint also feeds a nested report its data from the master's current detail
 * row, which it finds through ActiveDetailReport. The Merge methods render other stored reports
 * and append their pages and bookmarks to this one.
 */
#region using
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraReports.UI;
using ReportDesigner.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Utils.Serializing;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Parameters;
using EFCore;

#endregion

namespace ReportDesigner
{
    public class BaseReport : XtraReport
    {
        public BaseReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Serialized with the report layout; this is the table that the "ls" prefix searches, by
        /// Code and optionally by culture.
        /// </summary>
        [XtraSerializableProperty]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<LocalString> Localizations { get; set; } = new List<LocalString>();

        /// <summary>
        /// Built on first use and cached in a static field shared by all reports; the "ls" entry
        /// maps to no type because those keys are resolved from Localizations instead.
        /// </summary>
        public static Dictionary<string, Type> LocalizationResources
        {
            get
            {
                if (localizationResources == null)
                {
                    localizationResources = new Dictionary<string, Type>
                    {
                        {"sm", typeof (SimulatorModel.Properties.Resources)},
                        {"rep", typeof (Properties.Resources)},
                        {"ls", null}
                    };
                }
                return localizationResources;
            }
        }

        /// <summary>
        /// Replaces every "prefix:Name" key of the first matching prefix, recurses on the result
        /// for any remaining keys, then calls aSetter once with the final text. If no key is found,
        /// aSetter is never called and the target keeps its text. Example: under UI culture de-DE,
        /// with a LocalString {Code Depth, CultureName de, Value Tiefe}, "ls:Depth, m" has the name
        /// "Depth", cut at the comma, and becomes "Tiefe, m".
        /// </summary>
        public void Localize(string aText, Action<string> aSetter)
        {
            if (string.IsNullOrEmpty(aText)) return;
            // The resource name ends at the first space, colon, comma or '<', or else at the end
            // of the text.
            var lEndsOfWord = new char[4] {' ', ':', ',', '<'};
            // Only the first prefix found in the text is handled per call; the recursive call
            // below picks up any further keys. A prefix counts only at the start of a word, so
            // "Details:" holds no "ls:" key.
            var lResource = LocalizationResources.FirstOrDefault(t => Regex.IsMatch(aText, @"\b" + t.Key + ":"));
            // FirstOrDefault on the dictionary yields a pair with a null Key when no prefix
            // matches.
            if (!string.IsNullOrEmpty(lResource.Key))
            {
                var lKey = Regex.Match(aText, @"\b" + lResource.Key + ":");
                string lResText = aText.Substring(lKey.Index + lKey.Length);
                var lEndOfWord = lResText.FirstOrDefault(t => lEndsOfWord.Contains(t));
                // A char of 0 means no terminator occurred, so the name runs to the end of the
                // text.
                int lEndResIndex = lEndOfWord != 0 ? lResText.IndexOf(lEndOfWord) : lResText.Length;
                var lResName = lResText.Substring(0, lEndResIndex);
                // An unresolved name falls back to the bare name, so the prefix is still stripped
                // and the recursion below cannot meet the same key again.
                string lResValue = lResName;
                if (lResource.Key.Equals("ls"))
                {
                    // A culture-specific entry wins when the UI culture name contains its
                    // CultureName, as "de" within "de-DE"; otherwise an entry with no culture
                    // serves as the default.
                    var lls = Localizations.FirstOrDefault(
                        t => t.Code == lResName && !string.IsNullOrEmpty(t.CultureName) &&
                             CultureInfo.CurrentUICulture.Name.Contains(t.CultureName));
                    if (lls == null)
                    {
                        lls = Localizations.FirstOrDefault(t =>
                            t.Code == lResName && string.IsNullOrEmpty(t.CultureName));
                    }
                    if (lls != null) lResValue = lls.Value;
                }
                else
                {
                    // Other prefixes read a public static property with that name from the mapped
                    // resource class.
                    var lProp = lResource.Value.GetProperty(lResName);
                    if (lProp != null)
                    {
                        lResValue = lProp.GetValue(null, null).ToString();
                    }
                }
                // The replacement is given as a delegate so that any "$" in the resolved value is
                // inserted literally rather than read as a group reference.
                var lText = Regex.Replace(aText, @"\b" + lResource.Key + ":" + Regex.Escape(lResName), m => lResValue);
                // The recursive call overwrites lText only when another key remains; otherwise
                // lText stays as replaced here.
                Localize(lText, v => lText = v);
                aSetter.Invoke(lText);
            }
        }

        /// <summary>
        /// Reached for every control through the XRControl overload, where a non-chart arrives as
        /// null and returns at once. With localizeOnly false, unit tokens in titles are resolved
        /// too, and each SetMeasureUnit call registers its setter for replay.
        /// </summary>
        public void HandleControl(XRChart control, bool localizeOnly)
        {
            if (control == null) return;
            foreach (ChartTitle title in control.Titles)
            {
                // Titles are rebuilt from this array when units are set; the recorded setter also
                // writes the line, so a replay after a unit-system change reaches the title.
                var list = new string[title.Lines.Length];
                for (var lineIndex = 0; lineIndex < title.Lines.Count(); lineIndex++)
                {
                    int li1 = lineIndex;
                    Localize(title.Lines[li1], v => title.Lines[li1] = v);
                    if (!localizeOnly)
                    {
                        var l = string.Empty;
                        // SetMeasureUnit always calls the setter, so l holds the resolved line
                        // before it is stored in list.
                        SetMeasureUnit(title.Lines[li1], v => title.Lines[li1] = l = v);
                        list[li1] = l;
                    }
                }
                if (!localizeOnly)
                {
                    title.Lines = list;
                }
            }
            // Axes, strips, constant lines and series legend patterns are handled only for XY
            // diagrams; other diagram types get only their titles processed.
            if (control.Diagram is XYDiagram)
            {
                // Strip legends and constant-line titles are only localized, never unit-resolved.
                Action<Axis> processAxis = aAxis =>
                {
                    Localize(aAxis.Title.Text, v => aAxis.Title.Text = v);
                    if (!localizeOnly)
                    {
                        SetMeasureUnit(aAxis.Title.Text, v => aAxis.Title.Text = v);
                    }
                    foreach (Strip lStrip in aAxis.Strips)
                    {
                        Localize(lStrip.LegendText, v => lStrip.LegendText = v);
                    }
                    foreach (ConstantLine lCS in aAxis.ConstantLines)
                    {
                        Localize(lCS.Title.Text, v => lCS.Title.Text = v);
                    }
                };
                processAxis((control.Diagram as XYDiagram).AxisX);
                foreach (Axis lAxisX in (control.Diagram as XYDiagram).SecondaryAxesX)
                {
                    processAxis(lAxisX);
                }
                processAxis((control.Diagram as XYDiagram).AxisY);
                foreach (Axis lAxisY in (control.Diagram as XYDiagram).SecondaryAxesY)
                {
                    processAxis(lAxisY);
                }
                foreach (Series lSeries in control.Series)
                {
                    Localize(lSeries.LegendTextPattern, v => lSeries.LegendTextPattern = v);
                }
            }
        }

        /// <summary>
        /// Walks a control tree depth-first: first the control's own texts, then its sub-bands,
        /// then its child controls. With localizeOnly true it only localizes. With false it also
        /// resolves unit tokens and hooks detail-band print events for ActiveDetailReport.
        /// </summary>
        private void HandleControl(XRControl control, bool localizeOnly)
        {
            Localize(control.Bookmark, v => control.Bookmark = v);
            if (control is XRTableCell)
            {
                var lCell = control as XRTableCell;
                Localize(lCell.Text, v => lCell.Text = v);
                if (!localizeOnly)
                {
                    if (lCell.Text.Contains('{'))
                    {
                        SetMeasureUnit(lCell.Text, v => lCell.Text = v);
                    }
                    // Format strings use single braces for placeholders such as {0}, so unit
                    // tokens in them are written doubled and only "{{" triggers resolution.
                    if (lCell.TextFormatString.Contains("{{"))
                    {
                        SetMeasureUnit(lCell.TextFormatString, v => lCell.TextFormatString = v);
                    }
                }
                // Enum values bound to the cell are shown through LCell_EvaluateBinding.
                lCell.EvaluateBinding += LCell_EvaluateBinding;
            }
            if (control is DetailReportBand && !localizeOnly)
            {
                (control as DetailReportBand).BeforePrint += DetailReportBand_BeforePrint;
                (control as DetailReportBand).AfterPrint += DetailReportBand_AfterPrint;
            }

            if (control is Band)
            {
                foreach (var lsubBand in (control as Band).SubBands)
                {
                    if (lsubBand is XRControl)
                    {
                        HandleControl(lsubBand as XRControl, localizeOnly);
                    }
                }
            }

            if (control is XRLabel)
            {
                var lLabel = control as XRLabel;
                Localize(lLabel.Text, v => lLabel.Text = v);
                if (!localizeOnly)
                {
                    SetMeasureUnit(lLabel.Text, v => lLabel.Text = v);
                }
            }

            // The as cast yields null for non-chart controls, which the chart overload ignores.
            HandleControl(control as XRChart, localizeOnly);

            foreach (var c in control.Controls)
            {
                if (c is XRControl)
                {
                    HandleControl(c as XRControl, localizeOnly);
                }
            }
        }

        /// <summary>
        /// Localizes every band and parameter description without resolving unit tokens or hooking
        /// events; the Band static type selects the XRControl overload of HandleControl.
        /// </summary>
        public void Localize()
        {
            foreach (var c in fXRControls)
            {
                HandleControl(c as Band, true);
            }
            foreach (var p in Parameters)
            {
                Localize(p.Description, v => p.Description = v);
            }
        }

        /// <summary>
        /// Replaces an enum value with the name that CalcLibrary.EnumDescriptionConverter.GetName
        /// returns for it; null and non-enum values pass through unchanged.
        /// </summary>
        private void LCell_EvaluateBinding(object sender, BindingEventArgs e)
        {
            if (e.Value != null && e.Value.GetType().IsEnum)
            {
                e.Value = CalcLibrary.EnumDescriptionConverter.GetName(e.Value);
            }
        }

        /// <summary>
        /// Set while a detail report band prints, between its BeforePrint and AfterPrint events,
        /// and null otherwise. Nested reports read it through MasterReport to find the row being
        /// printed.
        /// </summary>
        private DetailReportBand _ActiveDetailReport;

        [Browsable(false)]
        public DetailReportBand ActiveDetailReport
        {
            get => _ActiveDetailReport;
            private set => _ActiveDetailReport = value;
        }

        protected override void RaiseParametersRequestBeforeShow(IList<ParameterInfo> parametersInfo)
        {
            base.RaiseParametersRequestBeforeShow(parametersInfo);
            // Localization of parameters description
            foreach (var lpi in parametersInfo)
            {
                Localize(lpi.Parameter.Description, v => lpi.Parameter.Description = v);
            }
        }

        protected override void OnParametersRequestSubmit(ParametersRequestEventArgs e)
        {
            base.OnParametersRequestSubmit(e);
        }

        private void DetailReportBand_BeforePrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            ActiveDetailReport = sender as DetailReportBand;
        }

        private void DetailReportBand_AfterPrint(object sender, EventArgs e)
        {
            ActiveDetailReport = null;
        }

        /// <summary>
        /// For a nested report, chooses its data before printing. The value is the master's data
        /// source, or the current row of the master's active detail band. It is then narrowed by
        /// MasterReportDataMember when that is set, used as is when it already has the expected
        /// type, or else read from the first public property of exactly that type.
        /// </summary>
        protected override void BeforeReportPrint()
        {
            if (DataSource == null) return; //For DevEx designer
            // The data source must be an ObjectDataSource; when it holds only a Type, that schema
            // type is kept in dataSourceType for the matching below.
            if ((DataSource as ObjectDataSource).DataSource is Type)
            {
                dataSourceType = ReportsToolkit.GetDataSourceType(this);
            }
            if (MasterReport != null)
            {
                var lValue = (MasterReport.DataSource as ObjectDataSource).DataSource;
                if ((MasterReport as BaseReport).ActiveDetailReport != null)
                {
                    lValue = (MasterReport as BaseReport).ActiveDetailReport.GetCurrentRow();
                }
                // With no master value, the else branch resets the data source to the bare schema
                // type.
                if (lValue != null)
                {
                    if (dataSourceType != null)
                    {
                        if (!string.IsNullOrEmpty(MasterReportDataMember))
                        {
                            ReportsToolkit.SetDataSource(this, lValue.GetValue(MasterReportDataMember));
                        }
                        else if (lValue.GetType() == dataSourceType || lValue.GetType().IsSubclassOf(dataSourceType))
                        {
                            ReportsToolkit.SetDataSource(this, lValue);
                        }
                        else
                        {
                            // Only an exact PropertyType match counts here, unlike the subclass
                            // test above.
                            var lpi = lValue.GetType().GetProperties()
                                .FirstOrDefault(t => dataSourceType == t.PropertyType);
                            if (lpi != null)
                            {
                                lValue = lpi.GetValue(lValue, null);
                                if (lValue != null) ReportsToolkit.SetDataSource(this, lValue);
                            }
                        }
                    }
                }
                else
                {
                    (DataSource as ObjectDataSource).DataSource = dataSourceType;
                }
                FillDataSource();
            }
            base.BeforeReportPrint();
            // Replays every recorded unit setter from its original text without registering it
            // again. After one print the controls hold symbols instead of tokens, so only the
            // stored texts can follow a changed unit system.
            muSetters.ForEach(t => SetMeasureUnit(t.Key, t.Value, false));
            // Then walks all bands again with unit resolution and detail-band hooks enabled.
            foreach (var c in fXRControls)
            {
                HandleControl(c as Band, false);
            }
        }

        /// <summary>
        /// Schema type of this report's object data source, found in BeforeReportPrint and kept
        /// across prints.
        /// </summary>
        Type dataSourceType;

        protected override void OnParametersRequestBeforeShow(ParametersRequestEventArgs e)
        {
            base.OnParametersRequestBeforeShow(e);
        }


        /// <summary>
        /// Resolves each "{Name}" token whose Name is a public static field of DomainIds, replacing
        /// every copy of the token with EFCore.Domain.GetCurrentOUMSymbol for that field's long
        /// value. Doubled braces are collapsed first, and unknown names stay in braces. For
        /// example, if DomainIds had a field Length whose current symbol were "m", "Depth,
        /// {{Length}}" would become "Depth, m". The setter is always called, even for text without
        /// braces.
        /// </summary>
        public void SetMeasureUnit(string aText, Action<string> aSetter, bool aRegisterAction = true)
        {
            if (aText.Contains('{'))
            {
                // The text is stored before resolution so that BeforeReportPrint can resolve it
                // again later.
                if (aRegisterAction)
                    muSetters.Add(new KeyValuePair<string, Action<string>>(aText, aSetter));
                aText = aText.Replace("{{", "{");
                aText = aText.Replace("}}", "}");
                // Each pass jumps i to the next '{' and reads up to the following '}'; a
                // replacement shortens the text, and i then moves past the replaced spot.
                for (var i = 0; i < aText.Length && aText.IndexOf('{', i) != -1; i++)
                {
                    i = aText.IndexOf('{', i);
                    var lpname = aText.Substring(i + 1, aText.IndexOf('}', i) - i - 1);
                    var lField = typeof (SimulatorModel.SimulatorContext.DomainIds).GetField(lpname);
                    if (lField != null)
                    {
                        // The unboxing cast requires the field to be declared as long.
                        var lid = (long) lField.GetValue(null);
                        aText = aText.Replace("{" + lpname + "}",
                            EFCore.Domain.GetCurrentOUMSymbol(null, lid));
                    }
                }
            }
            aSetter.Invoke(aText);
        }

        /// <summary>
        /// Print-time handler that resolves unit tokens on the sending cell or label, or on the
        /// axis titles of an XY chart. Each call also registers its setter.
        /// </summary>
        public void HandleText_BeforePrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            if (sender is XRTableCell)
            {
                //Use measurement mask
                SetMeasureUnit((sender as XRTableCell).Text, v => (sender as XRTableCell).Text = v);
            }
            if (sender is XRLabel)
            {
                //Use measurement mask
                SetMeasureUnit((sender as XRLabel).Text, v => (sender as XRLabel).Text = v);
            }
            if (sender is XRChart)
            {
                if ((sender as XRChart).Diagram is XYDiagram)
                {
                    Action<Axis> processAxis = aAxis =>
                    {
                        SetMeasureUnit(aAxis.Title.Text, v => aAxis.Title.Text = v);
                    };
                    processAxis(((sender as XRChart).Diagram as XYDiagram).AxisX);
                    foreach (Axis lAxisX in ((sender as XRChart).Diagram as XYDiagram).SecondaryAxesX)
                    {
                        processAxis(lAxisX);
                    }
                    processAxis(((sender as XRChart).Diagram as XYDiagram).AxisY);
                    foreach (Axis lAxisY in ((sender as XRChart).Diagram as XYDiagram).SecondaryAxesY)
                    {
                        processAxis(lAxisY);
                    }
                }
            }
        }

        private static Dictionary<string, Type> localizationResources;
        /// <summary>
        /// Original texts paired with the setters that write their resolved form; the list grows
        /// with each registering SetMeasureUnit call.
        /// </summary>
        private List<KeyValuePair<string, Action<string>>> muSetters = new List<KeyValuePair<string, Action<string>>>();

        /// <summary>
        /// Set by xrSubreportExt before this report prints as a subreport; it names the member of
        /// the master's value to use as data.
        /// </summary>
        internal string MasterReportDataMember { get; set; }
        private TopMarginBand topMarginBand1;
        private DetailBand detailBand1;
        private BottomMarginBand bottomMarginBand1;

        /// <summary>
        /// Designer-generated layout with top margin, detail and bottom margin bands.
        /// </summary>
        private void InitializeComponent()
        {
            this.topMarginBand1 = new DevExpress.XtraReports.UI.TopMarginBand();
            this.detailBand1 = new DevExpress.XtraReports.UI.DetailBand();
            this.bottomMarginBand1 = new DevExpress.XtraReports.UI.BottomMarginBand();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // topMarginBand1
            // 
            this.topMarginBand1.Name = "topMarginBand1";
            // 
            // detailBand1
            // 
            this.detailBand1.Name = "detailBand1";
            // 
            // bottomMarginBand1
            // 
            this.bottomMarginBand1.Name = "bottomMarginBand1";
            // 
            // BaseReport
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.topMarginBand1,
            this.detailBand1,
            this.bottomMarginBand1});
            this.Version = "18.1";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        /// <summary>
        /// Serialized with the layout and shown in the designer under a localized name and
        /// description.
        /// </summary>
        [XtraSerializableProperty]
        [DisplayNameRes(typeof(Properties.Resources), "NestedReport")]
        [DescriptionRes(typeof(Properties.Resources), "NestedReportDesc")]
        public bool Nested { get; set; }

        /// <summary>
        /// Renders another stored report inside the landscape container layout and appends its
        /// pages to this report. The container's header shows the localized bookMark and is
        /// bookmarked with it. The data passed on is this report's data source, or its member at
        /// path when one is given. If no bookmark of this document has the text parentBookmark, the
        /// method returns before moving any bookmarks.
        /// </summary>
        public void Merge(string reportId, string path, string parentBookmark, string bookMark)
        {
            var lStorage = new ReportStorage();
            var lContainer = lStorage.Load("Containers\\Landscape.repx", null);

            var lHeader = lContainer.FindControl("lHeader", true) as XRLabel;
            if (lHeader != null)
            {
                // The lambda writes back into the parameter, so bookMark holds the localized text
                // afterwards.
                Localize(bookMark, v => bookMark = v);
                lHeader.Bookmark = lHeader.Text = bookMark;
            }

            var lSubreport = lContainer.FindControl("srReport", true) as XRSubreport;
            if (lSubreport != null)
            {
                lSubreport.ReportSource = lStorage.Load(reportId, null);
            }

            var lData = ReportsToolkit.GetDataSource(this);
            if (lData != null && !string.IsNullOrEmpty(path)) lData = lData.GetValue(path);
            ReportsToolkit.SetDataSource(lContainer, lData);


            // The document is built first so that its pages and bookmark nodes exist before they
            // are taken over.
            lContainer.CreateDocument();
            Pages.AddRange(lContainer.Pages);

            PrintingSystem.ContinuousPageNumbering = true;

            var lbmNode = PrintingSystem.Document.BookmarkNodes.Cast<BookmarkNode>()
                .FirstOrDefault(t => t.Text.Equals(parentBookmark));
            if (lbmNode == null) return;
            // Taking index 0 and removing it each pass ends the loop once the container's list is
            // empty. Each node is also removed from this document's top level so it appears only
            // under the parent node.
            while (lContainer.PrintingSystem.Document.BookmarkNodes.Count > 0)
            {
                var lbm = lContainer.PrintingSystem.Document.BookmarkNodes[0];
                lContainer.PrintingSystem.Document.BookmarkNodes.Remove(lbm);
                PrintingSystem.Document.BookmarkNodes.Remove(lbm);
                lbmNode.Nodes.Add(lbm);
            }
        }

        /// <summary>
        /// Like Merge, but appends the stored report directly, with no container or header. It
        /// first copies into it the value of each of this report's parameters that has a matching
        /// name.
        /// </summary>
        public void Merge_NC(string reportId, string path, string parentBookmark)
        {
            var lStorage = new ReportStorage();
            var lReport = lStorage.Load(reportId, null);
            var lData = ReportsToolkit.GetDataSource(this);
            if (lData != null && !string.IsNullOrEmpty(path)) lData = lData.GetValue(path);
            ReportsToolkit.SetDataSource(lReport, lData);

            foreach (Parameter p in lReport.Parameters)
            {
                var lp = ParameterHelper.GetByName(Parameters, p.Name);
                if (lp != null)
                {
                    p.Value = lp.Value;
                }
            }


            lReport.CreateDocument();
            Pages.AddRange(lReport.Pages);

            PrintingSystem.ContinuousPageNumbering = true;

            var lbmNode = PrintingSystem.Document.BookmarkNodes.Cast<BookmarkNode>()
                .FirstOrDefault(t => t.Text.Equals(parentBookmark));
            if (lbmNode == null) return;
            while (lReport.PrintingSystem.Document.BookmarkNodes.Count > 0)
            {
                var lbm = lReport.PrintingSystem.Document.BookmarkNodes[0];
                lReport.PrintingSystem.Document.BookmarkNodes.Remove(lbm);
                PrintingSystem.Document.BookmarkNodes.Remove(lbm);
                lbmNode.Nodes.Add(lbm);
            }
        }
    }
}
