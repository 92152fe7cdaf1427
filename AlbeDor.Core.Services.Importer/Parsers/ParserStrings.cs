namespace AlbeDor.Core.Services.Importer.Parsers
{
    /// <summary>
    /// Ldt-file words.
    /// </summary>
    internal static class ParserStrings
    {
        #region LDT-file words.
        /// <summary>
        /// «Стандарт».
        /// </summary>
        internal const string Standard = "Standard";

        /// <summary>
        /// «Дата».
        /// </summary>
        internal const string Date = "Date";

        /// <summary>
        /// «Светильник».
        /// </summary>
        internal const string Lumcat = "Lumcat";

        /// <summary>
        /// «Прибор».
        /// </summary>
        internal const string Luminaire = "Luminaire";

        /// <summary>
        /// «Лампа».
        /// </summary>
        internal const string Lamp = "Lamp";

        /// <summary>
        /// «Другое».
        /// </summary>
        internal const string Other = "Other";

        /// <summary>
        /// «Тест».
        /// </summary>
        internal const string Test = "Test";

        /// <summary>
        /// «ТестИзг».
        /// </summary>
        internal const string LdtTest = "LdtTest";

        /// <summary>
        /// «ИспытатЛаборатория».
        /// </summary>
        internal const string Testlab = "Testlab";

        /// <summary>
        /// «КолЛамп».
        /// </summary>
        internal const string LampNum = "LampNum";

        /// <summary>
        /// «ТипФотометрии».
        /// </summary>
        internal const string PhotometryType = "PhotometryType";

        /// <summary>
        /// «Длина».
        /// </summary>
        internal const string Width = "Width";

        /// <summary>
        /// «ШиринаИзг».
        /// </summary>
        internal const string LdtWidth = "LdtWidth";

        /// <summary>
        /// «Ширина».
        /// </summary>
        internal const string Length = "Length";

        /// <summary>
        /// «ДлинаИзг».
        /// </summary>
        internal const string LdtLength = "LdtLength";

        /// <summary>
        /// «Высота».
        /// </summary>
        internal const string Height = "Height";

        /// <summary>
        /// «ВысотаИзг».
        /// </summary>
        internal const string LdtHeight = "LdtHeight";

        /// <summary>
        /// «КоэфПуск».
        /// </summary>
        internal const string BallastCoeff = "BallastCoeff";

        /// <summary>
        /// «Мощность».
        /// </summary>
        internal const string FullPower = "FullPower";

        /// <summary>
        /// «ВольтАмперы».
        /// </summary>
        internal const string PowerWoltAmps = "PowerWoltAmps";

        /// <summary>
        /// «РасчетноеПоложение».
        /// </summary>
        internal const string DesignAttitude = "DesignAttitude";

        /// <summary>
        /// «ЧислоПолуплоскостей».
        /// </summary>
        internal const string PolarCount = "PolarCount";

        /// <summary>
        /// «ЧислоУглов».
        /// </summary>
        internal const string AzimutCount = "AzimutCount";

        /// <summary>
        /// «Световойпоток».
        /// </summary>
        internal const string Flux = "Flux";

        /// <summary>
        /// «Эквивалент1».
        /// </summary>
        internal const string Shape = "Shape";

        /// <summary>
        /// «ВтутрьВнаружу».
        /// </summary>
        internal const string LumAreaBase = "LumAreaBase";

        /// <summary>
        /// «Эквивалент2».
        /// </summary>
        internal const string LumAreaSide = "LumAreaSide";

        /// <summary>
        /// «Эквивалент3».
        /// </summary>
        internal const string LumAreaEnd = "LumAreaEnd";

        /// <summary>
        /// «Эквивалент3».
        /// </summary>
        internal const string ColorConstant = "LumAreaEnd";

        /// <summary>
        /// «ЗначВремен»
        /// </summary>
        internal const string ColorTemperature = "ColorTemperature";

        /// <summary>
        /// «ТипМн»
        /// </summary>
        internal const string Ityp = "Ityp";

        /// <summary>
        /// «ТипСимм»
        /// </summary>
        internal const string SymmetryType = "SymmetryType";

        /// <summary>
        /// «Комплектность»
        /// </summary>
        internal const string SetsOfLamps = "SetsOfLamps";

        /// <summary>
        /// «Вниз»
        /// </summary>
        internal const string DownwardFluxFraction = "DownwardFluxFraction";

        /// <summary>
        /// «ЭкспонЁмкость»
        /// </summary>
        internal const string LightOutputRatioLuminaire = "LightOutputRatioLuminaire";

        /// <summary>
        /// «МаштабМн»
        /// </summary>
        internal const string Multiplier = "Multiplier";

        /// <summary>
        /// «ВысотаЕще»
        /// </summary>
        internal const string HeightOfAreaC = "HeightOfAreaC";

        /// <summary>
        /// Keys for the photometry file fields; each value is the name under which a parsed field
        /// is stored.
        /// </summary>
        internal const string TiltOrientation = "TiltOrientation";

        #endregion

        #region IES-words.

        /// <summary>
        /// «TEST»
        /// </summary>
        internal const string IesTest = "TEST";

        /// <summary>
        /// «DATE»
        /// </summary>
        internal const string IesDate = "DATE";

        /// <summary>
        /// «DATA»
        /// </summary>
        internal const string IesData = "DATA";

        /// <summary>
        /// «ISSUEDATE»
        /// </summary>
        internal const string IesIssueDate = "ISSUEDATE";

        /// <summary>
        /// «MANUFAC»
        /// </summary>
        internal const string IesManufac = "MANUFAC";

        /// <summary>
        /// «LUMCAT»
        /// </summary>
        internal const string IesLumcat = "LUMCAT";

        /// <summary>
        /// «LUMINAIRE»
        /// </summary>
        internal const string IesLuminaire = "LUMINAIRE";

        /// <summary>
        /// «LAMPCAT»
        /// </summary>
        internal const string IesLampcat = "LAMPCAT";

        /// <summary>
        /// «LAMP»
        /// </summary>
        internal const string IesLamp = "LAMP";

        /// <summary>
        /// «TESTLAB»
        /// </summary>
        internal const string IesTestlab = "TESTLAB";

        /// <summary>
        /// «OTHER»
        /// </summary>
        internal const string IesOther = "OTHER";

        /// <summary>
        /// «MORE»
        /// </summary>
        internal const string IesMore = "MORE";

        /// <summary>
        /// «_ABSOLUTELUMENS»
        /// </summary>
        internal const string IesAbsoluteLumens = "_ABSOLUTELUMENS";

        /// <summary>
        /// «TILT»
        /// </summary>
        internal const string IesTilt = "TILT";

        /// <summary>
        /// «NONE»
        /// </summary>
        internal const string IesNone = "NONE";

        /// <summary>
        /// «INCLUDE»
        /// </summary>
        internal const string IesInclude = "INCLUDE";

        /// <summary>
        /// «NEARFIELD»
        /// </summary>
        internal const string IesNearfield = "NEARFIELD";

        /// <summary>
        /// «BALAST»
        /// </summary>
        internal const string IesBalast = "BALAST";

        /// <summary>
        /// «BALASTCAT»
        /// </summary>
        internal const string IesBalastcat = "BALASTCAT";

        /// <summary>
        /// «MAINCAT»
        /// </summary>
        internal const string IesMaincat = "MAINCAT";

        /// <summary>
        /// «DISTRIBUTION»
        /// </summary>
        internal const string IesDistribution = "DISTRIBUTION";

        /// <summary>
        /// «FLASHAREA»
        /// </summary>
        internal const string IesFlashArea = "FLASHAREA";

        /// <summary>
        /// «COLORCONSTANT»
        /// </summary>
        internal const string IesColorConstant = "COLORCONSTANT";

        /// <summary>
        /// «SEARCH»
        /// </summary>
        internal const string IesSearch = "SEARCH";
        #endregion

        #region Common words.

        /// <summary>
        /// «TEST, ТЕСТ».
        /// </summary>
        internal const string TestString = "TestString";

        /// <summary>
        /// «DATEALTERNATE».
        /// </summary>
        internal const string DataString1 = "DataString1";

        /// <summary>
        /// «TIMEALTERNATE».
        /// </summary>
        internal const string DataString2 = "DataString2";

        /// <summary>
        /// «НДаннФС».
        /// </summary>
        internal const string NumberOfAngles = "NumberOfAngles";
        #endregion

        #region 3D geometry.

        /// <summary>
        /// «Свечение».
        /// </summary>
        internal const string LuminousGeometry = "LuminousGeometry";
        #endregion


    }
}
