// Replacement backend for the app: the participant data from data.json (kept in memory) and the computed fields and mutations of its GraphQL API.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using GraphQL;

namespace VeldaniaServer
{
    public class Veldania
    {
        private const string AuthorizationErrorCode = "AuthorizationError";
        private const string RequestDataInvalid = "REQUESTDATAINVALID";
        private const string RequestNotAllowed = "REQUESTNOTALLOWED";

        private readonly JsonObject _data;

        public Veldania(JsonObject data)
        {
            _data = data;
            foreach (var plan in Users.SelectMany(user => Array(user, "plans")))
            {
                DeriveBalances(plan.AsObject());
            }
        }

        public JsonObject Auth => _data["auth"].AsObject();

        private IEnumerable<JsonObject> Users => Array(_data, "users").Select(user => user.AsObject());

        public JsonObject FindUser(string userName)
        {
            return Users.FirstOrDefault(user => string.Equals(Text(user, "userName"), userName, StringComparison.OrdinalIgnoreCase));
        }

        //  The fields that are computed rather than read as stored, by "Type.field".
        public Dictionary<string, Func<IResolveFieldContext, object>> Resolvers()
        {
            return new Dictionary<string, Func<IResolveFieldContext, object>>
            {
                ["Query.minimumSupportedBuildNumber"] = _ => _data["minimumSupportedBuildNumber"],
                ["Query.configuration"] = Configuration,
                ["Query.plans"] = Plans,
                ["Employee.activity"] = Activity,
                ["Employee.investmentOptions"] = InvestmentOptions,
                ["Employee.investments"] = context => new Dictionary<string, object> { ["nodes"] = Source(context)["investments"] },
                ["CalculatorInputs.currentAge"] = context => Age(User(context)),
                ["RetirementOutlook.projections"] = context =>
                {
                    var plan = Source(context).Parent.AsObject();
                    return Project(User(context), plan, Array(plan["financialSummary"]["savingsRate"], "deferrals"), Argument(context, "overrides"));
                },
                ["Mutation.validateSavingsRateChangesForEmployee"] = ValidateSavingsRateChanges,
                ["Mutation.updateSavingsRateForPlan"] = UpdateSavingsRate,
                ["Mutation.saveRetirementOutlookFields"] = SaveRetirementOutlookFields,
            };
        }

        private object Configuration(IResolveFieldContext context)
        {
            User(context);
            var build = Convert.ToInt32(Argument(context, "filter")?.GetValueOrDefault("push_build") ?? 0);
            var configuration = _data["configuration"];
            return new Dictionary<string, object>
            {
                ["cards"] = Array(configuration, "cards").Where(card => (Number(card, "minimumBuild") ?? 0) <= build).ToList(),
                ["features"] = Array(configuration, "features").Where(feature => (Number(feature, "minimumBuild") ?? 0) <= build).ToList()
            };
        }

        private object Plans(IResolveFieldContext context)
        {
            var planIids = (Argument(context, "filter")?.GetValueOrDefault("planIids") as IEnumerable<object>)?.Select(Convert.ToInt64).ToList();
            return new Dictionary<string, object>
            {
                ["nodes"] = Array(User(context), "plans").Where(plan => planIids == null || planIids.Contains(plan["iID"].GetValue<long>())).ToList()
            };
        }

        //  Entries dated within the filter's days (both ends included), newest first.
        private static object Activity(IResolveFieldContext context)
        {
            var filter = Argument(context, "filter");
            var from = Offset(filter?.GetValueOrDefault("from"));
            var to = Offset(filter?.GetValueOrDefault("to"));
            var entries = Array(Source(context), "activity")
                .Select(entry => (entry, date: Date(entry[Text(entry, "entryType") == "FINANCIALACTIVITYENTRY" ? "date" : "transactionDate"])))
                .Where(it => from == null || it.date.ToOffset(from.Value.Offset).Date >= from.Value.Date)
                .Where(it => to == null || it.date.ToOffset(to.Value.Offset).Date <= to.Value.Date)
                .OrderByDescending(it => it.date)
                .Select(it => it.entry);
            return new Dictionary<string, object> { ["nodes"] = entries.ToList() };
        }

