using System.IO;
using Dial.PhotometrySuite.Core.Public;

namespace Structure.PhotometryCorrection.Interface
{
    /// <summary>
    /// Interface for objects with the ability to correct a ldc-file in several ways and to convert it into
    /// another photometric object.
    /// </summary>
    public interface IPhotometryModifier
    {
        /// <summary>
        /// Tries to convert a relatively measured ldc-file into an absolutely measured one.
        /// </summary>
        /// <param name="inputLdc">Relatively measured ldc-file.</param>
        /// <param name="outputLdcFile">Absolutely measured ldc-file.</param>
        /// <param name="lorToleranceFactor">Factor by that the LO-tolerances should be manipulated,
        /// should be an integer between 1 and 5</param>
        /// <returns>Returns false if an error occured, otherwise true.</returns>
        bool TryConvertRelativeToAbsolute(File inputLdc, out File outputLdcFile, int lorToleranceFactor);

        /// <summary>
        /// Tries to convert a relatively measured ldc-file into an absolutely measured one.
        /// Same as TryConvertRelativeToAbsolute(File inputLdc, out File outputLdc, int lorToleranceFactor),
        /// but uses a default value for lorToleranceFactor.
        /// </summary>
        /// <param name="inputLdc">Relatively measured ldc-file.</param>
        /// <param name="outputLdcFile">Absolutely measured ldc-file.</param>
        /// <returns>Returns false if an error occured, otherwise true.</returns>
        bool TryConvertRelativeToAbsolute(File inputLdc, out File outputLdcFile);

        /// <summary>
        /// Corrects the I-Tables in an absolute photometry file.
        /// </summary>
        bool TryCorrectITablesInAbsolutePhotometryFile(File inputLdcFile, out File outputLdcFile);

        /// <summary>
        /// Stream variant of the I-table correction. The corrected file comes back as a byte array,
        /// not as a File.
        /// </summary>
        bool TryCorrectITablesInAbsolutePhotometryFile(MemoryStream contentStream, out byte[] outputLdcFileAsByteArray);

        /// <summary>
        /// Converts a Structure file into an IPhotometryObject.
        /// </summary>
        /// <param name="structureFile">Input file of type Structure.File.</param>
        /// <returns>IPhotometryObject which contains the ldc-file.</returns>
        IPhotometryData ConvertStructureFiletoIPhotometryObject(File structureFile);

        /// <summary>
        /// Overloads taking either a File or a raw stream let callers test content before it has
        /// been wrapped in a File.
        /// </summary>
        bool IsAbsolutePhotometry(File structureFile);
        bool IsAbsolutePhotometry(MemoryStream contentStream);
        /// <summary>
        /// Call this before TryCorrectITablesInAbsolutePhotometryFile so files that need no
        /// correction are left untouched.
        /// </summary>
        bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(File structureFile);
        bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(MemoryStream contentStream);
    }
}
