namespace Structure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dial.Dialux.LuminaireDataTools;
    using Dial.Dialux.UnifiedLuminaireData;

    public static partial class ULDEngine
    {
        /// <summary>
        /// Builds the host program's luminaire data (ULD) product of an article: a data item per
        /// structure data item, a LEO per structure LEO with its photometry, lamp data and filters,
        /// the model geometry, the names and numbers in the article's complete languages and the
        /// article's user properties. A stored .uld file of the article is the start. Lamp data of
        /// equipments that are not default (sort number other than 0) are left out. Errors are
        /// logged and thrown on.
        /// </summary>
        internal static IProductDisp6 CreateComplexULD(Article luminaire, bool allowInvalidPhotometries)
        {
            try
            {
                File uldFile = luminaire.Files.FirstOrDefault(f => f != null && f.FileName != null && f.FileName.EndsWith(".uld", StringComparison.OrdinalIgnoreCase));
                IProductDisp6 product = uldFile != null ? CreateUldFromFileContent(uldFile) : new ProductClass();
                // The LEO geometry of a stored product stands in for a model's.
                var storedLeoValues = GetLeoGeometryValues(Enumerable.Range(0, product.NrDataItems).Select(i => (IDataItemDisp8)product.get_DataItem(i)).ToList());

                ((IProduct5)product).ArticleID = luminaire.ID;
                product.Manufacturer = luminaire.Manufacturer;
                foreach (int language in GetCompleteLanguages(luminaire))
                {
                    product.set_ArticleName((short)language, luminaire.GetName(language));
                    product.set_ArticleNo((short)language, luminaire.GetNumber(language));
                }

                int leoId = product.GetLeos().Count;
                foreach (DataItem structureDataItem in GetDataItems(luminaire))
                {
                    IDataItemDisp8 uldDataItem = new DataItemClass();
                    uldDataItem.Name = structureDataItem.Geo.PartName;
                    OverrideDataItemGeometryValues(structureDataItem, uldDataItem);

                    var leoAssignments = new Dictionary<ILightEmittingObjDisp8, LEO>();
                    foreach (LEO structureLeo in structureDataItem.LEOList)
                    {
                        ILightEmittingObjDisp8 uldLeo = CreateLeo(structureLeo, allowInvalidPhotometries);
                        uldLeo.ID = ++leoId;
                        ((IDataItem)uldDataItem).AddLightEmittingObj((LightEmittingObj)uldLeo);
                        foreach (Filter filter in new[] { structureLeo.Filter }.Concat(structureLeo.FilterOptionals).Where(f => f != null))
                        {
                            AddFilter(ref product, ref uldLeo, filter);
                        }
                        leoAssignments.Add(uldLeo, structureLeo);
                    }

                    File model = structureDataItem.Geo.M3D;
                    bool isM4D = model != null && model.FileName != null && model.FileName.EndsWith(".m4d", StringComparison.OrdinalIgnoreCase);
                    var modelLeoValues = model == null ? storedLeoValues : isM4D ? GetLeoGeometryValuesFromM4D(model, uldDataItem.Name) : GetLeoGeometryValuesFromM3D(model);
                    OverrideLeoGeometryValues(leoAssignments, modelLeoValues);
                    if (model != null && leoAssignments.Count > 0 && UseM3DToolBox && !IgnoreRotationOrder)
                    {
                        if (isM4D)
                        {
                            CorrectLeoSizesAndRotationM4D(leoAssignments, model);
                        }
                        else
                        {
                            CorrectLeoSizesAndRotationM3D(leoAssignments, model);
                        }
                    }

                    ((IProduct)product).AddDataItem((IDataItem)uldDataItem);
                }

                foreach (UserProperty userProperty in luminaire.UserProperties)
                {
                    product.AddUserProperty(userProperty.Name, userProperty.LangId, userProperty.DisplayName, userProperty.Value);
                }
                return product;
            }
            catch (Exception ex)
            {
                WriteUldLog(ErrorClass.Error, "Unable to create ULD.", ex, luminaire);
                throw;
            }
        }

        /// <summary>
        /// A LEO with the photometry of its module, or else of its light-emitting surface (corrected
        /// where absolute), named after the surface, with its lamp data: the main one first, then
        /// the optional ones by optional group.
        /// </summary>
        private static ILightEmittingObjDisp8 CreateLeo(LEO structureLeo, bool allowInvalidPhotometries)
        {
            ILightEmittingObjDisp8 uldLeo = new LightEmittingObjClass();
            File photometry = (structureLeo.LampData != null ? GetModuleLDC(structureLeo.LampData.Module) : null) ?? structureLeo.LightEmittingSurface.LDC;
            if (photometry != null)
            {
                object content = CorrectItablesInCaseAbsolutePhotometry(photometry, allowInvalidPhotometries).BinaryContent;
                uldLeo.LoadFromSafearray(ref content);
            }
            uldLeo.Name = structureLeo.LightEmittingSurface.PartName;

            var lampDatas = new[] { structureLeo.LampData }.Concat(structureLeo.LampDataOptionals.OrderBy(l => l.OptionalID));
            foreach (LampData lampData in lampDatas.Where(l => l != null && l.Equip != null && l.Equip.IsDefault))
            {
                uldLeo.AddLampData(CreateLampData(lampData));
            }
            return uldLeo;
        }

        /// <summary>
        /// The lamp data of an equipment with its lamp or module. The total flux is the lamp's flux
        /// for each lamp of the equipment, times its flux correction factor.
        /// </summary>
        private static ILampDataDisp5 CreateLampData(LampData lampData)
        {
            ILampDataDisp5 uldLampData = new LampDataClass();
            Equipment equipment = lampData.Equip;
            uldLampData.NrLamps = equipment.NoLamps;
            uldLampData.LampLoad = equipment.TotalLoad;
            Geometry lamp = (Geometry)lampData.Lamp ?? lampData.Module;
            foreach (int language in GetCompleteLanguages(lamp))
            {
                uldLampData.set_Name((short)language, lamp.GetName(language));
                uldLampData.set_ArticleNo((short)language, lamp.GetNumber(language));
            }
            if (lampData.Lamp != null)
            {
                uldLampData.set_Color(0, lampData.Lamp.GetLampColor());
                uldLampData.ColorTemperature = lampData.Lamp.LampData.ColorTemperature;
                uldLampData.ColorIndex = lampData.Lamp.LampData.ColorIndex;
                uldLampData.TotalFlux = lampData.Lamp.LampData.Flux * equipment.NoLamps * equipment.FluxCorrectionFactor;
            }
            return uldLampData;
        }

        /// <summary>
        /// Shape, size, position and rotation of a light-emitting object, by its name.
        /// </summary>
        private class LeoGeometryValues
        {
            public LeoGeometryValues(string leoName)
            {
                LeoName = leoName;
            }

            public string LeoName { get; private set; }
            public int Shape2DId { get; set; }
            public double[] Size { get; set; }
            public double[] Position { get; set; }
            public double[] Rotation { get; set; }
        }
    }
}