        //  The plan's funds, or the one asked for by id (an error when the plan has no such fund).
        private static object InvestmentOptions(IResolveFieldContext context)
        {
            var fundId = Argument(context, "filter")?.GetValueOrDefault("fundId") as string;
            var funds = Array(Source(context), "investmentOptions").Where(fund => fundId == null || Text(fund, "id") == fundId).ToList();
            if (fundId != null && funds.Count == 0)
            {
                throw new ExecutionError("The plan has no fund " + fundId + ".");
            }
            return new Dictionary<string, object> { ["funds"] = funds };
        }

        //  Projects the balance at retirement and the monthly income from the stored calculator inputs, the given deferrals and the overrides
        //  (null ones fall back to the stored values). Null when the plan has no calculator inputs yet (no salary).
        private static Dictionary<string, object> Project(JsonObject user, JsonObject plan, IEnumerable<JsonNode> deferrals, Dictionary<string, object> overrides)
        {
            if (plan["retirementOutlook"]?["calculatorInputs"] is not JsonObject inputs)
            {
                return null;
            }
            decimal Value(string name) => overrides?.GetValueOrDefault(name) is { } value ? Convert.ToDecimal(value) : inputs[name].GetValue<decimal>();
            var salary = Value("salary");
            var balance = overrides?.GetValueOrDefault("currentBalance") is { } currentBalance ? Convert.ToDecimal(currentBalance) : PrimaryBalance(plan);
            var retirementAge = (double) Value("retirementAge");
            var lifeExpectancy = (double) Value("lifeExpectancy");
            var payPeriods = Number(plan, "payPeriodsPerYear") ?? 0;
            var preTax = deferrals.Where(it => Text(it, "taxType") == "PRETAX").ToList();
            var preTaxRate = overrides?.GetValueOrDefault("savingsRate") is { } savingsRate
                ? Convert.ToDecimal(savingsRate)
                : salary > 0 ? AnnualDeferral(preTax, salary, payPeriods) / salary : 0;
            var annual = (double) (preTaxRate * salary + AnnualDeferral(deferrals.Except(preTax), salary, payPeriods));

            var years = Math.Max(0, retirementAge - Age(user));
            var rate = (1 + (double) Value("preRetirementRateOfReturn")) / (1 + (double) Value("preRetirementInflationRate")) - 1;
            var growth = Math.Pow(1 + rate, years);
            var atRetirement = (double) (balance + Value("outsideAssets")) * growth + (rate == 0 ? annual * years : annual * (growth - 1) / rate);
            var monthlyRate = Math.Pow((1 + (double) Value("postRetirementRateOfReturn")) / (1 + (double) Value("postRetirementInflationRate")), 1.0 / 12) - 1;
            var months = 12 * (lifeExpectancy - retirementAge);
            var income = months <= 0 ? 0 : monthlyRate == 0 ? atRetirement / months : atRetirement * monthlyRate / (1 - Math.Pow(1 + monthlyRate, -months));
            if (inputs["includeSocialSecurity"].GetValue<bool>())
            {
                income += (double) (salary / 12 * (Number(inputs, "socialSecurityReplacementRate") ?? 0));
            }
            return new Dictionary<string, object>
            {
                ["balanceAtRetirement"] = Math.Round((decimal) atRetirement, 2),
                ["monthlyIncome"] = Math.Round((decimal) income, 2),
                ["savingsRateUsed"] = Math.Round(preTaxRate, 4)
            };
        }

        //  Yearly amount of the deferrals: a percentage of the salary, or a dollar amount each pay period.
        private static decimal AnnualDeferral(IEnumerable<JsonNode> deferrals, decimal salary, decimal payPeriods)
        {
            return deferrals.Sum(it => Number(it, "percentageAmount") is { } percent ? percent * salary : (Number(it, "dollarAmount") ?? 0) * payPeriods);
        }

        private object ValidateSavingsRateChanges(IResolveFieldContext context)
        {
            var user = User(context);
            var input = Argument(context, "input");
            var plan = FindPlan(user, input);
            var changes = Changes(input);
            var error = CheckSavingsRateChanges(plan, changes);
            if (error != null)
            {
                return new Dictionary<string, object> { ["isValid"] = false, ["validationError"] = error };
            }

