namespace ASCOM.DALVALIO.Properties {


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    [ASCOM.DeviceIdAttribute("ASCOM.DALVALIO.FilterWheel", DeviceName="DALVALIO FilterWheel")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(global::ASCOM.SettingsProvider))]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("COM1")]
        public string CommPort {
            get {
                return ((string)(this["CommPort"]));
            }
            set {
                this["CommPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w" +
            "3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n " +
            " <string>Off</string>\r\n  <string>Filter 1</string>\r\n  <string>Filter 2</string>\r" +
            "\n  <string>Filter 3</string>\r\n  <string>Filter 4</string>\r\n  <string>Filter 5</st" +
            "ring>\r\n  <string>Filter 6</string>\r\n  <string>Filter 7</string>\r\n  <string>Filte" +
            "r 8</string>\r\n  <string>Filter 9</string>\r\n  <string>Filter 10</string>\r\n  <stri" +
            "ng>Filter 11</string>\r\n  <string>Filter 12</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection Name {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["Name"]));
            }
            set {
                this["Name"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("&lt;?xml version=\"1.0\" encoding=\"utf-16\"?&gt;\r\n&lt;ArrayOfString xmlns:xsi=\"http://www.w" +
            "3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"&gt;\r\n " +
            " &lt;string&gt;Off&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r" +
            "\n  &lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n  " +
            "&lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string" +
            "&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt;&lt;/" +
            "string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt" +
            ";&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n  &lt;string&gt;&lt;/string&gt;\r\n&lt;/ArrayOf" +
            "String&gt;")]
        public string DataSet1 {
            get {
                return ((string)(this["DataSet1"]));
            }
            set {
                this["DataSet1"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public short Position {
            get {
                return ((short)(this["Position"]));
            }
            set {
                this["Position"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public short FWTimeout {
            get {
                return ((short)(this["FWTimeout"]));
            }
            set {
                this["FWTimeout"] = value;
            }
        }
    }
}
