/*
 * Collects the photometric files an article uses, with each file listed once. It walks every data
 * item that ULDEngine returns for the article and every LEO in each item. For each LEO it takes
 * the LDC of the light emitting surface first. It then takes the files on LampData: the Equip
 * file, the Lamp file, and the lamp geometry and equipment files of each module channel. Last come
 * the files of the sorted optional lamp data. Files are kept in the order they are found.
 */
using System;
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    #region PhotometricFilesProvider

    [Serializable]
    public class PhotometricFilesProvider : IPhotometricFilesProvider
    {
        /// <summary>
        /// Passes straight through to the private reader, so a list is always returned, possibly
        /// empty.
        /// </summary>
        public List<File> GetFiles(Article articleReference)
        {
            return GetArticlePhotometricFiles(articleReference);
        }

        /// <summary>
        /// Reads the ULD Data of an article
        /// </summary>
        /// <returns>a List of the photometric files used</returns>
        private List<File> GetArticlePhotometricFiles(Article articleReference)
        {
            // Every add below is guarded by List.Contains, so a file reached from several LEOs or
            // lamp data entries appears only at its first position.
            List<File> result = new List<File>();
            // If any step throws, for example when an item's LEOList or a channel's Geometries is
            // null, the walk stops and the empty catch returns the files gathered up to that
            // point.
            try
            {
                foreach (var item in ULDEngine.GetDataItems(articleReference))
                {
                    foreach (LEO lsLEO in item.LEOList)
                    {
                        var leoData = lsLEO.LightEmittingSurface;
                        // This continue skips the whole rest of the LEO, so the LampData and
                        // optional files of a LEO that has no surface or no LDC are never
                        // collected.
                        if (leoData == null || leoData.LDC == null)
                        {
                            continue;
                        }
                        if (!result.Contains(leoData.LDC))
                        {
                            result.Add(leoData.LDC);
                        }
                        if (lsLEO.LampData != null) // double LDC's > version 2.0
                        {
                            // The Equip file must also have a non-null FileName, while the Lamp
                            // check below only needs the file object itself.
                            if (lsLEO.LampData.Equip != null && lsLEO.LampData.Equip.PhotometryFile != null &&
                                lsLEO.LampData.Equip.PhotometryFile.FileName != null &&
                                !result.Contains(lsLEO.LampData.Equip.PhotometryFile))
                            {
                                result.Add(lsLEO.LampData.Equip.PhotometryFile);
                            }
                            if (lsLEO.LampData.Lamp != null && lsLEO.LampData.Lamp.PhotometryFile != null &&
                                !result.Contains(lsLEO.LampData.Lamp.PhotometryFile))
                            {
                                result.Add(lsLEO.LampData.Lamp.PhotometryFile);
                            }
                            if (lsLEO.LampData.Module != null)
                            {
                                foreach (var channel in lsLEO.LampData.Module.Channels)
                                {
                                    // Only the last LampGeometry and the last Equipment in a
                                    // channel's Geometries are kept. With three lamp geometries,
                                    // only the third one's file is considered. One geometry that
                                    // is of both types fills both slots.
                                    LampGeometry lampGeometry = null;
                                    Equipment equipment = null;
                                    foreach (Geometry geo in channel.Geometries)
                                    {
                                        var lg = geo as LampGeometry;
                                        var eq = geo as Equipment;
                                        if (lg != null)
                                        {
                                            lampGeometry = lg;
                                        }
                                        if (eq != null)
                                        {
                                            equipment = eq;
                                        }
                                    }
                                    if (lampGeometry != null && lampGeometry.PhotometryFile != null &&
                                        !result.Contains(lampGeometry.PhotometryFile))
                                    {
                                        result.Add(lampGeometry.PhotometryFile);
                                    }
                                    if (equipment != null && equipment.PhotometryFile != null &&
                                        !result.Contains(equipment.PhotometryFile))
                                    {
                                        result.Add(equipment.PhotometryFile);
                                    }
                                }
                            }
                        }
                        if (lsLEO.LampDataOptionals != null && lsLEO.LampDataOptionals.Count > 0)
                            // double LDC's > version 2.0
                        {
                            // Sorts the LEO's optional lamp data in place; GetDataItems builds the
                            // LEOs anew for each read, so the article itself is not reordered.
                            lsLEO.LampDataOptionals.Sort();
                            // Because of the sort above, files from optional lamp data are added
                            // in sorted order, not in stored order.
                            foreach (var ld in lsLEO.LampDataOptionals)
                            {
                                if (ld.Equip != null && ld.Equip.PhotometryFile != null &&
                                    ld.Equip.PhotometryFile.FileName != null &&
                                    !result.Contains(ld.Equip.PhotometryFile))
                                {
                                    result.Add(ld.Equip.PhotometryFile);
                                }
                                if (ld.Lamp != null && ld.Lamp.PhotometryFile != null &&
                                    !result.Contains(ld.Lamp.PhotometryFile))
                                {
                                    result.Add(ld.Lamp.PhotometryFile);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Reached both after a full walk and after a swallowed exception.
            return result;
        }
    }

    #endregion
}