            var outlook = plan["retirementOutlook"];
            var current = Array(plan["financialSummary"]["savingsRate"], "deferrals");
            var proposed = current.Select(it => it.DeepClone()).ToList();
            foreach (var change in changes)
            {
                SetDeferral(proposed.First(it => it["moneyTypeNumber"].GetValue<long>() == change.MoneyTypeNumber), change);
            }
            var consequence = new Dictionary<string, object> { ["showConsequence"] = false };
            var currentIncome = Project(user, plan, current, null);
            if (currentIncome != null)
            {
                var salary = outlook["calculatorInputs"]["salary"].GetValue<decimal>();
                var payPeriods = Number(plan, "payPeriodsPerYear") ?? 0;
                var currentMonthly = Math.Round(AnnualDeferral(current, salary, payPeriods) / 12, 2);
                var proposedMonthly = Math.Round(AnnualDeferral(proposed, salary, payPeriods) / 12, 2);
                var incomeDifference = (decimal) Project(user, plan, proposed, null)["monthlyIncome"] - (decimal) currentIncome["monthlyIncome"];
                consequence["showConsequence"] = outlook["isAvailable"].GetValue<bool>() && incomeDifference < 0;
                consequence["consequence"] = new Dictionary<string, object>
                {
                    ["monthlyDeferralDifference"] = proposedMonthly - currentMonthly,
                    ["monthlyRetirementIncomeDifference"] = incomeDifference,
                    ["proposedMonthlyDeferral"] = proposedMonthly,
                    ["currentMonthlyDeferral"] = currentMonthly
                };
            }
            return new Dictionary<string, object> { ["isValid"] = true, ["retirementOutlookConsequence"] = consequence };
        }

        //  Applies the changes when the plan allows them all, adding an activity entry for each deferral that really changed.
        private object UpdateSavingsRate(IResolveFieldContext context)
        {
            var input = Argument(context, "input");
            var plan = FindPlan(User(context), input);
            var changes = Changes(input);
            var success = CheckSavingsRateChanges(plan, changes) == null;
            var now = DateTimeOffset.Now;
            return changes.Select(change =>
            {
                var deferral = plan == null ? null : Array(plan["financialSummary"]["savingsRate"], "deferrals")
                    .FirstOrDefault(it => it["moneyTypeNumber"].GetValue<long>() == change.MoneyTypeNumber);
                var oldDollars = Number(deferral, "dollarAmount");
                var oldPercent = Number(deferral, "percentageAmount");
                if (success)
                {
                    SetDeferral(deferral, change);
                    var oldType = oldPercent != null ? "PERCENT" : "DOLLAR";
                    if (oldType != change.Type || (oldPercent ?? oldDollars) != change.Value)
                    {
                        plan["activity"].AsArray().Insert(0, new JsonObject
                        {
                            ["entryName"] = Text(deferral, "moneyTypeName"),
                            ["entryType"] = "SAVINGSRATEACTIVITYENTRY",
                            ["currentDollarAmount"] = Json(Number(deferral, "dollarAmount")),
                            ["currentPercent"] = Json(Number(deferral, "percentageAmount")),
                            ["previousDollarAmount"] = Json(oldDollars),
                            ["previousPercent"] = Json(oldPercent),
                            ["transactionDate"] = now.ToString("o"),
                            ["useDollarOrPercent"] = oldType + "TO" + change.Type,
                            ["taxType"] = Text(deferral, "taxType")
                        });
                    }
                }
                return new Dictionary<string, object>
                {
                    ["newDollarAmount"] = Number(deferral, "dollarAmount"),
                    ["newPercentAmount"] = Number(deferral, "percentageAmount"),
                    ["oldDollarAmount"] = oldDollars,
                    ["oldPercentAmount"] = oldPercent,
                    ["transactionTime"] = now.UtcDateTime,
                    ["moneyTypeNumber"] = change.MoneyTypeNumber,
                    ["success"] = success
                };
            }).ToList();
        }

