namespace DranoTro
{
    /// <summary>
    /// Keys, values and path pieces AltiumDesignerEDA reads. Record keys are upper case, as
    /// GetDictionary upper-cases keys and values; the Type_ values are the PartType names that
    /// CreateNetDatas and JsonPartDataConverter switch on.
    /// </summary>
    public static partial class DsnGlobal
    {
        /// <summary>
        /// The stream of the compound file that holds the records.
        /// </summary>
        public const string Key_FileHeader = "FileHeader";

        /// <summary>
        /// Record number of a record; in the header, the count of records that follow.
        /// </summary>
        public const string Key_Record = "RECORD";
        public const string Key_RECORD = "RECORD";

        public const string Key_OwnerPartId = "OWNERPARTID";
        public const string Key_OwnerPartDisplayMode = "OWNERPARTDISPLAYMODE";
        public const string Key_LibReference = "LIBREFERENCE";
        public const string Key_PartCount = "PARTCOUNT";
        public const string Key_CurrentPartId = "CURRENTPARTID";
        public const string Key_SourceLibraryName = "SOURCELIBRARYNAME";
        public const string Key_LibraryPath = "LIBRARYPATH";
        public const string Key_IsMirrored = "ISMIRRORED";
        public const string Key_Orientation = "ORIENTATION";
        public const string Key_LocationX = "LOCATION.X";
        public const string Key_LocationY = "LOCATION.Y";
        public const string Key_CornerX = "CORNER.X";
        public const string Key_CornerY = "CORNER.Y";
        public const string Key_CornerXRadius = "CORNERXRADIUS";
        public const string Key_CornerYRadius = "CORNERYRADIUS";

        /// <summary>
        /// Followed by the point number: X1, Y1, X2...
        /// </summary>
        public const string Key_X = "X";
        public const string Key_Y = "Y";
        public const string Key_LocationCount = "LOCATIONCOUNT";

        public const string Key_Name = "NAME";
        public const string Key_Text = "TEXT";
        public const string Key_Designator = "DESIGNATOR";
        public const string Key_Electrical = "ELECTRICAL";
        public const string Key_PinConglomerate = "PINCONGLOMERATE";
        public const string Key_PinLength = "PINLENGTH";
        public const string Key_LineWidth = "LINEWIDTH";
        public const string Key_Color = "COLOR";
        public const string Key_AreaColor = "AREACOLOR";
        public const string Key_TextColor = "TEXTCOLOR";
        public const string Key_IsSolid = "ISSOLID";
        public const string Key_Radius = "RADIUS";
        public const string Key_SecondaryRadius = "SECONDARYRADIUS";
        public const string Key_StartAngle = "STARTANGLE";
        public const string Key_EndAngle = "ENDANGLE";
        public const string Key_XSize = "XSIZE";
        public const string Key_YSize = "YSIZE";
        public const string Key_Style = "STYLE";
        public const string Key_IOType = "IOTYPE";
        public const string Key_DistanceFromTop = "DISTANCEFROMTOP";
        public const string Key_Width = "WIDTH";
        public const string Key_Height = "HEIGHT";
        public const string Key_PowerStyle = "POWERSTYLE";
        public const string Key_ShowNetName = "SHOWNETNAME";
        public const string Key_IsCrossSheetConnector = "ISCROSSSHEETCONNECTOR";
        public const string Key_CustomX = "CUSTOMX";
        public const string Key_CustomY = "CUSTOMY";
        public const string Key_ModelName = "MODELNAME";

        public const string Str_True = "T";
        public const string Str_NoSourceLibrary = "*";

        /// <summary>
        /// Parameter names (record 41), upper case like every value.
        /// </summary>
        public const string Str_ValueParameter = "VALUE";
        public const string Str_SheetNumberParameter = "SHEETNUMBER";

        /// <summary>
        /// "#RRGGBB": the prefix, then each colour byte as two hex digits.
        /// </summary>
        public const string Str_ColorPrefix = "#";
        public const string Fmt_ColorByte = "{0:X2}";
        public const string Str_DefaultColor = "#0000FF";

        /// <summary>
        /// The fill style CreateNetDatas draws filled.
        /// </summary>
        public const string Str_FillSolid = "Color";

        public const string Str_DefaultPinType = "Passive";
        public const string Str_PinType = "LINE";

        /// <summary>
        /// A port's package is the prefix, its IO type, then its height, width and name, each after the separator.
        /// </summary>
        public const string Str_PortPackagePrefix = "PORT";
        public const string Str_PortPackageSeparator = "_";
        public const string Str_SheetEntryPackage = "SHEETENTRY";
        public const string Str_SheetEntryValue = "SHEETENTRY";

