namespace Structure
{
    /// <summary>
    /// Values are spaced by 100 in order of severity, so comparisons such as &gt;= Warning work.
    /// New levels can go in the gaps without renumbering.
    /// </summary>
    public enum ErrorClass : int
    {
        /// <summary>
        /// This is also the default value of an ErrorClass field.
        /// </summary>
        Unknown = 0,
        DebugInfo = 100,
        DebugWarning = 200,
        Warning = 300,
        Error = 400,
        Crashlog = 500
    }

    /// <summary>
    /// Each member is a single bit of a 64-bit mask, so the type must stay ulong. IfcExport uses
    /// the top bit (2^63), which does not fit in long.
    /// </summary>
    [System.Flags]
    public enum LicenseFeatures1 : ulong
    {
        /// <summary>
        /// Standard Features.
        /// </summary>
        Standard = 0,

        /// <summary>
        /// Create Pdf files from database
        /// </summary>
        CreatePdfFromDB = 1,//x01,

        /// <summary>
        /// use new Status import/Export and own status management
        /// </summary>
        AdvancedStati = 2,//x02,

        /// <summary>
        /// Advanced Mounting-Types could be defined by user
        /// </summary>
        UserDefinedMountingTypes = 4,//x04,

        /// <summary>
        /// Increase Group-Limitation to 5
        /// </summary>
        AdvancedGroups5 = 8,//x08,

        /// <summary>
        /// Increase Group-Limitation to 10
        /// </summary>
        AdvancedGroups10 = 16,//x10,

        /// <summary>
        /// Enable the Hierarchic-Structure for LuminaireGroups
        /// </summary>
        Hierarchy = 32,//x20,

        /// <summary>
        /// Enables Model-Lamps
        /// </summary>
        EnableModels = 64,//x40,

        /// <summary>
        /// Output additional Luminaire Texts (Description and/or Tipps)
        /// </summary>
        AdditionalTexts = 128,//x80,

        /// <summary>
        /// Output additional Documents (Data-sheet and/or installation-instruction)
        /// </summary>
        AdditionalFiles = 256,//x100,


        /// <summary>
        /// Enable maintenance for special ice-protected luminaire types
        /// </summary>
        MaintenanceSpecialLuminaire = 512,//x200,

        /// <summary>
        /// Enables compact Input of Lumianire Data if there are several lamps
        /// </summary>
        CompactLuminaireInput = 1024,//x400,

        /// <summary>
        /// Allows viewing and editing of spectra in line graph editor
        /// </summary>
        GraphicSpektraEditor = 2048,//x800,

        /// <summary>
        /// Allow LDT Export
        /// </summary>
        LDTExport = 4096,//x1000,

        /// <summary>
        /// Enables to upload pictures for Groups
        /// </summary>
        GroupPictures = 8192,//x2000

        /// <summary>
        /// Allows viewing and editing of *.LDT photometry files
        /// </summary>
        LDTEditor = 16384,//x4000,

        /// <summary>
        /// Enables the usage of time-based states on luminaires
        /// </summary>
        TimeBasedStati = 32768,//x8000,

        /// <summary>
        /// Enables the user to import and export .CATX and .XLSX catalog files
        /// </summary>
        DataImportExport = 65536,//x10000,

        /// <summary>
        /// Enables the configuratorManagement-Interface
        /// </summary>
        AccessoryManagement = 131072,//x20000,

        /// <summary>
        /// Allows multiple users which use one Database
        /// </summary>
        MultiUser = 262144,//x40000,

        /// <summary>
        /// Disables the Calculation Module
        /// </summary>
        DisableDesignCriteria = 524288,//x80000,

        /// <summary>
        /// Enables the user to disable all product checks when exporting to dialux, relux and standalone dialux
        /// </summary>
        EnableExportCheckSettings = 1048576,//x100000,

        /// <summary>
        /// Enables the user to export DIALux products into GAEB - (Not used anymore)
        /// </summary>
        ExportGAEB = 2097152,//x200000,

        /// <summary>
        /// Enables the export of the manufacturer data into the building system model B2063
        /// </summary>
        ExportB2063 = 4194304,//x400000,

