namespace Zalnodor.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16842852")]
        public uint ColumTitle {
            get {
                return ((uint)(this["ColumTitle"]));
            }
            set {
                this["ColumTitle"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16973924")]
        public uint ColumAlbum {
            get {
                return ((uint)(this["ColumAlbum"]));
            }
            set {
                this["ColumAlbum"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumBitrate {
            get {
                return ((uint)(this["ColumBitrate"]));
            }
            set {
                this["ColumBitrate"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumComment {
            get {
                return ((uint)(this["ColumComment"]));
            }
            set {
                this["ColumComment"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumSamplingRate {
            get {
                return ((uint)(this["ColumSamplingRate"]));
            }
            set {
                this["ColumSamplingRate"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumYear {
            get {
                return ((uint)(this["ColumYear"]));
            }
            set {
                this["ColumYear"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumDuration {
            get {
                return ((uint)(this["ColumDuration"]));
            }
            set {
                this["ColumDuration"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumCodec {
            get {
                return ((uint)(this["ColumCodec"]));
            }
            set {
                this["ColumCodec"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("17104996")]
        public uint ColumTrackNumber {
            get {
                return ((uint)(this["ColumTrackNumber"]));
            }
            set {
                this["ColumTrackNumber"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumWriter {
            get {
                return ((uint)(this["ColumWriter"]));
            }
            set {
                this["ColumWriter"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumComposer {
            get {
                return ((uint)(this["ColumComposer"]));
            }
            set {
                this["ColumComposer"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumRating {
            get {
                return ((uint)(this["ColumRating"]));
            }
            set {
                this["ColumRating"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumPublisher {
            get {
                return ((uint)(this["ColumPublisher"]));
            }
            set {
                this["ColumPublisher"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumFileName {
            get {
                return ((uint)(this["ColumFileName"]));
            }
            set {
                this["ColumFileName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumFileSize {
            get {
                return ((uint)(this["ColumFileSize"]));
            }
            set {
                this["ColumFileSize"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumCreatedDay {
            get {
                return ((uint)(this["ColumCreatedDay"]));
            }
            set {
                this["ColumCreatedDay"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumRegisteredDay {
            get {
                return ((uint)(this["ColumRegisteredDay"]));
            }
            set {
                this["ColumRegisteredDay"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumFilePath {
            get {
                return ((uint)(this["ColumFilePath"]));
            }
            set {
                this["ColumFilePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("17039460")]
        public uint ColumGenre {
            get {
                return ((uint)(this["ColumGenre"]));
            }
            set {
                this["ColumGenre"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16908388")]
        public uint ColumArtist {
            get {
                return ((uint)(this["ColumArtist"]));
            }
            set {
                this["ColumArtist"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EnableStartupFolderWatching {
            get {
                return ((bool)(this["EnableStartupFolderWatching"]));
            }
            set {
                this["EnableStartupFolderWatching"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int Trans_NotTrans {
            get {
                return ((int)(this["Trans_NotTrans"]));
            }
            set {
                this["Trans_NotTrans"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int Trans_SameName {
            get {
                return ((int)(this["Trans_SameName"]));
            }
            set {
                this["Trans_SameName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_MaxX {
            get {
                return ((int)(this["WinPos_MaxX"]));
            }
            set {
                this["WinPos_MaxX"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_MaxY {
            get {
                return ((int)(this["WinPos_MaxY"]));
            }
            set {
                this["WinPos_MaxY"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_MinX {
            get {
                return ((int)(this["WinPos_MinX"]));
            }
            set {
                this["WinPos_MinX"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_MinY {
            get {
                return ((int)(this["WinPos_MinY"]));
            }
            set {
                this["WinPos_MinY"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_Left {
            get {
                return ((int)(this["WinPos_Left"]));
            }
            set {
                this["WinPos_Left"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_Top {
            get {
                return ((int)(this["WinPos_Top"]));
            }
            set {
                this["WinPos_Top"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_Right {
            get {
                return ((int)(this["WinPos_Right"]));
            }
            set {
                this["WinPos_Right"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_Bottom {
            get {
                return ((int)(this["WinPos_Bottom"]));
            }
            set {
                this["WinPos_Bottom"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WinPos_Show {
            get {
                return ((int)(this["WinPos_Show"]));
            }
            set {
                this["WinPos_Show"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool IsDisplayUnavailableQT {
            get {
                return ((bool)(this["IsDisplayUnavailableQT"]));
            }
            set {
                this["IsDisplayUnavailableQT"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumAnalyzeStatus {
            get {
                return ((uint)(this["ColumAnalyzeStatus"]));
            }
            set {
                this["ColumAnalyzeStatus"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public int Volume {
            get {
                return ((int)(this["Volume"]));
            }
            set {
                this["Volume"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SortColumnName {
            get {
                return ((string)(this["SortColumnName"]));
            }
            set {
                this["SortColumnName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SortOrder {
            get {
                return ((int)(this["SortOrder"]));
            }
            set {
                this["SortOrder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4294967295")]
        public uint AvailableFileType {
            get {
                return ((uint)(this["AvailableFileType"]));
            }
            set {
                this["AvailableFileType"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("en")]
        public string LookupLanguage {
            get {
                return ((string)(this["LookupLanguage"]));
            }
            set {
                this["LookupLanguage"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumAlbumArtStatus {
            get {
                return ((uint)(this["ColumAlbumArtStatus"]));
            }
            set {
                this["ColumAlbumArtStatus"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("17039460")]
        public uint ColumLastSyncDate {
            get {
                return ((uint)(this["ColumLastSyncDate"]));
            }
            set {
                this["ColumLastSyncDate"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AMGEnabled {
            get {
                return ((bool)(this["AMGEnabled"]));
            }
            set {
                this["AMGEnabled"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public uint ColumTrackLookupStatus {
            get {
                return ((uint)(this["ColumTrackLookupStatus"]));
            }
            set {
                this["ColumTrackLookupStatus"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int BackAnalysisSetting {
            get {
                return ((int)(this["BackAnalysisSetting"]));
            }
            set {
                this["BackAnalysisSetting"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255")]
        public uint LookupReplaceData {
            get {
                return ((uint)(this["LookupReplaceData"]));
            }
            set {
                this["LookupReplaceData"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.serial-patterns.example/SerialPatterns.xml")]
        public string SerialCertificateSite {
            get {
                return ((string)(this["SerialCertificateSite"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SerialCertificateDone {
            get {
                return ((int)(this["SerialCertificateDone"]));
            }
            set {
                this["SerialCertificateDone"] = value;
            }
        }
    }
}
