/*
 * Helpers of the static partial ULDEngine class. They read a luminaire article's geometry tree
 * into data items, light emitting objects (LEOs) and lamp data, and check photometries before a
 * product is built. They reconcile LEO shape, size, position and rotation with model descriptions
 * loaded from M3D or M4D files through the toolbox, and attach filters to a product's filter
 * controller. The structure is walked GetDataItems → GetDataItem → GetLEO → GetLampData, and
 * HasArticleInvalidPhotometries reuses that walk before any product is created, sent, returned as
 * bytes or saved. UseM3DToolBox and _minErrorClass are static state shared by every caller.
 * Failures go to WriteUldLog, which tags the exception so outer handlers do not log it twice.
 */
namespace Structure {
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System;
    using System.Windows.Forms;
    using System.IO;
    using Dial.PhotometrySuite.Core;
    using Dial.PhotometrySuite.Core.BaseFormat;
    using System.Xml.Serialization;
    using CSpectrumUtilities;
    using Dial.Dialux.LuminaireDataTools;
    using Dial.Dialux.UnifiedLuminaireData;
    using IFilterController = Dial.Dialux.UnifiedLuminaireData.IFilterController;
    using StructureEnums;
    using Structure.PhotometryCorrection.Implementation;
    using Dial.Dialux.M3DToolBox;

    public static partial class ULDEngine
    {
        /// <summary>
        /// Gates the model reads in GetLeoGeometryValuesFromM3D and GetLeoGeometryValuesFromM4D;
        /// when false they return empty dictionaries without touching the file. The correction
        /// methods for M3D and M4D do not check it.
        /// </summary>
        public static bool UseM3DToolBox { get; set; }
        /// <summary>
        /// Not read anywhere.
        /// </summary>
        private static bool NoSpectrum = false;
        public static bool IgnoreRotationOrder = false;
        private const string m_MinRequiredDLX = "4.8.0.0";
        /// <summary>
        /// Threshold used by WriteUldLog: entries whose ErrorClass compares lower than this value
        /// are dropped before any file access. It starts at Warning and is exposed through
        /// MinErrorClassToLog.
        /// </summary>
        private static Structure.ErrorClass _minErrorClass = Structure.ErrorClass.Warning;
        public static ErrorClass MinErrorClassToLog
        {
            get { return _minErrorClass; }
            set { _minErrorClass = value; }
        }
        /// <summary>
        /// Exposes the constant m_MinRequiredDLX; it has no setter, so it stays fixed for the whole
        /// run.
        /// </summary>
        public static string MinRequiredDLXVersion
        {
            get
            {
                return m_MinRequiredDLX;
            }
        }

        /// <summary>
        /// The static constructor runs before the class is first used, so UseM3DToolBox starts as
        /// true even though an auto-property would otherwise default to false.
        /// </summary>
        static ULDEngine()
        {
            UseM3DToolBox = true;
        }

        #region GetLuminaireData
        /// <summary>
        /// Returns the first direct geometry with the Filter subtype, or null. Nested combinations
        /// and optional geometry groups are not searched; GetLEO collects optional filters in its
        /// own loop.
        /// </summary>
        private static Filter GetFilter(GeometryCombi geoCombi)
        {
            foreach (Geometry g in geoCombi.Geometries)
            {
                if (g.NodeSubType == (int)StructureEnums.SubTypeGeometry.Filter)
                {
                    return (Filter)g;
                }
            }
            return null;
        }

        /// <summary>
        /// Throwing overload: a combination without complete lamp data raises ArgumentException
        /// instead of returning null.
        /// </summary>
        private static LampData GetLampData(GeometryCombi geoCombi)
        {
            return GetLampData(geoCombi, true);
        }

