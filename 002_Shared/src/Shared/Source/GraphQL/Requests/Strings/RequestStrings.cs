/*
 * Holds the GraphQL operation texts the app sends, one public static string per operation. Each is
 * a verbatim string, so its newlines and indentation are sent as-is; GraphQL treats that
 * whitespace as insignificant. The variables each text declares ($planFilter, $overrides, $input
 * and so on) must be supplied by the caller under exactly those names and input types. The
 * selection sets define the JSON shape that response classes such as ActivityHistoryResponse,
 * AssetAllocationsResponse, DashboardResponse and IPlanFund mirror, so a field added or renamed
 * here needs a matching property there.
 */
namespace Shared.Source.GraphQL.Requests
{
    public static class RequestStrings
    {
        /// <summary>
        /// Both filters are optional, because their types have no "!", so omitting them lets the
        /// server apply its own defaults. Fields under "...on FinancialActivityEntry" come back
        /// only for entries of that concrete type, and the SavingsRateActivityEntry fields
        /// likewise. ActivityHistoryResponse.IActivityHistoryEntry flattens both groups into one
        /// class, and ActivityHistoryModel picks the branch by entryType, so entryType must stay
        /// selected.
        /// </summary>
        public static string ActivityHistory =
        @"
            query ActivityHistory(
                $planFilter: PlanFilterInput,
                $activityFilter: ActivityHistoryFilterInput
            )
            {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        activity(filter: $activityFilter) {
                            nodes {
                                entryName
                                entryType
                                ...on FinancialActivityEntry {
                                    amount
                                    date
                                }
                                ...on SavingsRateActivityEntry {
                                    currentDollarAmount
                                    currentPercent
                                    previousDollarAmount
                                    previousPercent
                                    transactionDate
                                    useDollarOrPercent
                                    taxType
                                }
                            }
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// Reads holdings as a three-level tree: top category with its balancePercentage, then
        /// sub-category, then fund balances. subFundBalances is selected only one level deep, and
        /// AssetAllocationsResponse reuses FundBalance for it. A sub-fund's own subFundBalances is
        /// therefore never requested and stays unset after deserialization.
        /// </summary>
        public static string AssetAllocations =
        @"
            query AssetAllocations(
                $planFilter: PlanFilterInput
            ) {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        currentInvestments {
                            investmentsByTopCategory {
                                topCategory
                                balancePercentage
                                investmentsBySubCategory {
                                    subCategory
                                    fundBalances {
                                        balance
                                        id
                                        name
                                        shares
                                        percentage
                                        priceDate
                                        type
                                        subFundBalances {
                                            id
                                            name
                                            balance
                                            percentage
                                            type
                                            shares
                                            priceDate
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// $buildNumberFilter is required, as ConfigurationFilterInput!, so the request must carry
        /// it. plans has no filter here, so every plan node the server returns is loaded in one
        /// round trip. Configuration cards and features are fetched alongside them and end up in
        /// DashboardResponse.Data.Configuration.
        /// </summary>
        public static string Dashboard =
        @"
            query Dashboard($buildNumberFilter: ConfigurationFilterInput!)
            {
                configuration(filter: $buildNumberFilter) {
                    cards {
                        cardType
                    }
                    features {
                        featureType
                    }
                }
                plans {
                    nodes {
                        iID
                        planAvailabilityInformation {
                            isInConversion
                            isShutOff
                        }
                        planName
                        planId
                        customerServiceNumber
                        planBrand {
                            brand
                            fundDisclaimerText
                        }
                        personalInformation {
                            firstName
                        }
                        financialSummary {
                            balance {
                                amount
                                balanceDate
                                priceDate
                            }
                            savingsRate {
                                deferrals {
                                    taxType
                                }
                            }
                        }
                        retirementOutlook {
                            isAvailable
                        }
                        status
                    }
                }
            }
        ";

        /// <summary>
        /// The plan filter picks the plans and the investment-options filter picks the funds.
        /// Fields outside the two inline fragments come back for every fund. price and priceDate
        /// come only for PlanFund. Rebalance details and target compositions come only for
        /// PlanModelFund, so on any one fund one of those groups is absent.
        /// </summary>
        public static string FundDetails =
        @"
            query FundDetails(
                $planFilter: PlanFilterInput,
                $investmentOptionsFilter: InvestmentOptionFilterInput
            )
            {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                       investmentOptions(filter: $investmentOptionsFilter){
                           funds{
                               id
                               assetTopCategory
                               subAssetCategory
                               description
                               disclaimers
                               expenseRatio
                               morningstarRating
                               morningstarSecondaryBenchmark
                               factSheetUrl
                               inceptionDate
                               prospectusUrl
                               fundPerformanceClass
                               dalviTecFundLinkUrl
                               name
                               type
                               ticker
                               pastPerformance{
                                   asOfDate
                                   fiveYearsPercentage
                                   oneMonthPercentage
                                   oneYearPercentage
                                   sevenDayYieldAsOfDate
                                   sevenDayYieldPercentage
                                   sinceInceptionPercentage
                                   tenYearsPercentage
                                   threeMonthsPercentage
                                   threeYearsPercentage
                                   timeFrame
                                   type
                                   yearToDatePercentage
                               }
                               ...on PlanFund{
                                   price      
                                   priceDate                       
                               }
                               ...on PlanModelFund{
                                   rebalanceDetails{
                                       lastRebalanceDate
                                       nextRebalanceDate
                                       rebalanceFrequency
                                   }
                                    targetSubFundComposition {
                                        topCategory
                                        percentage
                                    }
                                    targetSubFundsInvestmentPercentages {
                                        assetTopCategory
                                        expenseRatio
                                        id
                                        name
                                        subAssetCategory
                                        targetPercentage
                                        type
                                    }
                               }
                           }
                       }
                    }
                }
            }
        ";

        /// <summary>
        /// Unlike FundDetails, this reads the participant's holdings. The "...on Fund" fragment
        /// adds document links and "...on ModelFund" adds sub-fund names with percents. Nodes of
        /// any other concrete type return only the five shared fields.
        /// </summary>
        public static string Investments =
        @"
            query Investments(
                $planFilter: PlanFilterInput, 
                $investmentsFilter: InvestmentsFilterInput
            )
            {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        investments(filter: $investmentsFilter) {
                            nodes {
                                balance
                                description
                                id
                                name
                                type
                                ...on Fund {
                                    factSheetUrl
                                    prospectusUrl
                                    fundInformationUrl
                                }
                                ...on ModelFund {
                                    subFunds {
                                        name
                                        percent
                                    }
                                }
                            }
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// Takes no variables and returns one minimum supported build number per platform, android
        /// and iOS. A caller compares the entry for its own platform with its own build.
        /// </summary>
        public static string MinimumVersion =
        @"
            query MinimumVersion {
                minimumSupportedBuildNumber {
                    android
                    iOS
                }
            }
        ";

        /// <summary>
        /// Fetches only what a profile view needs from every plan node: iID, planName and
        /// firstName. There is no plan filter.
        /// </summary>
        public static string Profile =
        @"
            query Dashboard
            {
                plans {
                    nodes {
                        iID
                        planName
                        personalInformation {
                            firstName
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// Returns a single rateOfReturn per plan, selected through the optional plan filter.
        /// </summary>
        public static string RateOfReturn =
        @"
            query RateOfReturn($planFilter: PlanFilterInput)
            {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        financialSummary {
                            rateOfReturn
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// $overrides is passed to projections, so the server recomputes balanceAtRetirement and
        /// monthlyIncome with the supplied inputs instead of the stored ones. Omitting it gives the
        /// same projection as the card query.
        /// </summary>
        public static string RetirementOutlookCalculationData =
        @"
            query RetirementOutlookCalculationData($planFilter: PlanFilterInput, $overrides: ProjectionOverridesInput) {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        retirementOutlook {
                            projections(overrides: $overrides) {
                                balanceAtRetirement
                                monthlyIncome
                            }
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// Returns a smaller set than RetirementOutlookFullData: salary plus the two headline
        /// projections, enough for a summary card.
        /// </summary>
        public static string RetirementOutlookCardData =
        @"
            query RetirementOutlookCardData($planFilter: PlanFilterInput) {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        retirementOutlook {
                            calculatorInputs {
                                salary
                            }
                            projections {
                                monthlyIncome
                                balanceAtRetirement
                            }
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// Returns every calculator input along with the projections, including savingsRateUsed, so
        /// a caller can show the values a projection was computed from. These inputs are the ones a
        /// caller can change through the overrides of RetirementOutlookCalculationData.
        /// </summary>
        public static string RetirementOutlookFullData =
        @"
            query RetirementOutlookFullData($planFilter: PlanFilterInput) {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        retirementOutlook {
                            calculatorInputs {
                                currentAge
                                includeSocialSecurity
                                isMarried
                                lifeExpectancy
                                outsideAssets
                                postRetirementInflationRate
                                postRetirementRateOfReturn
                                preRetirementInflationRate
                                preRetirementRateOfReturn
                                retirementAge
                                salary
                            }
                            projections {
                                balanceAtRetirement
                                monthlyIncome
                                savingsRateUsed
                            }
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// A mutation with a required SaveRetirementOutputFieldInput. It reports only a success
        /// flag, so the caller must re-query to see the saved values.
        /// </summary>
        public static string RetirementOutlookSaveData =
        @"
            mutation RetirementOutlookSaveData($overrides: SaveRetirementOutputFieldInput!) {
                saveRetirementOutlookFields(input: $overrides) {
                    success
                }
            }
        ";

        /// <summary>
        /// For each plan it returns every deferral with both dollar and percentage amounts, plus
        /// readOnly and supportedDeferralTypes. moneyTypeNumber identifies a deferral and appears
        /// again in the SavingsRateSaveData result.
        /// </summary>
        public static string SavingsRate =
        @"
            query SavingsRate($planFilter: PlanFilterInput)
            {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        financialSummary {
                            savingsRate {
                                deferrals {
                                    dollarAmount
                                    moneyTypeName
                                    moneyTypeNumber
                                    percentageAmount
                                    taxType
                                }
                                readOnly
                                supportedDeferralTypes
                            }
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// Applies a savings-rate change. The result carries old and new dollar and percent amounts
        /// with moneyTypeNumber and transactionTime, so a caller can show what changed without a
        /// second query.
        /// </summary>
        public static string SavingsRateSaveData =
        @"
            mutation SavingsRateSaveData($input: UpdateSavingsRateInput!) {
                updateSavingsRateForPlan(input: $input)
                {
                    newDollarAmount
                    newPercentAmount
                    oldDollarAmount
                    oldPercentAmount
                    transactionTime
                    moneyTypeNumber
                    success
                }
            }
        ";

        /// <summary>
        /// Takes the same UpdateSavingsRateInput! as SavingsRateSaveData, so one input value can be
        /// checked here and then submitted there. Besides isValid and validationError it returns
        /// retirementOutlookConsequence, and its showConsequence flag says whether the monthly
        /// differences are to be shown.
        /// </summary>
        public static string SavingsRateValidateData =
        @"
            mutation SavingsRateValidateData($input: UpdateSavingsRateInput!) {
                validateSavingsRateChangesForEmployee(input: $input)
                {
                    isValid
                    validationError
                    retirementOutlookConsequence {
                        showConsequence
                        consequence {
                            monthlyDeferralDifference
                            monthlyRetirementIncomeDifference
                            proposedMonthlyDeferral
                            currentMonthlyDeferral
                        }
                    }
                }
            }
        ";

        /// <summary>
        /// Each total comes as an amount with its balanceDate. vestedBalanceByMoneyTypes splits the
        /// vested figures per money type with vestedPercentage and vestingStatus.
        /// </summary>
        public static string VestedBalance =
        @"
            query VestedBalance($planFilter: PlanFilterInput)
            {
                plans(filter: $planFilter) {
                    nodes {
                        iID
                        financialSummary {
                            totalBalance {
                                amount
                                balanceDate
                            }
                            totalLoanBalance {
                                amount
                                balanceDate
                            }
                            totalVestedBalance {
                                amount
                                balanceDate
                            }
                            vestedBalanceAfterLoanRepayment {
                                amount
                                balanceDate
                            }
                            vestedBalanceByMoneyTypes {
                                balance {
                                    amount
                                    balanceDate
                                }
                                vestedPercentage
                                vestedBalance
                                moneyTypeName
                                vestingStatus
                            }
                        }
                    }
                }
            }
        ";
    }
}