        //  Null when the plan takes the changes, else the ValidateSetDeferralsErrorType that refuses them.
        private string CheckSavingsRateChanges(JsonObject plan, List<SavingsRateChange> changes)
        {
            if (plan == null)
            {
                return RequestDataInvalid;
            }
            var savingsRate = plan["financialSummary"]["savingsRate"];
            var updatesAllowed = Array(_data["configuration"], "features").Any(it => Text(it, "featureType") == "UPDATESAVINGSRATE");
            if (savingsRate["readOnly"].GetValue<bool>() || !updatesAllowed || Text(plan, "status") != "ACTIVE"
                || plan["planAvailabilityInformation"]["isInConversion"].GetValue<bool>() || plan["planAvailabilityInformation"]["isShutOff"].GetValue<bool>())
            {
                return RequestNotAllowed;
            }
            var deferrals = Array(savingsRate, "deferrals").ToList();
            var supported = Array(savingsRate, "supportedDeferralTypes").Select(it => it.GetValue<string>()).ToList();
            var salary = Number(plan["retirementOutlook"]?["calculatorInputs"], "salary");
            var payPeriods = Number(plan, "payPeriodsPerYear") ?? 0;
            var proposedPercent = 0m;
            foreach (var deferral in deferrals)
            {
                var change = changes.LastOrDefault(it => it.MoneyTypeNumber == deferral["moneyTypeNumber"].GetValue<long>());
                proposedPercent += change == null ? Number(deferral, "percentageAmount") ?? 0 : change.Type == "PERCENT" ? change.Value : 0;
            }
            var invalid = changes.Any(change =>
                deferrals.All(it => it["moneyTypeNumber"].GetValue<long>() != change.MoneyTypeNumber)
                || !supported.Contains(change.Type)
                || change.Value < 0
                || (change.Type == "PERCENT" && change.Value > 1)
                || (change.Type == "DOLLAR" && salary != null && change.Value * payPeriods > salary));
            return invalid || proposedPercent > 1 ? RequestDataInvalid : null;
        }

        private static void SetDeferral(JsonNode deferral, SavingsRateChange change)
        {
            deferral["percentageAmount"] = change.Type == "PERCENT" ? Json(change.Value) : null;
            deferral["dollarAmount"] = change.Type == "DOLLAR" ? Json(change.Value) : null;
        }

        //  Stores the given outlook inputs; the first salary on a plan without calculator inputs creates them from the defaults.
        //  The current balance is the plan's own and the savings rate is saved through updateSavingsRateForPlan, so both are not stored here.
        private object SaveRetirementOutlookFields(IResolveFieldContext context)
        {
            var user = User(context);
            var input = Argument(context, "input");
            var outlook = FindPlan(user, input)?["retirementOutlook"];
            var salary = input.GetValueOrDefault("salary") is { } salaryValue ? Convert.ToDecimal(salaryValue) : (decimal?) null;
            var outsideAssets = input.GetValueOrDefault("outsideAssets") is { } assetsValue ? Convert.ToDecimal(assetsValue) : (decimal?) null;
            var retirementAge = input.GetValueOrDefault("retirementAge") is { } ageValue ? Convert.ToInt64(ageValue) : (long?) null;
            var inputs = outlook?["calculatorInputs"] ?? _data["calculatorDefaults"];
            var valid = outlook != null && outlook["isAvailable"].GetValue<bool>()
                && (outlook["calculatorInputs"] != null || salary != null)
                && !(salary <= 0) && !(outsideAssets < 0)
                && !(retirementAge <= Age(user)) && !(retirementAge >= inputs["lifeExpectancy"].GetValue<long>());
            if (valid)
            {
                if (outlook["calculatorInputs"] == null)
                {
                    outlook["calculatorInputs"] = inputs = inputs.DeepClone();
                }
                if (salary != null)
                {
                    inputs["salary"] = Json(salary);
                }
                if (outsideAssets != null)
                {
                    inputs["outsideAssets"] = Json(outsideAssets);
                }
                if (retirementAge != null)
                {
                    inputs["retirementAge"] = Json(retirementAge);
                }
            }
            return new Dictionary<string, object> { ["success"] = valid };
        }