        public const string Fmt_UnknownRecord = "Unknown record {0}";

        public const string Type_Part = "Part";
        public const string Type_Pin = "Pin";
        public const string Type_Line = "Line";
        public const string Type_Wire = "Wire";
        public const string Type_Box = "Box";
        public const string Type_Ellipse = "Ellipse";
        public const string Type_Svg = "Svg";
        public const string Type_Text = "Text";
        public const string Type_Junction = "Junction";
        public const string Type_Port = "Port";
        public const string Type_OffSheet = "OffPage";
        public const string Type_Power = "Ground";

        /// <summary>
        /// SVG path pieces. An arc is "M x y A rx ry 0 large 1 x y": the sweep runs from the start
        /// angle to the end angle.
        /// </summary>
        public const string Svg_Space = " ";
        public const string Svg_Move = "M";
        public const string Svg_LineTo = " L";
        public const string Svg_Curve = " C";
        public const string Svg_Close = " Z";
        public const string Svg_Arc = " A ";
        public const string Svg_ArcFlags = " 0 ";
        public const string Svg_ArcSweep = " 1 ";

        /// <summary>
        /// Port outlines (PortBoxSvg, PortArrowSvg), each piece followed by a number.
        /// </summary>
        public const string Svg_PortStart = "M0 ";
        public const string Svg_PortLineTo = " L";
        public const string Svg_PortEdge = " L0 ";
        public const string Svg_PortEdgeAlt = " L-5 0 L0 ";
        public const string Svg_PortArrowStart = "M5 ";
        public const string Svg_PortArrowA = " 0 L";
        public const string Svg_PortArrowB = " L5 ";
        public const string Svg_PortArrowC = " L0 0 L5 ";

        public const string Svg_SheetEntry = "M0 5 L20 5 L25 0 L20 -5 L0 -5 Z";

        /// <summary>
        /// Off-sheet connector symbols: a stem and two chevrons, pointing away (style 0) or back
        /// (style 1).
        /// </summary>
        public const string Svg_OffSheetStyle0A = "M0 0 L5 0";
        public const string Svg_OffSheetStyle0B = "M5 -5 L10 0 L5 5";
        public const string Svg_OffSheetStyle0C = "M10 -5 L15 0 L10 5";
        public const string Svg_OffSheetStyle1A = "M0 0 L5 0";
        public const string Svg_OffSheetStyle1B = "M10 -5 L5 0 L10 5";
        public const string Svg_OffSheetStyle1C = "M15 -5 L10 0 L15 5";

        /// <summary>
        /// Power symbols drawn as paths: an arrow (1), a triangle (5), an earth (6) and a double
        /// arrow (7), each on a stem from the origin.
        /// </summary>
        public const string Svg_PowerStyle1 = "M0 0 L10 0 M10 -5 L15 0 L10 5 Z";
        public const string Svg_PowerStyle5 = "M0 0 L10 0 M10 -10 L10 10 L20 0 Z";
        public const string Svg_PowerStyle6A = "M0 0 L10 0";
        public const string Svg_PowerStyle6B = "M10 -10 L10 10";
        public const string Svg_PowerStyle6C = "M10 -10 L15 -15 M10 0 L15 -5 M10 10 L15 5";
        public const string Svg_PowerStyle7A = "M0 0 L10 0";
        public const string Svg_PowerStyle7B = "M10 -5 L15 0 L10 5";
        public const string Svg_PowerStyle7C = "M15 -5 L20 0 L15 5";

        /// <summary>
        /// Package name of the power symbol of each style.
        /// </summary>
        public const string Pkg_PowerStyle0 = "POWERSTYLE0";
        public const string Pkg_PowerStyle1 = "POWERSTYLE1";
        public const string Pkg_PowerStyle2 = "POWERSTYLE2";
        public const string Pkg_PowerStyle3 = "POWERSTYLE3";
        public const string Pkg_PowerStyle4 = "POWERSTYLE4";
        public const string Pkg_PowerStyle5 = "POWERSTYLE5";
        public const string Pkg_PowerStyle6 = "POWERSTYLE6";
        public const string Pkg_PowerStyle7 = "POWERSTYLE7";
        public const string Pkg_PowerStyle8 = "POWERSTYLE8";
        public const string Pkg_PowerStyle9 = "POWERSTYLE9";
        public const string Pkg_PowerStyle10 = "POWERSTYLE10";
    }
}
