using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.FixTools
{
    /// <summary>
    /// Does the same repair as the template fixer, but on the ordinary regions, matched by their
    /// first name.
    /// </summary>
    public class CountryToRegionAssignmentFixer : IIssueFixer
    {

        private DBA _dba;
        private List<ErrorItem> _errors;

        public CountryToRegionAssignmentFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // With an empty path _dba stays null; the open call then fails inside the try and is
            // recorded as an error.
            InitializeFixer(pathToDatabaseToUpdate);
            RemoveReferenceBetweenAfricaAndSwitzerland();
        }

        public bool UpdateRequired()
        {
            return !Helper.IsSecondVersionBigger("3.10.2.0", Helper.LastOpenendWithDmsVersion);
        }

        private void InitializeFixer(string databasePath)
        {
            if (string.IsNullOrEmpty(databasePath))
            {
                return;
            }

            _dba = new DBA(databasePath);
        }

        private void RemoveReferenceBetweenAfricaAndSwitzerland()
        {
            // This case appeared to be needed regarding Switzerland == CH
            // This Issue was created to prevent issues TFS#67244 and TFS#67253
            try
            {
                _dba.OpenDBConnection();
                // Only the first region named "Africa" is handled.
                var africanRegion = _dba.GetAllRegions(false)
                                                  .FirstOrDefault(x => x.GetName(0) == "Africa");

                // Countries are not created in this case
                if (africanRegion != null)
                {
                    RemoveSwitzerlandFromAfricaAndSaveRegion(africanRegion);
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in RemoveReferenceBetweenAfricaAndSwitzerland()"));
            }
            finally
            {
                _dba?.CloseDBConnection();
            }
        }

        private void RemoveSwitzerlandFromAfricaAndSaveRegion(Region africanRegion)
        {
            // Removes only the first CH entry; a second duplicate would stay.
            var switzerland = africanRegion.Countries.FirstOrDefault(x => x.CountryCode == "CH");
            if (switzerland != null)
            {
                africanRegion.Countries.Remove(switzerland);
                _dba.SaveRegion(africanRegion, true);
            }
        }
    }
}
