// Stands in for DevExpress 18.1 XtraPrinting (documents, pages, bookmarks) and XtraReports.Parameters/Native.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraPrinting
{
    /// <summary>
    /// Only three ImageSizeMode values exist in this stub, unlike DevExpress, whose enum also has
    /// values such as StretchImage, ZoomImage, CenterImage and AutoSize.
    /// </summary>
    public enum ImageSizeMode { Normal, Tile, Squeeze }
    public class BookmarkNode
    {
        public BookmarkNode(string text) { Text = text; }
        public string Text { get; set; }
        public List<BookmarkNode> Nodes { get; } = new List<BookmarkNode>();
    }
    public class Document { public List<BookmarkNode> BookmarkNodes { get; } = new List<BookmarkNode>(); }
    public class PrintingSystem
    {
        public bool ContinuousPageNumbering { get; set; }
        public Document Document { get; } = new Document();
    }
    public class Page { public List<string> Texts { get; } = new List<string>(); }
    public class PageList : List<Page> { }
}

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public object Value { get; set; }
        public bool Visible { get; set; } = true;
    }
    public class ParameterCollection : Collection<Parameter>
    {
        public Parameter this[string name] => this.FirstOrDefault(p => p.Name == name);
    }
    public class ParameterInfo
    {
        public ParameterInfo(Parameter p) { Parameter = p; }
        public Parameter Parameter { get; }
    }
    public class ParametersRequestEventArgs : EventArgs
    {
        public ParametersRequestEventArgs(IList<ParameterInfo> infos) { ParametersInformation = infos; }
        public IList<ParameterInfo> ParametersInformation { get; }
    }
}

namespace DevExpress.XtraReports.Native
{
    using DevExpress.XtraReports.Parameters;
    public static class ParameterHelper
    {
        public static Parameter GetByName(ParameterCollection c, string name) => c?[name];
    }
}
