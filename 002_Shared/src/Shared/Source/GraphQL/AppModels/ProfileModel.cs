/*
 * Turns a profile response into one Plan per response node, holding the plan's IId, its name and
 * the user's first name.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.Source.GraphQL.ResponseModels.ProfileResponse;
using Shared.Source.Util.Extensions;

namespace Shared.Source.GraphQL.AppModels
{
    public class ProfileModel
    {
        public List<Plan> Plans { get; private set; }

        public static ProfileModel FromApiData(ProfileResponse apiData)
        {
            var profileModel = new ProfileModel();
            // Unguarded chain: apiData, Data, Plans and Nodes must all be non-null, unlike the ??
            // fallback in InvestmentsModel.
            profileModel.Plans = apiData.Data.Plans.Nodes.Select(FromApiData).ToListOrEmpty();
            return profileModel;
        }

        private static Plan FromApiData(Employee apiData)
        {
            return new Plan
            {
                IId = apiData.IId,
                PlanName = apiData.PlanName,
                UserFirstName = apiData.PersonalInformation.FirstName
            };
        }

        public class Plan
        {
            public long IId { get; internal set; }
            public string PlanName { get; internal set; }
            public string UserFirstName { get; internal set; }
        }
    }
}