        /// <summary>
        /// Eneables the export of ULD files (DIALux products)
        /// </summary>
        ULDExport = 8388608,//x800000,

        /// <summary>
        /// Allows the usage of additional luminaire texts as links
        /// </summary>
        AdditionalLinks = 16777216,//X1000000,

        /// <summary>
        /// Enables the usage of additional lamp texts
        /// </summary>
        AdditionalTextsLamp = 33554432,//x2000000,

        /// <summary>
        /// Enables the usage of additional lamp files
        /// </summary>
        AdditionalFilesLamp = 67108864,//x4000000,

        /// <summary>
        /// Enables the usage of additional lamp links
        /// </summary>
        AdditionalLinksLamp = 134217728,//x8000000,

        /// <summary>
        /// Allows the use of additional luminare group descrpition texts
        /// </summary>
        GroupDescriptionText = 268435456,//x10000000,

        /// <summary>
        /// Allows the use of additional luminare group texts
        /// </summary>
        AdditionalTextsGroup = 536870912,//x20000000,

        /// <summary>
        /// Allows the use of additional luminare group files
        /// </summary>
        AdditionalFilesGroup = 1073741824,//x40000000,

        /// <summary>
        /// Allows the use of additional luminare group links
        /// </summary>
        AdditionalLinksGroup = 2147483648,//x80000000,

        /// <summary>
        /// Enables the export of additional manufacturer information into the UCF of DIALux
        /// </summary>
        ManufacturerInformation = 4294967296,//x100000000   

        /// <summary>
        /// Luminare Groups which are shown as lamps in PlanOverview
        /// </summary>
        LampGroups = 8589934592,//x200000000

        /// <summary>
        /// Changes the order of accessories within the exports. Instead of real accessories, every accessory is defined as a new configurator
        /// </summary>
        AccessoryOrderMatters = 17179869184,//x400000000

        /// <summary>
        /// Activates the display of additional information templates for lamps.
        /// </summary>
        AdditionalInfoTemplatesLamp = 34359738368,//x800000000

        /// <summary>
        /// Activates the buttons for the hardware management to mark lamps as "operating units"
        /// </summary>
        MarkLampAsPowerSupply = 68719476736,//x1000000000

        /// <summary>
        /// Shows buttons for the "free" selection of compatible plugs
        /// </summary>
        UserDefinedSockets = 137438953472,//x2000000000

        /// <summary>
        /// Allows the export of a xml file for specific luminaires with the name of the luminaire.
        /// </summary>
        ArticleNameExport = 274877906944,//x4000000000

        /// <summary>
        /// Disables the check for empty photometry files in google-predictor export, asymetric source product scale and feed of compact luminaires
        /// </summary>
        EnableEmptyPhotometries = 549755813888,//x8000000000

        /// <summary>
        /// Activates the display of additional information templates for luminaires.
        /// </summary>
        AdditionalInfoTemplatesLuminaire = 1099511627776,//x10000000000

        /// <summary>
        /// Activates the display of additional information templates for accessories.
        /// </summary>
        AdditionalInfoTemplatesAccessory = 2199023255552,//x20000000000

        /// <summary>
        /// Allows the usage of additional accessory texts
        /// </summary>
        AdditionalTextsAccessory = 4398046511104,//x40000000000

        /// <summary>
        /// Allows the usage of additional accessory files
        /// </summary>
        AdditionalFilesAccessory = 8796093022208,//x80000000000

        /// <summary>
        /// Increase Group-Limitation to 20
        /// </summary>
        AdvancedGroups20 = 17592186044416,//x100000000000

        /// <summary>
        /// Activates the display of additional information templates for groups.
        /// </summary>
        AdditionalInfoTemplatesGroups = 35184372088832,//x200000000000

        /// <summary>
        /// Activates the display of additional information templates for lamp groups.
        /// </summary>
        AdditionalInfoTemplatesLampGroups = 70368744177664,//x400000000000

        /// <summary>
        /// Allows the usage of additional accessory texts for combi accessories
        /// </summary>
        AdditionalTextsAccessoryCombi = 140737488355328,//x800000000000