        /// <summary>
        /// Scans only the direct geometries, and each match overwrites the previous one, so the
        /// last Equipment, Lamp and Module found win. Lamp and Module are matched by node type or
        /// subtype and are marked LinkOnly on the structure objects themselves. Equipment and
        /// Module are matched by NodeSubType and NodeType respectively, so their checks differ.
        /// </summary>
        private static LampData GetLampData(GeometryCombi geoCombi, bool throwException)
        {
            LampData result = new LampData();
            foreach (Geometry g in geoCombi.Geometries)
            {
                if (g.NodeSubType == (int)StructureEnums.SubTypeGeometry.Equipment)
                {
                    result.Equip = (Equipment)g;
                }
                if (g.NodeSubType == (int)StructureEnums.SubTypeGeometry.Lamp)
                {
                    result.Lamp = (LampGeometry)g;
                    result.Lamp.LinkOnly = true;
                }
                if (g.NodeType == (int)NodeTypePhoto.Module)
                {
                    result.Module = (Module)g;
                    result.Module.LinkOnly = true;
                }
            }
            // Success needs an equipment plus a lamp or a module. For example, equipment with a
            // module but no lamp is accepted, while a lone lamp fails and gives null or an
            // exception depending on throwException.
            if (result.Equip != null && (result.Lamp != null || result.Module != null))
            {
                return result;
            }
            else if (throwException)
            {
                throw new ArgumentException("No LampData found");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Throwing overload: a combination that does not form a complete LEO raises
        /// ArgumentException.
        /// </summary>
        public static LEO GetLEO(GeometryCombi geoCombi)
        {
            return GetLEO(geoCombi, true);
        }

        /// <summary>
        /// Builds one LEO from a combination. The surface and the mandatory filter come from its
        /// direct geometries, optional filters from its optional geometry groups, mandatory lamp
        /// data from the first complete child combination, and optional lamp data from child
        /// combinations and optional combination groups.
        /// </summary>
        public static LEO GetLEO(GeometryCombi geoCombi, bool throwException)
        {
            LEO result = new LEO();
            // Index of the current GeometryCombiOptional group. It is incremented before use, so
            // the first group tags its lamp data with OptionalID 0, the second with 1, and so on.
            int iOptional = -1;
            foreach (Geometry g in geoCombi.Geometries)
            {
                // Only the first direct geometry with the light emitting surface subtype is used;
                // later ones are ignored.
                if (g.NodeSubType == (int)StructureEnums.SubTypeGeometry.LightEmittingSurface)
                {
                    result.LightEmittingSurface = (PhotometricGeometry)g;
                    break;
                }
            }
            result.Filter = GetFilter(geoCombi);
            // Only the direct geometries of each optional group are inspected, and every Filter
            // found there is added, duplicates included.
            foreach (GeometryOptional go in geoCombi.GeometryOptionals)
            {
                foreach (Geometry g in go.Geometries)
                {
                    if (g is Filter)
                    {
                        result.FilterOptionals.Add((Filter)g);
                    }
                }
            }
            // The first child with complete lamp data becomes the mandatory LampData and ends this
            // loop. Later children are not looked at, not even for their optional lamps.
            foreach (GeometryCombi gc in geoCombi.GeometryCombis)
            {
                LampData data = GetLampData(gc, false);
                if (data != null)
                {
                    result.LampData = data;
                    break;
                }
                else
                {
                    // A child without complete lamp data can still supply optional lamps. Each
                    // lamp in its optional geometry groups is paired with the child's last
                    // equipment. No OptionalID is assigned to these entries, and the lamp is not
                    // marked LinkOnly here.
                    Equipment equipment = null;
                    foreach (Geometry geometry in gc.Geometries)
                    {
                        // A geometry counts only when it is a geometry node of subtype Equipment.
                        if (geometry.NodeType == (int)StructureEnums.Nodes.Geometry && geometry.NodeSubType == (int)StructureEnums.SubTypeGeometry.Equipment)
                        {
                            equipment = (Equipment)geometry;
                        }
                    }
                    if (equipment != null)
                    {
                        foreach (GeometryOptional opt in gc.GeometryOptionals)
                        {
                            foreach (Geometry geometry in opt.Geometries)
                            {
                                if (geometry.NodeType == (int)Nodes.Geometry && geometry.NodeSubType == (int)SubTypeGeometry.Lamp)
                                {
                                    LampData optionalLampData = new LampData();
                                    optionalLampData.Equip = equipment;
                                    optionalLampData.Lamp = (LampGeometry)geometry;
                                    result.LampDataOptionals.Add(optionalLampData);
                                }
                            }
                        }
                    }
                }
            }
            // Every child of an optional combination group that has complete lamp data is added as
            // optional lamp data, tagged with the index of its group.
            foreach (GeometryCombiOptional geoOpt in geoCombi.GeometryCombiOptionals)
            {
                iOptional++;
                foreach (GeometryCombi gc in geoOpt.GeometryCombis)
                {
                    LampData data = GetLampData(gc, false);
                    if (data != null)
                    {
                        data.OptionalID = iOptional;
                        result.LampDataOptionals.Add(data);
                    }
                    // This runs whether or not GetLampData succeeded for the child. One child can
                    // therefore yield both a tagged entry and untagged entries for lamps in its
                    // optional geometry groups.
                    Equipment equipment = null;
                    foreach (Geometry geometry in gc.Geometries)
                    {
                        if (geometry.NodeType == (int)Nodes.Geometry && geometry.NodeSubType == (int)SubTypeGeometry.Equipment)
                        {
                            equipment = (Equipment)geometry;
                        }
                    }
                    if (equipment != null)
                    {
                        foreach (GeometryOptional opt in gc.GeometryOptionals)
                        {
                            foreach (Geometry geometry in opt.Geometries)
                            {
                                if (geometry.NodeType == (int)Nodes.Geometry && geometry.NodeSubType == (int)SubTypeGeometry.Lamp)
                                {
                                    LampData optionalLampData = new LampData();
                                    optionalLampData.Equip = equipment;
                                    optionalLampData.Lamp = (LampGeometry)geometry;
                                    result.LampDataOptionals.Add(optionalLampData);
                                }
                            }
                        }
                    }
                }
            }
            // A LEO needs a surface and at least one lamp data, mandatory or optional. For
            // example, a surface with only optional lamps is accepted, while lamp data without a
            // surface is rejected.
            if (result.LightEmittingSurface != null && (result.LampData != null || result.LampDataOptionals.Count > 0))
            {
                return result;
            }
            else if (throwException)
            {
                throw new ArgumentException("No LEO found");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Throwing overload: a combination without a DataItemGeometry raises ArgumentException.
        /// </summary>
        public static DataItem GetDataItem(GeometryCombi geoCombi)
        {
            return GetDataItem(geoCombi, true);
        }

        /// <summary>
        /// Only the first direct DataItemGeometry decides success. A data item whose children give
        /// no LEO is still returned, with an empty LEOList.
        /// </summary>
        public static DataItem GetDataItem(GeometryCombi geoCombi, bool throwException)
        {
            DataItem result = new DataItem();
            foreach (Geometry g in geoCombi.Geometries)
            {
                if (g.NodeSubType == (int)StructureEnums.SubTypeGeometry.DataItemGeometry)
                {
                    result.Geo = g;
                    break;
                }
            }
            foreach (GeometryCombi gc in geoCombi.GeometryCombis)
            {
                // With throwException false, incomplete children give null. The empty catch also
                // drops any exception from a malformed child, such as a failed cast, so one bad
                // child does not stop the rest.
                try
                {
                    LEO leo = GetLEO(gc, false);
                    if (leo != null)
                    {
                        result.LEOList.Add(leo);
                    }
                }
                catch
                {
                }
            }
            if (result.Geo != null)
            {
                return result;
            }
            else if (throwException)
            {
                throw new ArgumentException("No DataItem found");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Collects data items in two passes: direct DataItemGeometry geometries of the article,
        /// then child combinations that GetDataItem accepts. The list is never null but may be
        /// empty.
        /// </summary>
        public static List<DataItem> GetDataItems(Article article)
        {
            List<Structure.DataItem> result = new List<Structure.DataItem>();
            foreach (Geometry g in article.Geometries)
            {
                // A fresh item is made for every geometry and kept only when the subtype matched,
                // so every kept item has a non-null Geo and starts with no LEOs.
                Structure.DataItem item = new Structure.DataItem();
                if (g.NodeSubType == (int)StructureEnums.SubTypeGeometry.DataItemGeometry)
                {
                    item.Geo = g;
                }
                if (item.Geo != null)
                {
                    result.Add(item);
                }
            }
            // LEOs in the article's direct child combinations are attached only when exactly one
            // direct data item exists. With zero or several, these LEOs are not attached to any
            // item.
            if (result.Count == 1)
            {
                foreach (GeometryCombi gc in article.GeometryCombis)
                {
                    try
                    {
                        LEO leo = GetLEO(gc, false);
                        if (leo != null)
                        {
                            result[0].LEOList.Add(leo);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // The same child combinations are walked again as data item candidates. A combination
            // without its own DataItemGeometry gives null here, so a plain LEO combination is used
            // only by the pass above.
            foreach (GeometryCombi gc in article.GeometryCombis)
            {
                try
                {
                    DataItem item = GetDataItem(gc, false);
                    if (item != null)
                    {
                        result.Add(item);
                    }
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Counts how often each language ID appears, taking each entry's own LangID and each
        /// translation key. It returns every ID that reaches the highest count, in dictionary
        /// order. Example: entry 1 has LangID 1 with translation 2, and entry 2 has LangID 1 with
        /// translations 2 and 3. The counts are 1→2, 2→2, 3→1, so the result is [1, 2]. With no
        /// entries the result is empty.
        /// </summary>
        public static List<int> GetCompleteLanguages(BasicObject input)
        {
            List<int> result = new List<int>();
            Dictionary<int, int> alllanguages = new Dictionary<int, int>();
            int maxhits = 0;
            foreach (LanguageDependentInformation i in input.LangDepInfos)
            {
                if (alllanguages.ContainsKey(i.LangID))
                {
                    alllanguages[i.LangID]++;
                }
                else
                {
                    alllanguages[i.LangID] = 1;
                }
                foreach (int j in i.Translations.Keys)
                {
                    if (alllanguages.ContainsKey(j))
                    {
                        alllanguages[j]++;
                    }
                    else
                    {
                        alllanguages[j] = 1;
                    }
                }
            }
            // Finds the highest count. It stays 0 only when the dictionary is empty, and then the
            // next loop adds nothing.
            maxhits = 0;
            foreach (int j in alllanguages.Keys)
            {
                if (alllanguages[j] > maxhits)
                {
                    maxhits = alllanguages[j];
                }
            }
            foreach (int j in alllanguages.Keys)
            {
                if (alllanguages[j] == maxhits)
                {
                    result.Add(j);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the distinct language IDs; the dictionary serves as a set whose key and value
        /// are equal. The list follows dictionary enumeration order, not numeric order.
        /// </summary>
        public static List<int> GetAllLanguageIds(BasicObject obj, bool recursive)
        {
            Dictionary<int, int> temp = new Dictionary<int, int>();
            GetAllLanguageIds(obj, recursive, ref temp);
            if (temp == null) { return new List<int>(); }
            return new List<int>(temp.Keys);
        }

        /// <summary>
        /// Non-recursive overload: only the object's own language data is read, not its sub-nodes.
        /// </summary>
        public static List<int> GetAllLanguageIds(BasicObject obj)
        {
            return GetAllLanguageIds(obj, false);
        }

        /// <summary>
        /// Accumulates into the dictionary passed by ref, which all recursive calls share. A Group
        /// is read through the LanguageDependentInformation items in its ContentList; other objects
        /// are read through LangDepInfos. A null object adds nothing.
        /// </summary>
        private static void GetAllLanguageIds(BasicObject obj, bool recursive, ref Dictionary<int, int> languageIds)
        {
            if (obj == null)
            {
                return;
            }

            if (languageIds == null)
            {
                languageIds = new Dictionary<int, int>();
            }

            if (obj is Group)
            {
                foreach (var item in ((Group)obj).ContentList)
                {
                    var langInfo = item.Content as LanguageDependentInformation;
                    if (langInfo != null)
                    {
                        languageIds[langInfo.LangID] = langInfo.LangID;
                        foreach (var kv in langInfo.Translations)
                        {
                            languageIds[kv.Key] = kv.Key;
                        }
                    }
                }
            }
            else
            {
                foreach (LanguageDependentInformation info in obj.LangDepInfos)
                {
                    languageIds[info.LangID] = info.LangID;
                    foreach (var translation in info.Translations)
                    {
                        languageIds[translation.Key] = translation.Key;
                    }
                }
            }

            if (recursive)
            {
                // Sub-nodes that are not BasicObject are skipped. Each visited sub-node recurses
                // with recursive set to true, so the whole subtree is covered.
                foreach (var subNode in obj.GetSubNodes())
                {
                    if (subNode is BasicObject)
                    {
                        GetAllLanguageIds((BasicObject)subNode, true, ref languageIds);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads a product from the structure file's binary content through the creator's
        /// safe-array factory. The content is passed by ref because the factory signature needs a
        /// ref object. The result is cast to IProductDisp6, and the cast throws if the product does
        /// not implement that interface.
        /// </summary>
        private static IProductDisp6 CreateUldFromFileContent(File uldFileObject)
        {
            ULDCreatorClass baseULD = new ULDCreatorClass();
            object safeArray = uldFileObject.BinaryContent;
            return (IProductDisp6)baseULD.CreateFromSafearray(ref safeArray);
        }

        /// <summary>
        /// When invalid photometries are to be ignored, the file is returned unchanged. Otherwise
        /// the I-table correction for absolute photometry is tried. On success a warning is logged
        /// with the corrected file and the corrected file is returned; on failure the input file is
        /// returned.
        /// </summary>
        private static File CorrectItablesInCaseAbsolutePhotometry(File luminairePhotometryFile, bool ignoreInvalidPhotometries)
        {
            if (ignoreInvalidPhotometries)
            {
                return luminairePhotometryFile;
            }

            var photometryModifier = new PhotometryModifier();
            File correctedPhotometryFile;
            if (photometryModifier.TryCorrectITablesInAbsolutePhotometryFile(luminairePhotometryFile, out correctedPhotometryFile))
            {
                WriteUldLog(ErrorClass.Warning, "Photometry correction error", null, correctedPhotometryFile);
            }
            else
            {
                correctedPhotometryFile = luminairePhotometryFile;
            }

            return correctedPhotometryFile;
        }

        /// <summary>
        /// Walks data items depth-first and merges LEO geometry by name; the first name seen wins.
        /// An item's own LEOs come before its children's, and a whole subtree comes before the next
        /// sibling. The optional dictionary is the accumulator shared by the recursive calls.
        /// Example: parent has "A", child has "A" and "B"; the parent's A is kept and the child's B
        /// is added.
        /// </summary>
        private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValues(List<IDataItemDisp8> dataItems, Dictionary<string, LeoGeometryValues> leoValuesResult = null)
        {
            if (leoValuesResult == null)
            {
                leoValuesResult = new Dictionary<string, LeoGeometryValues>();
            }

            for (int i = 0; i < dataItems.Count(); i++)
            {
                var dataItem = dataItems[i];
                var dataItemLeoValues = GetLeoGeometryValues(dataItem);
                foreach (var leoValue in dataItemLeoValues)
                {
                    if (!leoValuesResult.ContainsKey(leoValue.Key))
                    {
                        leoValuesResult.Add(leoValue.Key, leoValue.Value);
                    }
                }

                if (dataItem.NrDataItems > 0)
                {
                    List<IDataItemDisp8> children = new List<IDataItemDisp8>();
                    for (int j = 0; j < dataItem.NrDataItems; j++)
                    {
                        children.Add((IDataItemDisp8)dataItem.get_DataItem(j));
                    }

                    GetLeoGeometryValues(children, leoValuesResult);
                }
            }

            return leoValuesResult;
        }

        /// <summary>
        /// Reads every LEO of one data item. Size, Position and Rotation arrive as object arrays of
        /// boxed values; Cast&lt;double&gt; throws InvalidCastException if an element is not a
        /// boxed double.
        /// </summary>
        private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValues(IDataItemDisp8 uldDataItem)
        {
            Dictionary<string, LeoGeometryValues> leoValues = new Dictionary<string, LeoGeometryValues>();
            for (int k = 0; k < uldDataItem.NrLightEmittingObj; k++)
            {
                ILightEmittingObjDisp8 modelLeo = (ILightEmittingObjDisp8)uldDataItem.get_LightEmittingObj(k);

                var leoValue = new LeoGeometryValues(leoName: modelLeo.Name)
                {
                    Shape2DId = modelLeo.Shape2D != (int)Shape2D.None ? modelLeo.Shape2D : (int)Shape2D.Cylinder,
                    Size = ((object[])modelLeo.Size).Cast<double>().ToArray(),
                    Position = ((object[])modelLeo.Position).Cast<double>().ToArray(),
                    Rotation = ((object[])modelLeo.Rotation).Cast<double>().ToArray()
                };

                // The first surface with a given name is kept, as for a model's surfaces.
                if (!leoValues.ContainsKey(leoValue.LeoName))
                {
                    leoValues.Add(leoValue.LeoName, leoValue);
                }
            }
            return leoValues;
        }

        /// <summary>
        /// Loads the M3D model description from the file bytes and converts its LEO descriptions
        /// through ReadLeoValuesFromModel. The content is passed by ref as LoadSafeArray requires.
        /// The result is empty when the toolbox is disabled or the model has no LEOs.
        /// </summary>
        private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValuesFromM3D(File m3DFile)
        {
            Dictionary<string, LeoGeometryValues> result = new Dictionary<string, LeoGeometryValues>();

            if (!UseM3DToolBox)
            {
                return result;
            }

            IM3DDescr3 m3dDescr = new Dial.Dialux.M3DToolBox.M3DDescr();
            object m3DFileContent = m3DFile.BinaryContent;
            m3dDescr.LoadSafeArray(ref m3DFileContent);

            IStaticCollection leoDescrs = (IStaticCollection)m3dDescr.LEODescrs;
            List<ILEODescr> modelLeoDescriptions = new List<ILEODescr>();
            for (int i = 0; i < leoDescrs.Count; i++)
            {
                // Items of the collection are read as dynamic and converted to ILEODescr when
                // added to the typed list; an item that does not convert makes the call throw.
                dynamic element = leoDescrs[i];
                modelLeoDescriptions.Add(element);
            }

            ReadLeoValuesFromModel(modelLeoDescriptions, result);
            return result;
        }

        /// <summary>
        /// Like the M3D variant, but the LEO descriptions come from the model's data item
        /// descriptions. A non-null dataItemFilter keeps only data items whose Name equals it
        /// exactly; null keeps all. LEOs of the chosen items are merged in item order, so a name
        /// repeated across items is logged and its first value kept.
        /// </summary>
        private static Dictionary<string, LeoGeometryValues> GetLeoGeometryValuesFromM4D(File m4DFile, string dataItemFilter = null)
        {
            Dictionary<string, LeoGeometryValues> leoValuesResult = new Dictionary<string, LeoGeometryValues>();

            if (!UseM3DToolBox)
            {
                return leoValuesResult;
            }

            M4DDescr m4dDescr = new M4DDescr();
            object m4DFileContent = m4DFile.BinaryContent;
            m4dDescr.LoadSafeArray(ref m4DFileContent);
            IStaticCollection uldDataItemDescr = (IStaticCollection)m4dDescr.DataItemDescrs;
            List<IDataItemDescr3> dataItemDescriptions = new List<IDataItemDescr3>();

            List<ILEODescr> modelLeoDescriptions = new List<ILEODescr>();

            for (int i = 0; i < uldDataItemDescr.Count; i++)
            {
                dynamic uldDID = uldDataItemDescr[i];

                if (dataItemFilter == null)
                {
                    dataItemDescriptions.Add(uldDID);
                }
                else
                {
                    if (uldDID.Name == dataItemFilter)
                    {
                        dataItemDescriptions.Add(uldDID);
                    }
                }
            }

            for (int i = 0; i < dataItemDescriptions.Count; i++)
            {
                IStaticCollection uldDataItemLeoDescr = (IStaticCollection)dataItemDescriptions[i].LEODescrs;
                for (int j = 0; j < uldDataItemLeoDescr.Count; j++)
                {
                    dynamic uldLeo = uldDataItemLeoDescr[j];
                    modelLeoDescriptions.Add(uldLeo);
                }
            }
            ReadLeoValuesFromModel(modelLeoDescriptions, leoValuesResult);
            return leoValuesResult;
        }

        /// <summary>
        /// Converts model LEO descriptions into values keyed by name in the given dictionary,
        /// replacing a None shape by Cylinder. A name already present, whether from an earlier
        /// description or from the caller's dictionary, is logged as a warning and the existing
        /// value is kept.
        /// </summary>
        private static void ReadLeoValuesFromModel(List<ILEODescr> modelLeoDescriptions, Dictionary<string, LeoGeometryValues> leoValues)
        {
            foreach (ILEODescr uldLeo in modelLeoDescriptions)
            {
                var leoValue = new LeoGeometryValues(leoName: uldLeo.Name)
                {
                    Shape2DId = uldLeo.Shape2D != (int)Shape2D.None ? uldLeo.Shape2D : (int)Shape2D.Cylinder,
                    Size = ((object[])uldLeo.Size).Cast<double>().ToArray(),
                    Position = ((object[])uldLeo.Position).Cast<double>().ToArray(),
                    Rotation = ((object[])uldLeo.Rotation).Cast<double>().ToArray()
                };

                if (!leoValues.ContainsKey(leoValue.LeoName))
                {
                    leoValues.Add(leoValue.LeoName, leoValue);
                }
                else
                {
                    string msgString = "Model with ambiguous leo names: " + leoValue.LeoName;
                    WriteUldLog(ErrorClass.Warning, msgString, new InvalidOperationException(), uldLeo);
                }
            }
        }

        /// <summary>
        /// Applies geometry per LEO according to the structure surface's OverrideModelGeometryEnum.
        /// With No, a valid model size is used by name and Shape2D is then set from the structure,
        /// replacing the model's shape. With Yes, shape, valid size, position and rotation all come
        /// from the structure. Any other value leaves the LEO untouched.
        /// </summary>
        private static void OverrideLeoGeometryValues(Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, Dictionary<string, LeoGeometryValues> leoGeometryValuesFromModel)
        {
            foreach (var leoAssignment in leoAssignments)
            {
                if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.No)
                {
                    SetLeoShapeAndSize(leoAssignment.Key, leoGeometryValuesFromModel);
                    leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;
                }
                else if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.Yes)
                {
                    SetLeoShapeAndSizeFromStructureLeo(leoAssignment);
                    SetLeoPositionFromStructureLeo(leoAssignment);
                    SetLeoRotationFromStructureLeo(leoAssignment);
                    leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;
                }
            }
        }

        /// <summary>
        /// Copies the 3D shape and the three sizes from the structure data item's geometry to the
        /// ULD data item. Geo must be non-null, which holds for items produced by GetDataItem and
        /// GetDataItems.
        /// </summary>
        private static void OverrideDataItemGeometryValues(DataItem structureDataItem, IDataItemDisp8 uldDataItem)
        {
            uldDataItem.Shape3D = structureDataItem.Geo.Shape3D;
            uldDataItem.Size = new object[] { structureDataItem.Geo.SizeX, structureDataItem.Geo.SizeY, structureDataItem.Geo.SizeZ };
        }

        /// <summary>
        /// Each axis takes the Displacement of its modifier, or 0.0 when that modifier is missing.
        /// Example: ModX 0.1, ModY null, ModZ 0.2 gives position {0.1, 0.0, 0.2}.
        /// </summary>
        private static void SetLeoPositionFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
        {
            leoAssignment.Key.Position = (new object[]
            {
                    leoAssignment.Value.LightEmittingSurface.ModX != null ? leoAssignment.Value.LightEmittingSurface.ModX.Displacement : 0.0,
                    leoAssignment.Value.LightEmittingSurface.ModY != null ? leoAssignment.Value.LightEmittingSurface.ModY.Displacement : 0.0,
                    leoAssignment.Value.LightEmittingSurface.ModZ != null ? leoAssignment.Value.LightEmittingSurface.ModZ.Displacement : 0.0
            });

        }

        /// <summary>
        /// The shape is always copied. The size is copied only when IsValidLeoSize accepts it;
        /// otherwise the ULD LEO keeps its previous size.
        /// </summary>
        private static void SetLeoShapeAndSizeFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
        {
            leoAssignment.Key.Shape2D = leoAssignment.Value.LightEmittingSurface.Shape2D;
            object[] sizeNew = new object[]
            {
                leoAssignment.Value.LightEmittingSurface.SizeX,
                leoAssignment.Value.LightEmittingSurface.SizeY,
                leoAssignment.Value.LightEmittingSurface.SizeZ
            };

            if (IsValidLeoSize(sizeNew.Cast<double>().ToArray()))
            {
                leoAssignment.Key.Size = sizeNew;
            }
        }

        /// <summary>
        /// Each axis takes the BasicAngle of its modifier, or 0.0 when that modifier is missing, in
        /// the same X, Y, Z order as the position.
        /// </summary>
        private static void SetLeoRotationFromStructureLeo(KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment)
        {
            leoAssignment.Key.Rotation = (new object[]
            {
                leoAssignment.Value.LightEmittingSurface.ModX != null ? leoAssignment.Value.LightEmittingSurface.ModX.BasicAngle : 0.0,
                leoAssignment.Value.LightEmittingSurface.ModY != null ? leoAssignment.Value.LightEmittingSurface.ModY.BasicAngle : 0.0,
                leoAssignment.Value.LightEmittingSurface.ModZ != null ? leoAssignment.Value.LightEmittingSurface.ModZ.BasicAngle : 0.0
            });
        }

        /// <summary>
        /// A LEO whose name is not in the model values is left as it is. Otherwise the model shape
        /// is applied, and the model size only when valid.
        /// </summary>
        private static void SetLeoShapeAndSize(ILightEmittingObjDisp8 leo, Dictionary<string, LeoGeometryValues> leoGeometryValues)
        {
            if (!leoGeometryValues.ContainsKey(leo.Name))
            {
                return;
            }

            var leoValues = leoGeometryValues[leo.Name];
            leo.Shape2D = leoValues.Shape2DId;

            if (IsValidLeoSize(leoValues.Size))
            {
                leo.Size = leoValues.Size.Cast<object>().ToArray();
            }
        }

        /// <summary>
        /// Collects the LEO descriptions of all data items in the M4D model. Then, for each LEO not
        /// marked to override, it sets the size and rotation from the model. Position is not
        /// changed. The size comes from the model when valid, otherwise from the surface's LDC when
        /// valid, otherwise it stays unchanged.
        /// </summary>
        private static void CorrectLeoSizesAndRotationM4D(Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, File m4DFile)
        {
            M4DDescr m4DDescr = new M4DDescr();
            object m4DFileContent = m4DFile.BinaryContent;
            m4DDescr.LoadSafeArray(ref m4DFileContent);
            IStaticCollection uldDataItemDescrs = (IStaticCollection)m4DDescr.DataItemDescrs;
            List<ILEODescr> modelLeoDescriptions = new List<ILEODescr>();
            foreach (IDataItemDescr3 uldDataitemDescr in uldDataItemDescrs)
            {
                var children = ((IStaticCollection)uldDataitemDescr.LEODescrs).OfType<ILEODescr>();
                modelLeoDescriptions.AddRange(children);
            }

            // With several assignments, each LEO is matched to a model LEO by exact,
            // case-sensitive name. A LEO with no model counterpart keeps its values.
            if (leoAssignments.Count > 1)
            {
                foreach (var leoAssignment in leoAssignments)
                {
                    StringBuilder logString = new StringBuilder();
                    logString.AppendLine(leoAssignment.Key.Name);
                    for (int i = 0; i < modelLeoDescriptions.Count; i++)
                    {
                        logString.AppendLine(modelLeoDescriptions[i].Name);
                    }
                    if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.No)
                    {
                        if (modelLeoDescriptions.Any(l => l.Name.Equals(leoAssignment.Key.Name)))
                        {
                            ILEODescr modelLeoDescr = modelLeoDescriptions.First(l => l.Name.Equals(leoAssignment.Key.Name));
                            if (HasLeoValidSize(modelLeoDescr))
                            {
                                leoAssignment.Key.Size = modelLeoDescr.Size;
                            }
                            else
                            {
                                double[] size = GetLeoSizeFromLdc(leoAssignment.Value);
                                if (IsValidLeoSize(size))
                                {
                                    leoAssignment.Key.Size = size.Cast<object>().ToArray();
                                }
                            }
                            leoAssignment.Key.Rotation = modelLeoDescr.Rotation;
                        }
                    }
                }
            }
            else
            {
                // With a single assignment, the first model LEO is used whatever its name. This
                // needs at least one assignment and one model LEO; First throws
                // InvalidOperationException otherwise.
                var leoAssignment = leoAssignments.First();
                if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.No)
                {
                    ILEODescr modelLeoDescr = modelLeoDescriptions.First();
                    if (HasLeoValidSize(modelLeoDescr))
                    {
                        leoAssignment.Key.Size = modelLeoDescr.Size;
                    }
                    else
                    {
                        double[] size = GetLeoSizeFromLdc(leoAssignment.Value);
                        if (IsValidLeoSize(size))
                        {
                            leoAssignment.Key.Size = size.Cast<object>().ToArray();
                        }
                    }
                    leoAssignment.Key.Rotation = modelLeoDescr.Rotation;
                }
            }
        }

        /// <summary>
        /// Iterates the model's LEO descriptions, materialized by ToList, and applies each to the
        /// first assignment with the same LEO name. If two model descriptions share a name, both
        /// apply to the same LEO and the later one's values remain. The size fallback order matches
        /// the M4D variant.
        /// </summary>
        private static void CorrectLeoSizesAndRotationM3D(Dictionary<ILightEmittingObjDisp8, LEO> leoAssignments, File m3DFile)
        {
            IM3DDescr3 m3DDescr = new M3DDescr();
            object m3DFileContent = m3DFile.BinaryContent;
            m3DDescr.LoadSafeArray(ref m3DFileContent);
            IStaticCollection uldLeoDescrs = (IStaticCollection)m3DDescr.LEODescrs;
            foreach (ILEODescr uldLeoDescr in uldLeoDescrs.OfType<ILEODescr>().ToList())
            {
                if (leoAssignments.Any(l => l.Key.Name.Equals(uldLeoDescr.Name)))
                {
                    KeyValuePair<ILightEmittingObjDisp8, LEO> leoAssignment = leoAssignments.First(l => l.Key.Name.Equals(uldLeoDescr.Name));
                    if (leoAssignment.Value.LightEmittingSurface.OverrideModelGeometryEnum == OverrideModelGeometryEnum.No)
                    {
                        if (HasLeoValidSize(uldLeoDescr))
                        {
                            leoAssignment.Key.Size = uldLeoDescr.Size;
                        }
                        else
                        {
                            double[] size = GetLeoSizeFromLdc(leoAssignment.Value);
                            if (IsValidLeoSize(size))
                            {
                                leoAssignment.Key.Size = size.Cast<object>().ToArray();
                            }
                        }
                        leoAssignment.Key.Rotation = uldLeoDescr.Rotation;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the surface's LDC bytes into a new LEO object and returns the size it reports. The
        /// LDC must be non-null, and a non-double element makes Cast throw.
        /// </summary>
        private static double[] GetLeoSizeFromLdc(LEO leo)
        {
            var ldcPhotometry = new LightEmittingObjClass();
            object content = leo.LightEmittingSurface.LDC.BinaryContent;
            ((ILightEmittingObjDisp8)ldcPhotometry).LoadFromSafearray(ref content);
            return ((object[])((ILightEmittingObjDisp8)ldcPhotometry).Size).Cast<double>().ToArray();
        }

        /// <summary>
        /// A size that is not an object array of boxed doubles throws during conversion. That case
        /// is logged and treated as invalid, so callers fall back to the LDC size.
        /// </summary>
        private static bool HasLeoValidSize(ILEODescr leoDescr)
        {
            try
            {
                return IsValidLeoSize(((object[])leoDescr.Size).Cast<double>().ToArray());
            }
            catch (Exception e)
            {
                WriteUldLog(ErrorClass.Warning, "Invalid leo size.", e, leoDescr);
                return false;
            }
        }

        /// <summary>
        /// A size is valid when it is non-null and at most one component is exactly 0.0. Example:
        /// {1, 0.5, 0} is valid, {1, 0, 0} is not. An empty array passes, since its zero count is
        /// 0.
        /// </summary>
        private static bool IsValidLeoSize(double[] size)
        {
            if (size != null)
            {
                return size.Count(val => val.Equals(0.0)) <= 1;
            }

            return false;
        }

        /// <summary>
        /// Registers the filter with the product's filter controller, which is created on first
        /// use, and links it to the LEO through a filter relation. Both references are passed by
        /// ref, but only the objects they point to are changed.
        /// </summary>
        private static void AddFilter(ref IProductDisp6 product, ref ILightEmittingObjDisp8 leo, Filter filterObj)
        {

            // A filter without a spectrum reference is added without spectrum values.
            CSpectrumUtilities.CSpectrum spectrum = filterObj.SpectrumRef == null ? null : new CSpectrumUtilities.CSpectrum(filterObj.SpectrumRef.Content, filterObj.SpectrumRef.Label);
            // Spectra with fewer than 81 data pairs are interpolated before conversion; spectra
            // with 81 or more are used as they are.
            if (spectrum != null && spectrum.DataPairCount < 81)
            {
                spectrum = spectrum.Interpolate();
            }
            if (product.FilterController == null)
            {
                product.FilterController = new FilterControllerClass();
            }
            // The filter spectrum is always typed as transmittance; its values stay null when the
            // filter has no spectrum reference.
            _SPECTRUM uldSpectrum = new _SPECTRUM();
            uldSpectrum.Values = spectrum?.ConvertToULDValues().m_arrdIntensities;
            uldSpectrum.Type = tagSpectrumType.tagSpectrumType_Transmittance;
            Dial.Dialux.UnifiedLuminaireData.FilterObj newFilter = new Dial.Dialux.UnifiedLuminaireData.FilterObjClass();
            newFilter.ID = filterObj.ID;
            if (filterObj.SpectrumRef != null)
            {
                newFilter.SpectrumName = filterObj.SpectrumRef.Label;
            }
            try
            {
                // Language 0 gets the name's main content. Each translation key with a non-empty
                // name is set under that key cast to short. A failure is logged, and the filter is
                // still added, possibly without names.
                if (filterObj.Name != null && !String.IsNullOrEmpty(filterObj.Name.Content))
                {
                    newFilter.set_ArticleName(0, filterObj.Name.Content);
                    if (filterObj.Name.Translations != null)
                    {
                        foreach (int key in filterObj.Name.Translations.Keys)
                        {
                            if (!String.IsNullOrEmpty(filterObj.GetName(key)))
                            {
                                newFilter.set_ArticleName((short)key, filterObj.GetName(key));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteUldLog(ErrorClass.Warning, "Unable to set filter name", e, filterObj);
            }
            try
            {
                // Same pattern for the article number: content under language 0, non-empty
                // translations under their key. Failures are logged and do not stop the filter
                // from being added.
                if (filterObj.Number != null && !String.IsNullOrEmpty(filterObj.Number.Content))
                {
                    newFilter.set_ArticleNo(0, filterObj.Number.Content);
                    if (filterObj.Number.Translations != null)
                    {
                        foreach (int key in filterObj.Number.Translations.Keys)
                        {
                            if (!String.IsNullOrEmpty(filterObj.GetNumber(key)))
                            {
                                newFilter.set_ArticleNo((short)key, filterObj.GetNumber(key));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteUldLog(ErrorClass.Warning, "Unable to set filter number", e, filterObj);
            }
            newFilter.put_Spectrum(uldSpectrum);
            IFilterControllerDisp uldFilterController = (IFilterControllerDisp)product.FilterController;
            bool added = false;
            // A filter with the same ID already in the controller is not added again; the new
            // object is then used only for its ID in the relation.
            for (int i = 0; i < uldFilterController.NrFilterObj; i++)
            {
                if (((Dial.Dialux.UnifiedLuminaireData.FilterObj)uldFilterController.get_FilterObj(i)).ID == newFilter.ID)
                    added = true;
            }
            if (!added)
                uldFilterController.AddFilterObj(newFilter);

            // Each LEO has at most one relation. If one exists, the filter ID is appended to it;
            // the loop breaks on the match, so relation holds that one. Otherwise a relation is
            // created with ID equal to the current count plus one; for example, with 2 relations
            // the new one gets ID 3.
            IFilterRelationObjDisp newRelation = new FilterRelationObjClass();
            bool relationExisting = false;
            IFilterRelationObjDisp relation = null;
            for (int i = 0; i < uldFilterController.NrFilterRelationObj; i++)
            {
                relation = (IFilterRelationObjDisp)uldFilterController.get_FilterRelationObj(i);
                if (relation.LeoID == leo.ID)
                {
                    relationExisting = true;
                    break;
                }
            }
            if (!relationExisting)
            {
                newRelation.ID = uldFilterController.NrFilterRelationObj + 1;
                newRelation.LeoID = leo.ID;
                newRelation.AddFilterObjID(newFilter.ID);
                uldFilterController.AddFilterRelationObj(newRelation);
            }
            else
            {
                relation.AddFilterObjID(newFilter.ID);
            }
        }


        /// <returns>true if the input article has at least one invalid photometry. False if the input article is null or has no invalid photometry</returns>
        public static bool HasArticleInvalidPhotometries(Article article)
        {
            // Walks every LEO that GetDataItems attaches to a data item and stops at the first
            // invalid one. LEOs not attached to any item are not checked. Any exception during the
            // walk makes the method return false.
            try
            {
                if (article == null)
                {
                    return false;
                }

                var dataItems = GetDataItems(article);
                if (dataItems != null && dataItems.Count > 0)
                {
                    foreach (var dataItem in dataItems)
                    {
                        if (dataItem.LEOList != null && dataItem.LEOList.Count > 0)
                        {
                            foreach (var leo in dataItem.LEOList)
                            {
                                if (HasLeoInvalidPhotometry(leo))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // nothing to do
            }
            return false;
        }

        /// <returns>true if the photometry of the input leo cannot be read or has no luminous flux</returns>
        public static bool HasLeoInvalidPhotometry(LEO leo)
        {
            // Parses the LDC bytes with LOR return mode Tried and checks only the first LEO of the
            // parsed model. Missing LDC data, or a distribution that is not a LightDistribution,
            // counts as valid. Any exception, including a model with no LEOs, counts as invalid.
            try
            {
                if (leo != null && leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
                {
                    using (var memStream = new System.IO.MemoryStream(leo.LightEmittingSurface.LDC.BinaryContent))
                    {
                        var parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(Dial.PhotometrySuite.Core.Public.LorReturnMode.Tried);
                        var model = parser.Parse(memStream, false);
                        var existingDistribution = model.ReadModel.Leos[0].Photometry.LightDistribution as LightDistribution;

                        if (existingDistribution != null)
                        {
                            double fluxesSum = existingDistribution.IntegratedFluxes.Sum;
                            // double.Equals treats NaN as equal to NaN, unlike ==, so a NaN flux
                            // sum is caught as invalid along with a sum of exactly zero.
                            return fluxesSum.Equals(0.0) || fluxesSum.Equals(double.NaN);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks only the file's information entries, not its photometry content. The result is
        /// true when any entry has the PhotoWithMissingLOR type. A null file, missing entries or an
        /// exception give false.
        /// </summary>
        public static bool IsInvalidPhotometryFile(File photometryFile)
        {
            try
            {
                if (photometryFile != null && photometryFile.Infos != null && photometryFile.Infos.Count >= 1)
                {
                    foreach (Information information in photometryFile.Infos)
                    {
                        if (information.InformationTypeID == (Int32)StructureEnums.InformationType.PhotoWithMissingLOR)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
                // nothing to do
            }
            return false;
        }

        /// <summary>
        /// Marks the selected equipment as the default one (sort number 0) and sends the article to the project.
        /// To allow multiple exports of the very same luminaire, the article id is combined (XOR)
        /// with the hash code of the selected equipment.
        /// </summary>
        public static void CreateULDAndSendToProjectWithSelectedEquipment(Article luminaire, Equipment selectedEquipment, bool allowInvalidPhotometries = false)
        {
            // Equipments are matched by ID, not by reference: the match gets SortNo 0 and every
            // other equipment gets 1. These SortNo changes stay on the article after the method
            // returns, including when no match is found.
            bool foundSelectedEquipment = false;
            foreach (Equipment equipment in luminaire.GetEquipments())
            {
                if (equipment.ID == selectedEquipment.ID)
                {
                    equipment.SortNo = 0;
                    foundSelectedEquipment = true;
                }
                else
                {
                    equipment.SortNo = 1;
                }
            }

            // Without a match, the warning is logged and nothing is created or sent.
            if (!foundSelectedEquipment)
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create set default equipment.", new Exception("Selected equipment is not part of article."), luminaire);
                return;
            }

            // XOR with the equipment hash gives a different article id per selected equipment, so
            // repeated exports of the same luminaire do not collide in the project. The hash comes
            // from the equipment object, so the same equipment gives the same id only while
            // GetHashCode stays stable for it. The article keeps its own id after the send.
            int articleId = luminaire.ID;
            luminaire.ID = articleId ^ selectedEquipment.GetHashCode();
            CreateULDAndSendToProject(luminaire, allowInvalidPhotometries);
            // CreateULDAndSendToProject catches and logs its own failures, so this restore is also
            // reached after a failed creation or send.
            luminaire.ID = articleId;
        }

        /// <summary>
        /// Unless invalid photometries are allowed, an article with one is logged and skipped.
        /// Otherwise the product is built by CreateComplexULD and sent. Any failure is logged as
        /// Error unless it was already logged.
        /// </summary>
        public static void CreateULDAndSendToProject(Article luminaire, bool allowInvalidPhotometries = false)
        {
            if (!allowInvalidPhotometries && HasArticleInvalidPhotometries(luminaire))
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                return;
            }

            try
            {
                ULDCreator creator = new ULDCreatorClass();
                creator.Product = CreateComplexULD(luminaire, allowInvalidPhotometries);
                creator.SendToProject();
            }
            catch (Exception ex)
            {
                // WriteUldLog adds LOGSTATUS=LOGGED to an exception's Data after writing it. An
                // exception logged deeper and then rethrown therefore ends here without a second
                // entry.
                if (ex.Data != null && ex.Data.Contains("LOGSTATUS") && (string)ex.Data["LOGSTATUS"] == "LOGGED")
                {
                    // Nothing to do. This kind of an exception was already logged earlier.
                    return;
                }

                WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", ex, luminaire);
            }
        }

        /// <summary>
        /// Overload for untyped callers. Null or a non-Article object is ignored silently. An
        /// invalid photometry is logged here as Error, while the Article overload logs it as
        /// Warning.
        /// </summary>
        public static void CreateULDAndSendToProject(object luminaire, bool allowInvalidPhotometries = false)
        {
            try
            {
                if (luminaire != null && luminaire is Article)
                {
                    if (!allowInvalidPhotometries && HasArticleInvalidPhotometries((Article)luminaire))
                    {
                        WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                        return;
                    }

                    CreateULDAndSendToProject((Article)luminaire, allowInvalidPhotometries);
                }
            }
            catch (Exception ex)
            {
                if (ex.Data != null && ex.Data.Contains("LOGSTATUS") && (string)ex.Data["LOGSTATUS"] == "LOGGED")
                {
                    // Nothing to do. This kind of an exception was already logged earlier.
                    return;
                }

                WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", ex, luminaire);
            }
        }

        /// <summary>
        /// Returns the saved product as bytes. It returns null both for an invalid photometry and
        /// for any failure, so callers can tell the two apart only from the log.
        /// </summary>
        public static byte[] CreateULDAndReturnSafearray(Article luminaire, bool allowInvalidPhotometries = false)
        {
            if (!allowInvalidPhotometries && HasArticleInvalidPhotometries(luminaire))
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                return null;
            }

            try
            {
                ULDCreator creator = new ULDCreatorClass();
                creator.Product = CreateComplexULD(luminaire, allowInvalidPhotometries);
                return (byte[])((IProductDisp6)creator.Product).SaveSafeArray();
            }
            catch (Exception ex)
            {
                if (ex.Data != null && ex.Data.Contains("LOGSTATUS") && (string)ex.Data["LOGSTATUS"] == "LOGGED")
                {
                    // Nothing to do. This kind of an exception was already logged earlier.
                    return null;
                }

                WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", ex, luminaire);
                return null;
            }
        }

        /// <summary>
        ///     Creates a complex ULD from the specified article with a negative test article id and sends it to DIALux.
        /// The test id starts at -1 each day and is decremented with every further call on the same day.
        /// </summary>
        public static void CreateTestULDAndSendToProject(Article luminaire, bool allowInvalidPhotometries = false)
        {
            if (!allowInvalidPhotometries && HasArticleInvalidPhotometries(luminaire))
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                return;
            }

            // The stored test ID decreases by one per call on the same day and resets to -1 on a
            // new day. Example: TestID -3 stored with a last test earlier today gives -4; a last
            // test yesterday gives -1.
            int articleId = ToolSettingsAccess.GetOptionSave<int>("TestID", -1);
            DateTime lastTestTime = ToolSettingsAccess.GetOptionSave<DateTime>("LastLuminaireTest", DateTime.Now);
            if (lastTestTime.Date < DateTime.Now.Date)
            {
                articleId = -1;
            }
            else
            {
                articleId--;
            }
            // A failure to save the settings is logged, but the test product is still built with
            // the computed ID.
            try
            {
                ToolSettingsAccess.SetOption("LastLuminaireTest", DateTime.Now);
                ToolSettingsAccess.SetOption("TestID", articleId);
                ToolSettingsAccess.SaveSettings();
            }
            catch (Exception ex)
            {
                WriteUldLog(ErrorClass.Error, "Unable to create and/or send a Test-ULD.", ex, luminaire);
            }
            // Failures in building the product are logged and end the method. SendToProject is
            // outside any try, so its exceptions reach the caller.
            ULDCreator creator = new ULDCreatorClass();
            try
            {
                // The ArticleID is set after the product is built, so the negative test ID
                // replaces the article's own ID in the sent product.
                creator.Product = CreateComplexULD(luminaire, allowInvalidPhotometries);
                ((IProduct5)creator.Product).ArticleID = articleId;
            }
            catch (Exception ex)
            {
                WriteUldLog(ErrorClass.Error, "Unable to create and/or send ULD.", ex, luminaire);
                return;
            }
            creator.SendToProject();
            // Writes the used test ID to the console so a tester can find the entry in the
            // project.
            Console.WriteLine(articleId);
        }

        /// <summary>
        /// Unlike the send variants, failures in building or saving are not caught here and
        /// propagate to the caller. Only an invalid photometry is logged, and it also ends the
        /// method.
        /// </summary>
        public static void CreateULDAndSaveToFile(Article luminaire, string fileName, bool allowInvalidPhotometries = false)
        {
            if (!allowInvalidPhotometries && HasArticleInvalidPhotometries(luminaire))
            {
                WriteUldLog(ErrorClass.Warning, "Unable to create and/or send ULD.", new Exception("Article has invalid photometry."), luminaire);
                return;
            }

            ULDCreator creator = new ULDCreatorClass();
            creator.Product = CreateComplexULD(luminaire, allowInvalidPhotometries);
            creator.SaveULD(fileName);
        }

        /// <summary>
        /// A module's first direct PhotometricGeometry with an LDC is returned at once. Otherwise
        /// each channel is scanned for an equipment or lamp photometry file.
        /// </summary>
        private static File GetModuleLDC(Module module)
        {
            File result = null;
            if (module == null) { return null; }
            int channelsWithPhotometry = 0;
            foreach (Geometry pg in module.Geometries)
            {
                if (pg is PhotometricGeometry && ((PhotometricGeometry)pg).LDC != null)
                {
                    return ((PhotometricGeometry)pg).LDC;
                }
            }
            foreach (Channel c in module.Channels)
            {
                bool channelFound = false;
                foreach (Geometry g in c.Geometries)
                {
                    if (g is Equipment && ((Equipment)g).PhotometryFile != null)
                    {
                        result = ((Equipment)g).PhotometryFile;
                        // An equipment file ends the scan of that channel. A lamp file does not,
                        // but a channel is counted once however many files it holds.
                        channelFound = true;
                        break;
                    }
                    else if (g is LampGeometry && ((LampGeometry)g).PhotometryFile != null)
                    {
                        result = ((LampGeometry)g).PhotometryFile;
                        channelFound = true;
                    }
                }
                if (channelFound)
                {
                    channelsWithPhotometry++;
                }
            }
            // Every channel must have a file, or null is returned; for example, 2 files across 3
            // channels give null. The file returned is the last one found. A module with no
            // channels gives 0 == 0, so the still-null result is returned.
            if (channelsWithPhotometry == module.Channels.Count)
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Appends one block to &lt;Documents&gt;\DIALux\&lt;ProductName&gt;UldEngine.log, creating
        /// the folder if needed. The block holds the time in UTC, the application version, the
        /// class, the caption, an article or lamp identifier, and the exception details. Any
        /// failure, such as a locked file, is swallowed, so logging never throws to its caller.
        /// </summary>
        private static void WriteUldLog(ErrorClass errorClass, string caption, Exception ex, object luminaireStructureObject)
        {
            try
            {
                // Entries are compared with the threshold by enum value; with the default Warning
                // threshold, anything ordered below Warning is dropped.
                if (errorClass < _minErrorClass)
                {
                    return;
                }
                string logPath = System.IO.Path.Combine(
                   Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DIALux");
                if (!System.IO.Directory.Exists(logPath))
                {
                    System.IO.Directory.CreateDirectory(logPath);
                }
                string logFileName = System.IO.Path.Combine(
                   logPath, Application.ProductName + "UldEngine.log");

                StringBuilder logString = new StringBuilder();
                logString.AppendLine("----------------------------------------------------------------------");
                logString.AppendLine("Timestamp: " + DateTime.Now.ToUniversalTime().ToString(
                   "yyyy-MM-dd HH:mm:ss UTC"));
                logString.AppendLine("ApplicationVersion: " + Application.ProductVersion);
                logString.AppendLine("Errorclass: " + errorClass);
                logString.AppendLine("Caption: " + caption);

                // Only an Article or a LampGeometry adds an identifying line. Other objects, such
                // as filters or model LEO descriptions, are logged without one.
                if (luminaireStructureObject != null)
                {
                    if (luminaireStructureObject is Article)
                    {
                        logString.AppendLine("Article: " + (((Article)luminaireStructureObject).InternalIdentifier ?? "<information not available>"));
                    }
                    if (luminaireStructureObject is LampGeometry)
                    {
                        logString.AppendLine("Lamp: " + (((LampGeometry)luminaireStructureObject).GetName(0) ?? "<information not available>"));
                    }
                }

                if (ex != null)
                {
                    logString.AppendLine("Errormessage: " + ex.Message);
                    logString.AppendLine("Source: " + ex.Source);
                    logString.AppendLine("StackTrace: " + ex.StackTrace);
                    logString.AppendLine("MethodeName: " + (ex.TargetSite != null ? ex.TargetSite.Name : "<information not available>"));
                    logString.AppendLine("AssemblyName: " + (ex.TargetSite != null ? ex.TargetSite.Module.Assembly.FullName : "<information not available>"));

                    try
                    {
                        // The indexer throws when the assembly has no file version attribute; the
                        // inner catch then writes the placeholder instead.
                        logString.AppendLine("AssemblyFileVersion: " + (ex.TargetSite != null ? ((System.Reflection.AssemblyFileVersionAttribute)ex.TargetSite.Module.Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false)[0]).Version : "<information not available>"));
                    }
                    catch
                    {
                        logString.AppendLine("AssemblyFileVersion: <information not available>");
                    }

                    logString.AppendLine("AssemblyFromGAC: " + (ex.TargetSite != null ? ex.TargetSite.Module.Assembly.GlobalAssemblyCache.ToString() : "<information not available>"));
                }

                logString.AppendLine("----------------------------------------------------------------------");
                logString.AppendLine();

                System.IO.File.AppendAllText(logFileName, logString.ToString());

                // Tags the exception only after the file was written. If the key is already
                // present, Add throws, and the outer catch swallows that.
                if (ex != null)
                {
                    ex.Data.Add("LOGSTATUS", "LOGGED");
                }
            }
            catch
            {
                // Nothing to do. If there is a file lock on the log file the log file is simply not updated.
            }
        }
    }
}
