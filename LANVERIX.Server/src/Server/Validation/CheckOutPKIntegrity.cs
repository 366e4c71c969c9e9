/*
 * Force-returns check-outs whose product key no longer covers them: the key is missing, expired by
 * UTC time, or no longer lists the check-out's group. Each return is logged with the check-out id
 * and reason before the license goes back.
 */
using LANVERIX.Server.Service.LicenseManager;
using System;
using System.Linq;

namespace LANVERIX.Server.Validation
{
    public class CheckOutPKIntegrity
    {
        public void Validate(ILicenseManager licManager)
        {
            // A snapshot, so returning check-outs inside the loop never iterates the live
            // collection.
            var checkouts = licManager.CheckOuts.ToArray();
            for (int i = 0; i < checkouts.Length; i++)
            {
                var checkOut = checkouts[i];
                var pk = licManager.ProductKeys.FirstOrDefault(x => x.Id == checkOut.ProductKeyId);
                if (pk == null)
                {
                    licManager.AddLog(Models.LogAction.ForceReturned, $"Id={checkOut.Id}, reason=PK not found");
                    licManager.ReturnCheckedOutLicense(checkOut);
                    continue;
                }
                else if (pk.ValidTo <= DateTime.UtcNow)
                {
                    licManager.AddLog(Models.LogAction.ForceReturned, $"Id={checkOut.Id}, reason=PK expired");
                    licManager.ReturnCheckedOutLicense(checkOut);
                    continue;
                }
                else if (!pk.GroupMembership.Contains(checkOut.GroupId))
                {
                    licManager.AddLog(Models.LogAction.ForceReturned, $"Id={checkOut.Id}, reason=PK not member of group");
                    licManager.ReturnCheckedOutLicense(checkOut);
                    continue;
                }
            }
        }
    }
}
