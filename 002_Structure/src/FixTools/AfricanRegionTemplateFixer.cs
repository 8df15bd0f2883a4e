/*
 * Removes the country with code "CH" from the first template region that has any
 * language-dependent text equal to "Africa". The region is saved only if something was actually
 * removed. Any exception is added to the shared error list, and the connection is closed in every
 * case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.FixTools
{
    public class AfricanRegionTemplateFixer : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;

        public AfricanRegionTemplateFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // This case appeared to be needed regarding Switzerland == CH
            // This Issue was created to prevent issues TFS#67244 and TFS#67253
            DBA dba = new DBA(pathToDatabaseToUpdate);
            try
            {
                dba.OpenDBConnection();
                var templateRegions = dba.GetTemplateRegions(false);

                var africanRegion = templateRegions.FirstOrDefault(
                            region => region.LangDepInfos.Any(ldi => ldi.Content == "Africa")
                );

                // If no Africa region exists, `removedCount` is null; `null > 0` is false in C#,
                // so nothing is saved.
                int? removedCount = africanRegion?.Countries.RemoveWhere(country => country.CountryCode == "CH");

                if (removedCount > 0)
                {
                    dba.SaveRegion(africanRegion, true);
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in AfricanRegionTemplateFixer"));
            }
            finally
            {
                dba.CloseDBConnection();
            }

        }

        /// <summary>
        /// Negated check: runs unless `IsSecondVersionBigger` reports the last-opened version as
        /// bigger than 3.10.2.0.
        /// </summary>
        public bool UpdateRequired()
        {
            return !Helper.IsSecondVersionBigger("3.10.2.0", Helper.LastOpenendWithDmsVersion);
        }
    }
}
