/*
 * Repairs stored LDT and IES photometry files that use absolute photometry and whose data fails
 * the `DoesIdOmegaDifferFromLampFlux(0.005)` check. It parses each file's stored content, calls
 * `CorrectITableInCaseOfAbsPhotometry(0.005)`, re-exports the data in its own format and saves the
 * bytes back onto the file. The parsing, correcting and saving all happen while one connection is
 * open. A parse failure is recorded on its own entry. Failures while correcting or saving one file
 * are gathered and added as a single combined entry after the connection closes. Any other
 * exception ends the run and is recorded directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Export.Public;
using JetBrains.Annotations;
using ReferenceSystem = Dial.PhotometrySuite.Export.Public.ReferenceSystem;

namespace Structure.FixTools
{
    internal class AbsPhotometryITableFixer : DbSetSyncFixer
    {
        /// <summary>
        /// Shared list owned by the caller; this class only appends to it, never clears it.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        public AbsPhotometryITableFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public override void FixIssue(string pathToDatabaseToUpdate)
        {
            DBA dba = new DBA(pathToDatabaseToUpdate);

            // Collects per-file failures so one bad file doesn't stop the others; the messages are
            // merged into one entry in the finally block.
            var errors = new List<string>();

            try
            {
                dba.OpenDBConnection();
                // This query is lazy, so the reads, parsing and node lookups run one item at a
                // time inside the foreach below. A file without content is reported as unreadable
                // by GetLdcData and skipped.
                var corrections =
                    from ldcItem in dba.GetLDCItems(false)
                    let ldcFileName = ldcItem.Value.ToLower()
                    where ldcFileName.EndsWith("ldt") || ldcFileName.EndsWith("ies")
                    let fileNodeId = GetFileNodeId(dba, ldcItem.Key)
                    let fileContent = ldcItem.Tag is DBNull ? null : dba.GetFileContentUsingFileCache(int.Parse(ldcItem.Tag.ToString()), false)
                    let ldcData = GetLdcData(fileContent, ldcFileName)
                    where ldcData != null && ldcData.IsAbsolutePhotometry && ldcData.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005)
                    select new { fileNodeId, ldcFileName, ldcData };

                // Each iteration pulls the next matching item from the lazy query, so the query's
                // reads and parsing also happen inside this loop. An exception thrown there
                // escapes to the outer catch and ends the run.
                foreach (var correction in corrections)
                {
                    try
                    {
                        // The file is fetched before the data is changed, so a missing node id
                        // fails here and no correction is attempted.
                        var file = dba.GetFile(correction.fileNodeId, false, false);
                        // Changes `ldcData` in place; the exporters below serialize this corrected
                        // object.
                        correction.ldcData.ChangeLightDistribution.CorrectITableInCaseOfAbsPhotometry(0.005);
                        byte[] fileContent;

                        // The lower-cased name picks the format, so "A.LDT" and "a.ldt" both go to
                        // the LDT exporter.
                        if (correction.ldcFileName.EndsWith("ldt"))
                        {
                            fileContent = ExportLdt(correction.ldcData);
                        }
                        else if (correction.ldcFileName.EndsWith("ies"))
                        {
                            fileContent = ExportIes(correction.ldcData);
                        }
                        else
                        {
                            continue;
                        }

                        // The content is replaced and saved only after export succeeds; an
                        // exception in either exporter leaves the stored file as it was.
                        file.BinaryContent = fileContent;
                        dba.SaveFile(file, false);
                    }
                    catch (Exception ex)
                    {
                        var err = $"Failed to fix ldc '{correction.ldcFileName}'. Exception: {ex.Message}";
                        errors.Add(err);
                    }
                }
            }
            catch (Exception ex)
            {
                var error = "AbsPhotometryITableFixer failed: " + ex.Message;
                _errors.Add(new ErrorItem(ex, error));
            }
            finally
            {
                dba.CloseDBConnection();
                // `Aggregate` without a seed throws on an empty sequence, hence the `Any` check.
                // Two failures "a" and "b" become the single message "a\nb".
                if (errors.Any())
                {
                    var fullMsg = errors.Aggregate((aggregate, err) => aggregate + "\n" + err);
                    _errors.Add(new ErrorItem(new Exception(fullMsg), fullMsg));
                }
            }
        }

        public override bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.10.3.0");
        }

        /// <summary>
        /// Finds the `Link` row whose child is this file-table entry and returns its `ParentId`; if
        /// several rows match, only the first is used.
        /// </summary>
        private static int GetFileNodeId(DBA dba, int filenameId)
        {
            string statement = $"SELECT ParentId FROM Link Where ChildTableNameId = {(int)StructureEnums.TableNames.File} AND ChildId = {filenameId}";

            // A file without a parent link gets node 0, which GetFile does not find, so the file is
            // reported with the per-file failures instead of aborting the remaining files.
            return dba.ExecuteDBQuery(statement, null, false).Rows.OfType<DataRow>().Select(row => row.Field<int>("ParentId")).FirstOrDefault();
        }

        /// <summary>
        /// Null content from a `DBNull` Tag makes the `MemoryStream` constructor throw. That case
        /// is caught here like any parse error: it is logged to the shared list and returns null.
        /// </summary>
        [CanBeNull]
        private IPhotometryData GetLdcData(byte[] ldc, string ldcFileName)
        {
            try
            {
                using (var stream = new MemoryStream(ldc))
                {
                    return Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.AlwaysMinusOne).Parse(stream, false);
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, $"AbsPhotometryITableFixer: failed to read ldc '{ldcFileName}'"));
                return null;
            }
        }

        private static byte[] ExportLdt(IPhotometryData ldcData)
        {
            var exporter = Dial.PhotometrySuite.Export.Module.CreateLdtExport();
            return exporter.ExportAsByteArray(ldcData, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// IES output is written in the C reference system and LDT output without one; both use
        /// UTF-8.
        /// </summary>
        private static byte[] ExportIes(IPhotometryData ldcData)
        {
            var exporter = Dial.PhotometrySuite.Export.Module.CreateIesExport(ReferenceSystem.CSystem);
            return exporter.ExportAsByteArray(ldcData, System.Text.Encoding.UTF8);
        }
    }
}