        /// <summary>
        /// Allows the usage of additional accessory files for combi accessories
        /// </summary>
        AdditionalFilesAccessoryCombi = 281474976710656,//x1000000000000

        /// <summary>
        /// Allows the usage of an accessory flux reduction factor
        /// </summary>
        AccessoryFluxReductionFactor = 562949953421312,//x2000000000000

        /// <summary>
        /// Pragmatically disables the creation of mandatory groups;
        /// </summary>
        DisableGroupRequirements = 1125899906842624, //4000000000000

        /// <summary>
        /// Enables to assign Accessories on Lamps.
        /// </summary>
        LampAccessoryManagement = 2251799813685248,//x8000000000000

        /// <summary>
        /// Enables the Excel Export.
        /// </summary>
        ExcelExport = 4503599627370496,//x10000000000000

        /// <summary>
        /// Products will be stored separately in the database per region and will be exported region related as well.
        /// </summary>
        EnableRegionalizedProducts = 9007199254740992,//x20000000000000

        /// <summary>
        /// Enables ability to manage multiple databases
        /// </summary>
        SupportMultipleDatabases = 18014398509481984, //x40000000000000

        /// <summary>
        /// Enables the usage of the luminaires the equipment position.
        /// </summary>
        EquipmentPosition = 36028797018963968//x80000000000000

        /// <summary>
        /// Enables the export of an standard relux file.
        /// </summary>
        , StandardReluxExport = 72057594037927936

        /// <summary>
        /// Enables the optional article number (is accessible without article number)
        /// </summary>
        , OptionalArticleNumber = 144115188075855872

        /// <summary>
        /// Enables the dynamic rulepack module
        /// </summary>
        , DynamicAttributeRules = 288230376151711744

        /// <summary>
        /// Enables the dx-lamp export for DIALux 4.12
        /// </summary>
        , DxLampExport = 576460752303423488 //x0800000000000000

        /// <summary>
        /// Write the shape name given in the Maintenance Factor module into the Case Shape field in the Photometric File Export Options
        /// </summary>
        , UseLeoShapeAsCaseShapeInPhotometryExportOption = 1152921504606846976 //x1000000000000000

        /// <summary>
        /// Big Export option where an ULD file for each luminaire contained in the project should be exported.
        /// </summary>
        , ExportULDforEachEquipment = 2305843009213693952
        /// <summary>
        /// This EXPERIMENTAL feature requires additional webservice functions in the AGRServer which the users database must be added to.
        /// </summary>
        , DialProvedLabel = 4611686018427387904 //x4000000000000000
        
        /// <summary>
        /// Enables the IFC Export functions in the DIALux product link module.
        /// </summary>
        , IfcExport = 9223372036854775808 //x8000000000000000
    }

    /// <summary>
    /// Features that are disabled or only enabled in DEMO or Playout Builds
    /// </summary>
    [System.Flags]
    public enum LicenseFeatures1_1 : ulong
    {
        /// <summary>
        /// Enable capability to write rotated photometry
        /// </summary>
        EnablePhotometryRotationForExport = 1, //x00000001

        /// <summary>
        /// Feature to write all accessorys to the user_properties instead of just the first accessory.
        /// </summary>
        WriteAccessoryInfoToUserProperties = 2 //x00000002
    }

    /// <summary>
    /// Features that are disabled or only enabled in DEMO or Playout Builds
    /// </summary>
    [System.Flags]
    public enum LicenseFeatures2 : ulong
    {

        /// <summary>
        /// Allow user to edit the group names and not create the A,B,C,... automatically
        /// </summary>
        GroupNamesEdit = 1 //x00000001
    }

    /// <summary>
    /// Features that are disabled or only enabled in DEMO or Playout Builds
    /// </summary>
    [System.Flags]
    public enum LicenseFeatures3 : ulong
    {
        /// <summary>
        /// No restrictions
        /// </summary>
        Demo = 1,//x0000000000000001

        /// <summary>
        /// Only for demo applications installations Showroom Database for the DIAL Lighting Architect
        /// </summary>
        LampMode = 2,

