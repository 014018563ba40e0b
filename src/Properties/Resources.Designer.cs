namespace ReportDesigner.Properties {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx. Public, because BaseReport.Localize finds "rep:" keys
    /// with Type.GetProperty, which sees public members only.
    /// </summary>
    public class Resources {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager {
            get {
                if(resourceMan == null)
                    resourceMan = new ResourceManager("ReportDesigner.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ReportFiles {
            get { return ResourceManager.GetString("ReportFiles", resourceCulture); }
        }

        public static string SelectDataSource_F1 {
            get { return ResourceManager.GetString("SelectDataSource_F1", resourceCulture); }
        }

        public static string NestedReport {
            get { return ResourceManager.GetString("NestedReport", resourceCulture); }
        }

        public static string NestedReportDesc {
            get { return ResourceManager.GetString("NestedReportDesc", resourceCulture); }
        }

        public static string Plotter {
            get { return ResourceManager.GetString("Plotter", resourceCulture); }
        }

        public static string DataAdapters {
            get { return ResourceManager.GetString("DataAdapters", resourceCulture); }
        }
    }
}
