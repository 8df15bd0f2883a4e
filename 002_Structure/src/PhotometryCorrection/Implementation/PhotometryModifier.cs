/*
 * Reads photometry files with the PhotometrySuite parser, changes their light distribution data
 * and writes them back in the format detected from their content. Both operations, converting
 * relative photometry to absolute and correcting intensity tables, follow the same path: parse,
 * modify the parsed object in place, then export. File overloads wrap BinaryContent in a
 * MemoryStream and return a clone of the input file with only BinaryContent replaced. The stream
 * overloads return raw bytes instead. The Try methods catch parse and conversion failures and
 * return false, and a correction counts as successful only when the resulting light output ratio
 * is within 0.005 of 1.0.
 */
using System;
using System.IO;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Export.Public;
using Dial.PhotometrySuite.Import.Public;
using PhotometryFileType = Dial.PhotometrySuite.Import.Public.PhotometryFileType;
using PhotometrySuite = Dial.PhotometrySuite;

namespace Structure.PhotometryCorrection.Implementation
{
    public class PhotometryModifier : Interface.IPhotometryModifier
    {
        /// <summary>
        /// This guarded overload first parses the file only to read its light output ratio as a
        /// percentage, and it refuses to convert when that value differs from 100 by more than
        /// lorToleranceFactor. Example: a LightOutputRatio of 0.93 gives 93; with a factor of 5,
        /// |100 − 93| = 7 &gt; 5, so it returns false, but with a factor of 10 it converts. A null
        /// file or a factor of zero or less fails at once.
        /// </summary>
        public bool TryConvertRelativeToAbsolute(File inputLdc, out File outputLdcFile, int lorToleranceFactor)
        {
            outputLdcFile = null;
            if (inputLdc == null || lorToleranceFactor <= 0)
            {
                return false;
            }
            try
            {
                using (MemoryStream inputStream = new MemoryStream(inputLdc.BinaryContent))
                {
                    // A parse error here returns false, as a failed conversion does.
                    var origDataObject = PhotometrySuite.Import.Module.CreatePhotometryParser().Parse(inputStream, false);
                    double lor = origDataObject.ReadModel.LightOutputRatio * 100;
                    if (Math.Abs(100 - lor) > lorToleranceFactor)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                // The bytes are parsed again here. The data object from the ratio check was used
                // only for that check.
                outputLdcFile = ConvertRelativeToAbsolute(inputLdc);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// This overload converts whatever the light output ratio is. Any exception from
        /// ConvertRelativeToAbsolute ends in false, with outputLdcFile left null.
        /// </summary>
        public bool TryConvertRelativeToAbsolute(File inputLdc, out File outputLdcFile)
        {
            outputLdcFile = null;
            if (inputLdc == null )
            {
                return false;
            }
           

            try
            {
                outputLdcFile = ConvertRelativeToAbsolute(inputLdc);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Detects the file type and parses from the same stream, converts the parsed data in
        /// place, then exports a clone of the input in the detected format. Any exception inside,
        /// including one from the export, is rethrown as ArgumentException with the original as its
        /// inner exception.
        /// </summary>
        private File ConvertRelativeToAbsolute(File inputLdc)
        {
            try
            {
                using (MemoryStream contentStream = new MemoryStream(inputLdc.BinaryContent))
                {
                    IPhotometryParser parser = PhotometrySuite.Import.Module.CreatePhotometryParser();
                    PhotometryFileType fileType = PhotometrySuite.Import.Module.CreateFileTypeDetector().GetPhotometryTypeByContent(contentStream);
                    IPhotometryData data = parser.Parse(contentStream, false);

                    data.ConvertFromRelativeToAbsolute();

                    return ExportPhotometryAsStructureFileByFileType(inputLdc, fileType, data);
                }

            }
            catch (Exception e) //Parsing failed
            {
                throw new ArgumentException("Unable to parse the photometry file.", e);
            }
        }

        /// <summary>
        /// Null input throws instead of returning false. A false return can still come with an
        /// output file: if parsing succeeds but the ratio misses 1.0 by 0.005 or more, the exported
        /// file is set anyway. When no correction is needed, lor stays 0, so the method returns
        /// false even though the output holds the unchanged data.
        /// </summary>
        public bool TryCorrectITablesInAbsolutePhotometryFile(File inputLdcFile, out File outputLdcFile)
        {
            if (inputLdcFile == null)
                throw new ArgumentNullException(nameof(inputLdcFile));
            
            double lor = 0;
            IPhotometryData data;
            PhotometryFileType fileType;
            try
            {
                fileType = GetPhotometryFileTypeFromStructureFile(inputLdcFile);
                data = CorrectPhotometryFile(inputLdcFile.BinaryContent, ref lor);             
            }
            catch (Exception)
            {
                outputLdcFile = null;
                return false;
            }

            // Example: a lor of 0.997 gives |−0.003| < 0.005, which is success; a lor of 0.994
            // gives 0.006, which is failure.
            bool isCorrectionSuccessful = Math.Abs(lor - 1.0) < 0.005;

            // The export is outside the try block, so an export exception reaches the caller
            // instead of becoming false.
            outputLdcFile = ExportPhotometryAsStructureFileByFileType(inputLdcFile, fileType, data);

            return isCorrectionSuccessful;
        }

        /// <summary>
        /// This stream variant follows the same rules as the File overload. It reads the caller's
        /// stream for both type detection and parsing, and it returns bytes rather than a cloned
        /// File.
        /// </summary>
        public bool TryCorrectITablesInAbsolutePhotometryFile(MemoryStream contentStream, out byte[] outputLdcFileAsByteArray)
        {
            if (contentStream == null)
                throw new ArgumentNullException(nameof(contentStream));

            double lor = 0;
            IPhotometryData data;
            Dial.PhotometrySuite.Import.Public.PhotometryFileType fileType;
            try
            {
                fileType = PhotometrySuite.Import.Module.CreateFileTypeDetector().GetPhotometryTypeByContent(contentStream);
                data = CorrectPhotometryFile(contentStream, ref lor);              
            }
            catch (Exception)
            {
                outputLdcFileAsByteArray = null;
                return false;
            }

            bool isCorrectionSuccessful = Math.Abs(lor - 1.0) < 0.005;

            outputLdcFileAsByteArray = ExportPhotometryAsByteArrayByFileType(fileType, data);

            return isCorrectionSuccessful;
        }


        /// <summary>
        /// Only the format is detected here; the temporary stream is disposed before the type is
        /// returned.
        /// </summary>
        private PhotometryFileType GetPhotometryFileTypeFromStructureFile(File file)
        {
            if (file == null) throw new ArgumentException(nameof(file));

            PhotometryFileType fileType;
            using (MemoryStream contentStream = new MemoryStream(file.BinaryContent))
            {
                fileType = PhotometrySuite.Import.Module.CreateFileTypeDetector().GetPhotometryTypeByContent(contentStream);              
            }
            return fileType;
        }

        /// <summary>
        /// Parsing goes through ConvertStructureFiletoIPhotometryObject, so a null file or a parse
        /// failure throws rather than returning false. The result is then cast to the legacy
        /// IEulumdat interface to read the flag, and that cast throws InvalidCastException if the
        /// parsed object does not implement it.
        /// </summary>
        public bool IsAbsolutePhotometry(File structureFile)
        {
            var data = ConvertStructureFiletoIPhotometryObject(structureFile);
            return ((Dial.PhotometrySuite.Core.Interfaces.Legacy.IEulumdat)data).IsAbsolutePhotometry;
        }

        /// <summary>
        /// Unlike the File overload, a parse failure here returns false, so to the caller an
        /// unparsable stream looks the same as relative photometry.
        /// </summary>
        public bool IsAbsolutePhotometry(MemoryStream contentStream)
        {
            if (contentStream == null)
                throw new ArgumentNullException(nameof(contentStream));

           
            IPhotometryParser photometryParser = PhotometrySuite.Import.Module.CreatePhotometryParser();
            try
            {
                var data = photometryParser.Parse(contentStream, false);
                return data.IsAbsolutePhotometry;
            }
            catch (Exception)
            {             
                return false;
            }
        }

        public bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(File structureFile)
        {
            if (structureFile == null)
                throw new ArgumentNullException(nameof(structureFile));

            // The stream only wraps the file's bytes; it is disposed after the check returns.
            using (MemoryStream contentStream = new MemoryStream(structureFile.BinaryContent))
            {   
                return IsCorrectionOfITablesInAbsolutePhotometryNecessary(contentStream);
            }
        }
        /// <summary>
        /// Returns true only when the data is absolute and DoesIdOmegaDifferFromLampFlux reports a
        /// difference at tolerance 0.005. That is the same tolerance CorrectPhotometryFile uses to
        /// decide whether to correct. Parse errors give false.
        /// </summary>
        public bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(MemoryStream contentStream)
        {
            if (contentStream == null)
                throw new ArgumentNullException(nameof(contentStream));                     

            IPhotometryParser photometryParser = PhotometrySuite.Import.Module.CreatePhotometryParser();
            try
            {
                IPhotometryData data = photometryParser.Parse(contentStream, false);               

                bool isAbsolutePhotometry = data.IsAbsolutePhotometry;
                bool isCorrectionMathematicallyDoable = data.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005);

                return isAbsolutePhotometry && isCorrectionMathematicallyDoable;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A null file throws ArgumentNullException. Parse failures are wrapped in
        /// ArgumentException, with the parser's exception kept as the inner one.
        /// </summary>
        public IPhotometryData ConvertStructureFiletoIPhotometryObject(File structureFile)
        {
            if (structureFile == null)
                throw new ArgumentNullException(nameof(structureFile));

            IPhotometryParser parser = PhotometrySuite.Import.Module.CreatePhotometryParser();
            IPhotometryData data;
            try
            {
                using (MemoryStream contentStream = new MemoryStream(structureFile.BinaryContent))
                {
                    data = parser.Parse(contentStream, false);
                }
            }
            catch (Exception e)//Parsing failed
            {
                throw new ArgumentException("Was not able to parse the photometry file.", e);
            }
            return data;
        }

        /// <summary>
        /// Corrects the parsed object in place. lor is written only when a correction runs;
        /// otherwise the caller's value stays, which is 0 in both callers, so those callers report
        /// failure.
        /// </summary>
        private IPhotometryData CorrectPhotometryFile(MemoryStream contentStream, ref double lor)
        {      
            IPhotometryParser parser = PhotometrySuite.Import.Module.CreatePhotometryParser();
            IPhotometryData data = parser.Parse(contentStream, false);
            

            if (data.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005))
            {
                lor = data.ChangeLightDistribution.CorrectITableInCaseOfAbsPhotometry(0.005);
            }
            
            return data;
        }

        /// <summary>
        /// Overload for file bytes; the wrapping stream is disposed once parsing and correction
        /// have finished.
        /// </summary>
        private IPhotometryData CorrectPhotometryFile(byte[] byteContent, ref double lor)
        {
            using (MemoryStream contentStream = new MemoryStream(byteContent))
            {
               return CorrectPhotometryFile(contentStream, ref lor);
            }
        }

        /// <summary>
        /// Ies content is exported as IES. Every other detected type, including unrecognised ones,
        /// is exported as LDT, and both exports use UTF-8.
        /// </summary>
        private byte[] ExportPhotometryAsByteArrayByFileType(PhotometryFileType photometryTypeByContent, IPhotometryData data)
        {
            byte[] outputByteContent;
            if (photometryTypeByContent == PhotometryFileType.Ies)
            {
                IIesExport export = PhotometrySuite.Export.Module.CreateIesExport();
                outputByteContent = export.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            else
            {
                ILdtExport export = PhotometrySuite.Export.Module.CreateLdtExport();
                outputByteContent = export.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            return outputByteContent;
        }

        private File ExportPhotometryAsStructureFileByFileType(File originalFile, PhotometryFileType photometryTypeByContent, IPhotometryData data)
        {
            if (originalFile == null)
                throw new ArgumentNullException(nameof(originalFile));

            // The clone keeps the input's other properties. If Clone does not return a File, the
            // as-cast yields null, no content is written and null is returned.
            File correctedFile = originalFile.Clone() as File;            

            if (photometryTypeByContent == PhotometryFileType.Ies)
            {
                IIesExport export = PhotometrySuite.Export.Module.CreateIesExport();
                if (correctedFile != null) correctedFile.BinaryContent = export.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            else
            {
                ILdtExport export = PhotometrySuite.Export.Module.CreateLdtExport();
                if (correctedFile != null) correctedFile.BinaryContent = export.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            return correctedFile;
        }
    }
}
