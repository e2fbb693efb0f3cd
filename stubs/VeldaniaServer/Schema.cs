// Replacement backend for the app: the GraphQL schema of the app's API, executed by GraphQL.NET over the data in data.json.
using System.Text.Json.Nodes;
using GraphQL;
using GraphQL.Types;

namespace VeldaniaServer
{
    public static class Schema
    {
        private const string Sdl = @"
            scalar Long
            scalar Decimal
            scalar DateTime

            type Query {
                configuration(filter: ConfigurationFilterInput): AppConfiguration!
                plans(filter: PlanFilterInput): EmployeeConnection!
                minimumSupportedBuildNumber: MinimumSupportedBuildNumber!
            }

            type Mutation {
                saveRetirementOutlookFields(input: SaveRetirementOutputFieldInput!): SaveRetirementOutlookFieldsResult!
                updateSavingsRateForPlan(input: UpdateSavingsRateInput!): [UpdateSavingsRatePayload!]!
                validateSavingsRateChangesForEmployee(input: UpdateSavingsRateInput!): ValidateSetDeferralsResult!
            }

            input ConfigurationFilterInput { push_build: Int }
            input PlanFilterInput { planIids: [Long] }
            input ActivityHistoryFilterInput { from: DateTime to: DateTime }
            input InvestmentsFilterInput { forceRefresh: Boolean }
            input InvestmentOptionFilterInput { fundId: String }
            input ProjectionOverridesInput { currentBalance: Decimal outsideAssets: Decimal retirementAge: Int salary: Decimal savingsRate: Decimal }
            input SaveRetirementOutputFieldInput { iId: Long! currentBalance: Decimal outsideAssets: Decimal retirementAge: Int salary: Decimal savingsRate: Decimal }
            input UpdateSavingsRateInput { iId: Long! changes: [SavingsRateChangeInput!]! consequenceRequest: ConsequenceRequestInput }
            input SavingsRateChangeInput { type: DeferralType! moneyTypeNumber: Long! value: Decimal! }
            input ConsequenceRequestInput { currentTotalBalance: Decimal changes: [ConsequenceChangeInput!] }
            input ConsequenceChangeInput { currentAfterTaxAmount: Decimal moneyTypeName: String moneyTypeNumber: Long! currentPercentageAmount: Decimal taxType: DeferralTaxType }

            type AppConfiguration { cards: [DashboardCardConfig!]! features: [AppFeatureConfig!]! }
            type DashboardCardConfig { cardType: DashboardCardEnum! }
            type AppFeatureConfig { featureType: AppFeatureEnum! }
            type MinimumSupportedBuildNumber { android: Long! iOS: Long! }

            type EmployeeConnection { nodes: [Employee!]! }
            type Employee {
                iID: Long!
                planName: String
                planId: String
                customerServiceNumber: String
                status: AccountStatus!
                planAvailabilityInformation: PlanAvailabilityInformation!
                planBrand: Branding!
                personalInformation: PersonalInformation!
                financialSummary: PlanFinancialSummary!
                retirementOutlook: RetirementOutlook!
                activity(filter: ActivityHistoryFilterInput): ActivityHistoryEntryConnection!
                currentInvestments: CurrentInvestments!
                investmentOptions(filter: InvestmentOptionFilterInput): InvestmentOptions!
                investments(filter: InvestmentsFilterInput): FundConnection!
            }
            type PlanAvailabilityInformation { isInConversion: Boolean! isShutOff: Boolean! }
            type Branding { brand: BrandIdentifier! fundDisclaimerText: String }
            type PersonalInformation { firstName: String }

            type PlanFinancialSummary {
                balance: [BalanceAsOfDate!]!
                rateOfReturn: Decimal!
                savingsRate: DeferralsInformation!
                totalBalance: BalanceAsOfDate!
                totalLoanBalance: BalanceAsOfDate!
                totalVestedBalance: BalanceAsOfDate!
                vestedBalanceAfterLoanRepayment: BalanceAsOfDate!
                vestedBalanceByMoneyTypes: [VestedBalanceByMoneyTypeEntry!]!
            }
            type BalanceAsOfDate { amount: Decimal! balanceDate: DateTime priceDate: DateTime }
            type VestedBalanceByMoneyTypeEntry { balance: BalanceAsOfDate! vestedPercentage: Decimal! vestedBalance: Decimal! moneyTypeName: String vestingStatus: VestingStatusType! }
            type DeferralsInformation { deferrals: [Deferral!]! readOnly: Boolean! supportedDeferralTypes: [DeferralType!]! }
            type Deferral { dollarAmount: Decimal moneyTypeName: String moneyTypeNumber: Long! percentageAmount: Decimal taxType: DeferralTaxType! }

