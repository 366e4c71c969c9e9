/*
 * Runs the license manager's cleanup in a fixed order: return expired check-outs, then close
 * invalid sessions, then check the remaining check-outs against their product keys. Each step
 * snapshots its targets with ToArray before changing the manager.
 */
using LANVERIX.Server.Service.LicenseManager;
using System;
using System.Linq;

namespace LANVERIX.Server.Validation
{
    public class LicenseManagerMaintenance
    {
        private CheckOutPKIntegrity checkOutIntegrity = new CheckOutPKIntegrity();
        private ILicenseManager licManager;

        public LicenseManagerMaintenance(ILicenseManager licManager)
        {
            this.licManager = licManager;
        }

        /// <summary>
        /// LocalLANVERIXService runs this during Init and again on each RunMaintenance call.
        /// </summary>
        public void Maintain()
        {
            this.RemoveExpiredCheckOuts();
            this.CloseExpiredSessions();
            this.checkOutIntegrity.Validate(licManager);
        }

        private void CloseExpiredSessions()
        {
            var sessions = this.licManager.Sessions.Where(x => !x.IsValid).ToArray();
            foreach (var session in sessions)
            {
                this.licManager.CloseSession(session);
            }
        }

        private void RemoveExpiredCheckOuts()
        {
            // ValidTo equal to the current instant counts as expired, the same rule as the product
            // key check.
            var checkOuts = this.licManager.CheckOuts.Where(x => x.ValidTo <= DateTime.UtcNow).ToArray();
            foreach (var checkOut in checkOuts)
            {
                this.licManager.ReturnCheckedOutLicense(checkOut);
            }
        }
    }
}
