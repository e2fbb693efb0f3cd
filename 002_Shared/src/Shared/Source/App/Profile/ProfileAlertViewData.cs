/*
 * Alert data for profile screens that adds a category separating temporary and permanent biometric
 * lockout, plan conversion and other errors.
 */
using System;
using Shared.Resources.Localization;
using Shared.Source.App.Base;

namespace Shared.Source.App.Profile
{
    public class ProfileAlertViewData : AlertViewData
    {
        public enum ProfileErrorType
        {
            BiometricsLockedTemporary,
            BiometricsLockedPermanent,
            PlanInConversion,
            Other
        }

        public ProfileErrorType Type { get; internal set; }
    }
}