            type RetirementOutlook { isAvailable: Boolean! calculatorInputs: CalculatorInputs projections(overrides: ProjectionOverridesInput): IncomeProjections }
            type CalculatorInputs {
                currentAge: Long!
                includeSocialSecurity: Boolean!
                isMarried: Boolean!
                lifeExpectancy: Long!
                outsideAssets: Decimal!
                postRetirementInflationRate: Decimal!
                postRetirementRateOfReturn: Decimal!
                preRetirementInflationRate: Decimal!
                preRetirementRateOfReturn: Decimal!
                retirementAge: Long!
                salary: Decimal!
            }
            type IncomeProjections { balanceAtRetirement: Decimal! monthlyIncome: Decimal! savingsRateUsed: Decimal! }

            type ActivityHistoryEntryConnection { nodes: [IActivityHistoryEntry!]! }
            interface IActivityHistoryEntry { entryName: String entryType: ActivityEntryType! }
            type FinancialActivityEntry implements IActivityHistoryEntry { entryName: String entryType: ActivityEntryType! amount: Decimal date: DateTime }
            type SavingsRateActivityEntry implements IActivityHistoryEntry {
                entryName: String
                entryType: ActivityEntryType!
                currentDollarAmount: Decimal
                currentPercent: Decimal
                previousDollarAmount: Decimal
                previousPercent: Decimal
                transactionDate: DateTime
                useDollarOrPercent: SavingsRateActivityType
                taxType: DeferralTaxType
            }

            type CurrentInvestments { investmentsByTopCategory: [TopCategoryBalance!]! }
            type TopCategoryBalance { topCategory: AssetTopCategory! balancePercentage: Decimal! investmentsBySubCategory: [SubCategoryInvestment!]! }
            type SubCategoryInvestment { subCategory: SubAssetCategory! fundBalances: [FundBalance!]! }
            type FundBalance { balance: Decimal id: String! name: String shares: Decimal percentage: Decimal priceDate: DateTime type: FundType! subFundBalances: [FundBalance!] }

            type InvestmentOptions { funds: [IPlanFund!]! }
            interface IPlanFund {
                id: String!
                assetTopCategory: AssetTopCategory!
                subAssetCategory: SubAssetCategory!
                description: String
                disclaimers: [String!]
                expenseRatio: Decimal
                morningstarRating: MorningstarRating!
                morningstarSecondaryBenchmark: String
                factSheetUrl: String
                inceptionDate: DateTime
                prospectusUrl: String
                fundPerformanceClass: FundPerformanceClass!
                dalviTecFundLinkUrl: String
                name: String
                type: FundType!
                ticker: String
                pastPerformance: [PerformanceDetail!]
            }
            type PlanFund implements IPlanFund {
                id: String!
                assetTopCategory: AssetTopCategory!
                subAssetCategory: SubAssetCategory!
                description: String
                disclaimers: [String!]
                expenseRatio: Decimal
                morningstarRating: MorningstarRating!
                morningstarSecondaryBenchmark: String
                factSheetUrl: String
                inceptionDate: DateTime
                prospectusUrl: String
                fundPerformanceClass: FundPerformanceClass!
                dalviTecFundLinkUrl: String
                name: String
                type: FundType!
                ticker: String
                pastPerformance: [PerformanceDetail!]
                price: Decimal!
                priceDate: DateTime
            }
            type PlanModelFund implements IPlanFund {
                id: String!
                assetTopCategory: AssetTopCategory!
                subAssetCategory: SubAssetCategory!
                description: String
                disclaimers: [String!]
                expenseRatio: Decimal
                morningstarRating: MorningstarRating!
                morningstarSecondaryBenchmark: String
                factSheetUrl: String
                inceptionDate: DateTime
                prospectusUrl: String
                fundPerformanceClass: FundPerformanceClass!
                dalviTecFundLinkUrl: String
                name: String
                type: FundType!
                ticker: String
                pastPerformance: [PerformanceDetail!]
                rebalanceDetails: RebalanceDetails
                targetSubFundComposition: [PercentageByTopCategory!]
                targetSubFundsInvestmentPercentages: [ModelSubFundPercentage!]
            }
            type PerformanceDetail {
                asOfDate: DateTime
                sevenDayYieldAsOfDate: DateTime
                timeFrame: PerformanceTimeFrame!
                type: PerformanceType!
                oneMonthPercentage: Decimal
                threeMonthsPercentage: Decimal
                yearToDatePercentage: Decimal
                oneYearPercentage: Decimal
                threeYearsPercentage: Decimal
                fiveYearsPercentage: Decimal
                tenYearsPercentage: Decimal
                sinceInceptionPercentage: Decimal
                sevenDayYieldPercentage: Decimal
            }
            type RebalanceDetails { lastRebalanceDate: DateTime! nextRebalanceDate: DateTime! rebalanceFrequency: ModelRebalanceFrequency! }
            type PercentageByTopCategory { topCategory: AssetTopCategory! percentage: Decimal! }
            type ModelSubFundPercentage { assetTopCategory: AssetTopCategory! expenseRatio: Decimal id: String! name: String subAssetCategory: SubAssetCategory! targetPercentage: Decimal! type: FundType! }