        /// <summary>
        /// Only for demo applications installations Showroom Database for the LUMsearch Lighting Search Engine
        /// </summary>
        LumSearchMode = 4,

        /// <summary>
        /// Only for demo applications installations Showroom Database for the LUMsearch Lighting Search Engine
        /// download the DB via ftp server. REQUIRES "FTPUSER" (19187) and "FTPPWD" (97283) in the application
        /// configuration file.
        /// </summary>
        FTPUpload = 8,

        /// <summary>
        /// Enable capability to write rotated photometry to ProductMaintanceLCI.
        /// </summary>
        EnablePhotometryRotationForExport = 16,//x0000000000000010

        /// <summary>
        /// Feature to write all accessorys to the user_properties instead of just the first accessory.
        /// </summary>
        WriteAccessoryInfoToUserProperties = 32,//x0000000000000020

        /// <summary>
        /// Disables the functionality to send products directly to DIALux or Relux.
        /// </summary>
        DisableSendToDialux = 64,//0000000000000040

        /// <summary>
        /// Disables the functionality to export to ldt files.
        /// </summary>
        DisablePhotometryExport = 128, //0000000000000080
    }

    /// <summary>
    /// Another 64-bit flag mask, of which 32 bits are used. Each name is bound to its bit, and the
    /// list is not sorted by name.
    /// </summary>
    [System.Flags]
    public enum LicenseFeatures4 : ulong
    {
        /// <summary>
        /// Stored masks depend on these bit values, so do not reorder them or fill gaps.
        /// </summary>
        L1028 = 1,
        L1029 = 2,
        L1030 = 4,
        L1031 = 8,
        L1032 = 16,
        L1033 = 32,
        L1034 = 64,
        L1035 = 128,
        L1036 = 256,
        L1038 = 512,
        L1040 = 1024,
        L1041 = 2048,
        L1043 = 4096,
        L1044 = 8192,
        L1045 = 16384,
        L1048 = 32768,
        L1049 = 65536,
        L1050 = 131072,
        L1051 = 262144,
        L1053 = 524288,
        L1055 = 1048576,
        L1060 = 2097152,
        L1061 = 4194304,
        L1062 = 8388608,
        L1063 = 16777216,
        L2052 = 33554432,
        L2057 = 67108864,
        L2067 = 134217728,
        L2070 = 268435456,
        /// <summary>
        /// Bit 29. It comes after L2070 because the bits follow the order in which they were added,
        /// not the name order.
        /// </summary>
        L1054 = 536870912,
        L1042 = 1073741824,
        L1066 = 2147483648
    }
}
namespace Structure
{
    /// <summary>
    /// The host tool shell. It sets manufacturer branding and loads sidebar content.
    /// </summary>
    public interface ITool
    {
        void SetManufName( string name );
        void SetManufLogo( byte [] content );
        /// <summary>
        /// Setting e.Cancel lets a handler stop the sidebar item from loading.
        /// </summary>
        void LoadContent( string sideBarIdentifier, System.ComponentModel.CancelEventArgs e );
        void ActivateSideBarItems();
        void LoadLuminaireManagementWithRegionTab();
    }
}
namespace Structure
{
    /// <summary>
    /// Values are powers of two but there is no [Flags] attribute. Combinations such as 3 and the
    /// default value 0 have no name.
    /// </summary>
    public enum LightDirection 
    {
        Down = 1,
        Front = 2,
        Side = 4,
    }
}
namespace Structure
{
    /// <summary>
    /// Implicit values 0 to 4, with Simple as the default. Inserting a member shifts every later
    /// value.
    /// </summary>
    public enum LuminaireType 
    {
        Simple,
        SimpleWithModel,
        SimpleLED,
        SimpleWithModelLED,
        Complex,
    }
}
namespace Structure
{
    /// <summary>
    /// A const is copied into every assembly that uses it at compile time. Rebuild those assemblies
    /// after changing it.
    /// </summary>
    public static class TemplateDbConstants 
    {
        /// <summary>
        /// The schema version of the template database. Raise it with every incremental schema
        /// change.
        /// </summary>
        public const int IncrementalDatabaseVersion = 21;
    }
}