        //  Fills in what follows from the stored balances: vested amounts and totals, model fund balances and the investment percentages.
        private static void DeriveBalances(JsonObject plan)
        {
            var summary = plan["financialSummary"];
            var balanceDate = summary["balance"][0]["balanceDate"]?.DeepClone();
            var moneyTypes = Array(summary, "vestedBalanceByMoneyTypes").ToList();
            foreach (var entry in moneyTypes)
            {
                var percent = entry["vestedPercentage"].GetValue<decimal>();
                entry["vestedBalance"] = Json(Math.Round(entry["balance"]["amount"].GetValue<decimal>() * percent, 2));
                entry["vestingStatus"] = percent >= 1 ? "FULLYVESTED" : percent <= 0 ? "NOTVESTED" : "PARTIALLYVESTED";
            }
            var total = moneyTypes.Sum(it => it["balance"]["amount"].GetValue<decimal>());
            var vested = moneyTypes.Sum(it => it["vestedBalance"].GetValue<decimal>());
            var loan = summary["totalLoanBalance"]["amount"].GetValue<decimal>();
            summary["totalBalance"] = new JsonObject { ["amount"] = Json(total), ["balanceDate"] = balanceDate?.DeepClone() };
            summary["totalVestedBalance"] = new JsonObject { ["amount"] = Json(vested), ["balanceDate"] = balanceDate?.DeepClone() };
            summary["vestedBalanceAfterLoanRepayment"] = new JsonObject { ["amount"] = Json(vested - loan), ["balanceDate"] = balanceDate?.DeepClone() };

            var categories = Array(plan["currentInvestments"], "investmentsByTopCategory").ToList();
            var funds = categories.SelectMany(category => Array(category, "investmentsBySubCategory")).SelectMany(sub => Array(sub, "fundBalances")).ToList();
            foreach (var model in funds.Where(it => it["subFundBalances"] is JsonArray))
            {
                var subFunds = Array(model, "subFundBalances").ToList();
                model["balance"] = Json(subFunds.Sum(it => Number(it, "balance") ?? 0));
                subFunds.ForEach(it => it["percentage"] = Json(Share(Number(it, "balance"), Number(model, "balance"))));
            }
            var invested = funds.Sum(it => Number(it, "balance") ?? 0);
            funds.ForEach(it => it["percentage"] = Json(Share(Number(it, "balance"), invested)));
            foreach (var category in categories)
            {
                var inCategory = Array(category, "investmentsBySubCategory").SelectMany(sub => Array(sub, "fundBalances")).Sum(it => Number(it, "balance") ?? 0);
                category["balancePercentage"] = Json(Share(inCategory, invested));
            }
        }

        private static decimal Share(decimal? part, decimal? whole)
        {
            return whole > 0 ? Math.Round((part ?? 0) / whole.Value, 4) : 0;
        }

        private static decimal PrimaryBalance(JsonObject plan)
        {
            return plan["financialSummary"]["balance"][0]["amount"].GetValue<decimal>();
        }

        private static long Age(JsonObject user)
        {
            var birth = DateTime.Parse(Text(user, "birthDate"), CultureInfo.InvariantCulture);
            var today = DateTime.Today;
            return today.Year - birth.Year - (today < birth.AddYears(today.Year - birth.Year) ? 1 : 0);
        }

        private static JsonObject FindPlan(JsonObject user, Dictionary<string, object> input)
        {
            var iid = Convert.ToInt64(input["iId"]);
            return Array(user, "plans").FirstOrDefault(plan => plan["iID"].GetValue<long>() == iid)?.AsObject();
        }

        private static List<SavingsRateChange> Changes(Dictionary<string, object> input)
        {
            return ((IEnumerable<object>) input["changes"]).Cast<IDictionary<string, object>>()
                .Select(it => new SavingsRateChange(it["type"].ToString(), Convert.ToInt64(it["moneyTypeNumber"]), Convert.ToDecimal(it["value"])))
                .ToList();
        }

        private static JsonObject User(IResolveFieldContext context)
        {
            return context.UserContext.TryGetValue("user", out var user) && user is JsonObject found
                ? found
                : throw new ExecutionError("A valid access token is required.") { Code = AuthorizationErrorCode };
        }

        private static JsonObject Source(IResolveFieldContext context) => (JsonObject) context.Source;

        private static Dictionary<string, object> Argument(IResolveFieldContext context, string name) => context.GetArgument<Dictionary<string, object>>(name);

        private static DateTimeOffset? Offset(object value)
        {
            return value switch
            {
                DateTimeOffset offset => offset,
                DateTime date => new DateTimeOffset(date),
                _ => null
            };
        }

        private static IEnumerable<JsonNode> Array(JsonNode node, string name) => node?[name]?.AsArray() ?? Enumerable.Empty<JsonNode>();

        private static decimal? Number(JsonNode node, string name) => node?[name]?.GetValue<decimal>();

        private static JsonNode Json(object value) => value == null ? null : JsonNode.Parse(JsonSerializer.Serialize(value));

        public static string Text(object node, string name) => (node as JsonObject)?[name]?.GetValue<string>();

        //  A stored date: an ISO-8601 text, or a number of days from today at noon (negative for the past) so the data stays recent.
        public static DateTimeOffset Date(JsonNode value)
        {
            return value.GetValueKind() == JsonValueKind.Number
                ? new DateTimeOffset(DateTime.Today.AddHours(12).AddMinutes(Math.Round(value.GetValue<double>() * 24 * 60)))
                : DateTimeOffset.Parse(value.GetValue<string>(), CultureInfo.InvariantCulture);
        }

        private record SavingsRateChange(string Type, long MoneyTypeNumber, decimal Value);
    }
}