            type FundConnection { nodes: [IFund!]! }
            interface IFund { balance: Decimal! description: String id: String! name: String type: FundType! }
            type Fund implements IFund { balance: Decimal! description: String id: String! name: String type: FundType! factSheetUrl: String prospectusUrl: String fundInformationUrl: String }
            type ModelFund implements IFund { balance: Decimal! description: String id: String! name: String type: FundType! subFunds: [ModelSubFund!]! }
            type ModelSubFund { name: String percent: Decimal! }

            type SaveRetirementOutlookFieldsResult { success: Boolean! }
            type UpdateSavingsRatePayload {
                newDollarAmount: Decimal
                newPercentAmount: Decimal
                oldDollarAmount: Decimal
                oldPercentAmount: Decimal
                transactionTime: DateTime
                moneyTypeNumber: Long!
                success: Boolean!
            }
            type ValidateSetDeferralsResult { isValid: Boolean! validationError: ValidateSetDeferralsErrorType retirementOutlookConsequence: RetirementOutlookConsequence }
            type RetirementOutlookConsequence { showConsequence: Boolean! consequence: ConsequenceDetail }
            type ConsequenceDetail { monthlyDeferralDifference: Decimal! monthlyRetirementIncomeDifference: Decimal! proposedMonthlyDeferral: Decimal! currentMonthlyDeferral: Decimal! }

            enum AccountStatus { ACTIVE TERMINATED }
            enum ActivityEntryType { DEFAULT FINANCIALACTIVITYENTRY SAVINGSRATEACTIVITYENTRY }
            enum AppFeatureEnum { DEFAULT INVESTMENTS UPDATESAVINGSRATE VESTEDBALANCES }
            enum AssetTopCategory { BALANCED BOND CAPITALPRESERVATION OTHER STOCK }
            enum BrandIdentifier { EMPLOYEEMOBILE PRITATRA401K RPLINK ML SOLVELIO MUTUAL BRALENOSACHS ALLETRO FISHER SYNERGY VANGUARD CENTRAL_1ST_FINANCIAL VALVOLIX_MUTUAL_GROUP INSURANCE_CENTER NORVINO_1ST_FINANCIAL VALVOLIX_FAMILY_INSURANCE SELVONIA_VALLEY_INSURANCE MID_COAST JALVAREX BRAVIVO_FEDERAL ALMEVIO_FEDERAL INSURANCE_PROS }
            enum DashboardCardEnum { BALANCE RATEOFRETURN SAVINGSRATE FINANCIALLITERACYCONTENT RECENTACTIVITY RETIREMENTOUTLOOK DISCLOSURE }
            enum DeferralTaxType { AFTERTAX PRETAX ROTH UNKNOWN }
            enum DeferralType { DOLLAR PERCENT }
            enum FundPerformanceClass { STANDARD STABLEPRICE MONEYMARKET }
            enum FundType { COMPANYSTOCK CORE DEFAULT MODEL PENDINGFUND SELFDIRECTEDBROKERAGE SELFDIRECTEDBROKERAGECASH SELFDIRECTEDBROKERAGEINVESTMENT SELFDIRECTEDBROKERAGEPENDING SUBFUND }
            enum ModelRebalanceFrequency { MONTHLY QUARTERLY ANNUALLY }
            enum MorningstarRating { NORATING ONESTAR TWOSTAR THREESTAR FOURSTAR FIVESTAR }
            enum PerformanceTimeFrame { MONTH QUARTER }
            enum PerformanceType { NAV MARKET COMPANYSTOCK }
            enum SavingsRateActivityType { DOLLARTODOLLAR DOLLARTOPERCENT PERCENTTODOLLAR PERCENTTOPERCENT }
            enum SubAssetCategory {
                ANNUITY BROKERAGEACCOUNT COMPANYSTOCK GLOBALSTOCK HIGHYIELDBOND INFLATIONPROTECTEDBOND INSURANCE INTERNATIONALBOND INTERNATIONALSTOCK
                MONEYMARKET NONTRADITIONALEQUITY OTHER REGIONALSTOCK SECTORSTOCK STABLEVALUE TARGETDATE TARGETRISK UNCLASSIFIED USBOND USSTOCK
            }
            enum ValidateSetDeferralsErrorType { REQUESTDATAINVALID REQUESTNOTALLOWED SYSTEMERROR }
            enum VestingStatusType { FULLYVESTED PARTIALLYVESTED NOTVESTED }
        ";

        //  Builds the schema: fields listed in Veldania.Resolvers are computed, every other field reads the property of the same name from the data.
        public static ISchema Create(Veldania veldania)
        {
            var schema = GraphQL.Types.Schema.For(Sdl, builder =>
            {
                // GraphQL.NET asks these checks which concrete type an interface value is. An
                // activity entry matches on its entryType text. A fund whose type is "MODEL"
                // becomes PlanModelFund or ModelFund, and any other type text, or none, becomes
                // PlanFund or Fund. An entry whose entryType is neither listed value matches no
                // type.
                builder.Types.For("FinancialActivityEntry").IsTypeOfFunc = o => Veldania.Text(o, "entryType") == "FINANCIALACTIVITYENTRY";
                builder.Types.For("SavingsRateActivityEntry").IsTypeOfFunc = o => Veldania.Text(o, "entryType") == "SAVINGSRATEACTIVITYENTRY";
                builder.Types.For("PlanFund").IsTypeOfFunc = o => Veldania.Text(o, "type") != "MODEL";
                builder.Types.For("PlanModelFund").IsTypeOfFunc = o => Veldania.Text(o, "type") == "MODEL";
                builder.Types.For("Fund").IsTypeOfFunc = o => Veldania.Text(o, "type") != "MODEL";
                builder.Types.For("ModelFund").IsTypeOfFunc = o => Veldania.Text(o, "type") == "MODEL";
            });
            var resolvers = veldania.Resolvers();
            // Each field first looks up its "ParentType.field" key, such as "Query.plans", among
            // the computed resolvers. Otherwise a JsonObject or Dictionary source gives the member
            // with the field's exact name. Any other source goes on to the default resolver.
            schema.FieldMiddleware.Use(next => context =>
            {
                var type = context.FieldDefinition.ResolvedType;
                if (resolvers.TryGetValue(context.ParentType.Name + "." + context.FieldDefinition.Name, out var resolve))
                {
                    return new ValueTask<object>(Output(resolve(context), type));
                }
                return context.Source switch
                {
                    JsonObject json => new ValueTask<object>(Output(json[context.FieldDefinition.Name], type)),
                    Dictionary<string, object> values => new ValueTask<object>(Output(values.GetValueOrDefault(context.FieldDefinition.Name), type)),
                    _ => next(context)
                };
            });
            return schema;
        }

        //  Turns stored JSON into what the field's graph type serializes: objects stay JSON, lists are mapped item by item, leaves become CLR values.
        private static object Output(object value, IGraphType type)
        {
            // Unwrapping one NonNull level lets "[X!]!" reach the list case and "X!" reach the
            // leaf case.
            if (type is NonNullGraphType nonNull)
            {
                type = nonNull.ResolvedType;
            }
            if (value is JsonArray array)
            {
                value = array.ToList();
            }
            if (type is ListGraphType list)
            {
                // Each item is converted against the list's item type. A value that is not an
                // IEnumerable<object>, null included, gives null here.
                return (value as IEnumerable<object>)?.Select(item => Output(item, list.ResolvedType)).ToList();
            }
            // JSON objects and already-converted values pass through unchanged, and their child
            // fields are resolved again through the middleware above.
            if (value is not JsonValue leaf)
            {
                return value;
            }
            // Leaves are converted by scalar name. For example, a Decimal field holding 12.5
            // returns 12.5m, and DateTime is returned as UTC. Enums, String and any other name
            // read the JSON text.
            return type.Name switch
            {
                "Long" => leaf.GetValue<long>(),
                "Int" => leaf.GetValue<int>(),
                "Decimal" => leaf.GetValue<decimal>(),
                "Boolean" => leaf.GetValue<bool>(),
                "DateTime" => Veldania.Date(leaf).UtcDateTime,
                _ => leaf.GetValue<string>()
            };
        }
    }
}
