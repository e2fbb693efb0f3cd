/*
 * Defines the vocabulary of analytics event parameters, and each instance packages one key/value
 * pair. The Name enum supplies the keys and the Value enum supplies fixed text values, both read
 * through their Description attributes. Counts and free text can be passed as an int or a string
 * instead. AnalyticsController gathers instances into one dictionary through AddToDictionary. A
 * static helper maps failed network and auth exceptions onto an error_source parameter, so error
 * events report a fixed category rather than exception text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Shared.Source.Api.Auth;
using Shared.Source.Api.Support;
using Shared.Source.Util;
using Shared.Source.Util.Extensions;

namespace Shared.Source.Analytics {
    public class EventParameter {
        /// <summary>
        /// Parameter keys are sent as their Description text, not the member name, so editing a
        /// Description changes the reported key. Keys must stay unique within one event, because
        /// AddToDictionary rejects repeats.
        /// </summary>
        public enum Name {
            [Description("fund_count")]
            FundCount,
            [Description("switch_status")]
            SwitchStatus,
            [Description("login_attempts")]
            LoginAttempts,
            [Description("login_status")]
            LoginStatus,
            [Description("login_prompt_count")]
            LoginPromptCount,
            [Description("enrollment_selection")]
            EnrollmentSelection,
            [Description("error_selection")]
            ErrorSelection,
            [Description("help_selection")]
            HelpSelection,
            [Description("error_source")]
            ErrorSource,
            [Description("error_count")]
            DashboardErrorCount,
            [Description("error_list")]
            DashboardErrorList,
            [Description("disclosures_selection")]
            DisclosuresSelection,
            [Description("recent_activity_count")]
            RecentActivityCount,
            [Description("recent_activity_status")]
            RecentActivityStatus,
            [Description("investment_count")]
            InvestmentCount,
            [Description("investment_type")]
            InvestmentType,
            [Description("investment_description_status")]
            InvestmentDescriptionStatus,
            [Description("biometric_prompt_count")]
            BiometricPromptCount,
            [Description("biometric_status")]
            BiometricStatus,
            [Description("screen_name")]
            ScreenName,
            [Description("savings_rate_type_changes")]
            SavingsRateTypeChanges,
            [Description("savings_rate_change_status")]
            SavingsRateChangeStatus,
            [Description("savings_rate_type")]
            SavingsRateType,
            [Description("savings_rate_cancel_selection")]
            SavingsRateCancelSelection,
            [Description("balance_breakdown_status")]
            BalanceBreakdownStatus,
            [Description("vested_balance_row_count")]
            VestedBalanceRowCount,
            [Description("retirement_outlook_status")]
            RetirementOutlookStatus,
            [Description("savings_rate_change")]
            SavingsRateChange,
            [Description("retirement_outlook_changes")]
            RetirementOutlookChanges,
            [Description("plan_count_active")]
            PlanCountActive,
            [Description("plan_count_inactive")]
            PlanCountInactive,
            [Description("brand_name_selection")]
            BrandNameSelection,
            [Description("plan_count")]
            PlanCount,
            [Description("top_category_count")]
            TopCategoryCount,
            [Description("top_category_detail_type")]
            TopCategoryDetailType,
            [Description("detail_view_count")]
            DetailViewCount
        }
        
        
        /// <summary>
        /// Fixed parameter values, sent as their Description text. Some members share text, such as
        /// ErrorOther and Other, which both send "Other", so the receiving side cannot tell them
        /// apart.
        /// </summary>
        public enum Value {
            [Description("Enabled")]
            Enabled,
            [Description("Disabled")]
            Disabled,
            [Description("Success")]
            Success,
            [Description("Failure")]
            Failure,
            [Description("Yes")]
            Yes,
            [Description("No")]
            No,
            [Description("Cancel")]
            Cancel,
            [Description("Retry")]
            Retry,
            [Description("Default")]
            Default,
            [Description("Error")]
            Error,

            [Description("Login Help")]
            LoginHelp,
            [Description("Unlock Account")]
            UnlockAccount,
            [Description("Log out")]
            LogOut,
            [Description("Forgot Username")]
            ForgotUsername,
            [Description("Forgot Password")]
            ForgotPassword,

            [Description("Account Locked")]
            ErrorAccountLocked,           
            [Description("No Server Connection")]
            ErrorNoServer,
            [Description("No Internet Connection")]
            ErrorNoConnection,
            [Description("Bad Credentials")]
            ErrorBadUsernamePassword,
            [Description("Plan in Conversion")]
            ErrorPlanInConversion,
            [Description("Cert Pinning Failure")]
            ErrorCertPinningFailure,
            [Description("Authentication Error")]
            ErrorBiometricAuthentication,
            [Description("Token Error")]
            ErrorToken,
            [Description("Other")]
            ErrorOther,
            [Description("Balance Null")]
            DashboardInvalidBalance,
            [Description("Dashboard Response Failure")]
            DashboardResponseFailure,

            [Description("Request Data Invalid")]
            ErrorSavingsRateRequestInvalid,
            [Description("Request Not Allowed")]
            ErrorSavingsRateRequestNotAllowed,

            [Description("Balance Breakdown")]
            ErrorBalanceBreakdown,
            [Description("Vested Balance")]
            ErrorVestedBalance,

            [Description("Investment List")]
            ErrorInvestmentList,

            [Description("My Investments")]
            DashboardMyInvestmentsCard,
            [Description("Personal Rate of Return")]
            DashboardRateOfReturnCard,
            [Description("Recent Activity")]
            DashboardRecentActivityCard,
            [Description("Savings Rate")]
            DashboardSavingsRateCard,
            [Description("Retirement Outlook")]
            DashboardRetirementOutlookCard,
            [Description("Terms & conditions")]
            TermsAndConditions,
            [Description("Core Fund")]
            CoreFund,
            [Description("Model")]
            Model,

            // SavingsRate value parameters
            [Description("Pre-Tax")]      PreTax,
            [Description("Roth")]         Roth,
            [Description("After-Tax")]    AfterTax,

            [Description("Change All To")]    ChangeAllToSavingsRate,

            [Description("Affirm Pre-tax when Auto-Enrolled")]   AffirmPreTax,

            [Description("Increase Pre-tax")] IncreasePreTax,
            [Description("Decrease Pre-tax")] DecreasePreTax,

            [Description("Increase Roth")] IncreaseRoth,
            [Description("Decrease Roth")] DecreaseRoth,

            [Description("Increase After-tax")]   IncreaseAfterTax,
            [Description("Decrease After-tax")]   DecreaseAfterTax,
            [Description("Yes, Discard")]     YesDiscard,
            [Description("N/A")]    NotApplicable,

            [Description("Pre-tax Savings Rate")]    PreTaxSavingsRate,
            [Description("Salary")] Salary,
            [Description("Age")]    Age,

            [Description("Assets")]  Assets,
            [Description("Balanced")]    Balanced,
            [Description("Stock")]   Stock,
            [Description("Bond")]    Bond,
            [Description("Capital Preservation")]     CapitalPreservation,
            [Description("Other")]   Other,
        }

        /// <summary>
        /// The key of the pair, which is resolved to its Description only when it is added to a
        /// dictionary.
        /// </summary>
        private readonly Name _name;

        /// <summary>
        /// Holds a string for enum and string values or a boxed int for counts, so the platform
        /// layer receives whichever type the constructor was given.
        /// </summary>
        private readonly object _value;


        /// <summary>
        /// Stores the Description text at construction, so the enum itself is never passed on; for
        /// example, Value.LoginHelp is stored as "Login Help".
        /// </summary>
        public EventParameter(Name name, Value eventValue) {
            _name = name;
            _value = eventValue.GetDescription();
        }

        /// <summary>
        /// Keeps the number as an int rather than text, for count-style keys such as fund_count.
        /// </summary>
        public EventParameter(Name name, int intValue) {
            _name = name;
            _value = intValue;
        }

        /// <summary>
        /// A null string is stored as is and becomes a null dictionary value; the controller
        /// filters out only null EventParameter instances, not null values inside them.
        /// </summary>
        public EventParameter(Name name, string stringValue) {
            _name = name;
            _value = stringValue;
        }

        /// <summary>
        /// Adds rather than sets, so a second parameter with the same Name in one event makes a
        /// Dictionary throw ArgumentException instead of overwriting the first.
        /// </summary>
        public void AddToDictionary(IDictionary<string, object> dictionary) {
            dictionary.Add(_name.GetDescription(), _value);
        }



        /// <summary>
        /// Works in three steps: take ErrorType only if e is a BaseException, choose a value by
        /// whether that type is a network or an auth type, then fall back to ErrorOther when
        /// nothing was chosen. For example, a plain InvalidOperationException gives a null
        /// ErrorType, no case matches, and the result is error_source = "Other".
        /// </summary>
        public static EventParameter MapExceptionErrorSourceParameter(Exception e) {
            Nullable<Value> errorSource = null;
            var baseException = e as BaseException;
            // Null when e is null or not a BaseException, which skips both switch branches below.
            var errorType = baseException?.ErrorType;
            switch (errorType) {
                // Type pattern matching on the boxed enum picks the branch, so each exception
                // family keeps its own mapping table.
                case NetworkException.ExceptionType exceptionType:
                    switch (exceptionType) {
                        case NetworkException.ExceptionType.NoNetworkConnection:
                            errorSource = Value.ErrorNoConnection;
                            break;
                        case NetworkException.ExceptionType.CertPinningFailure:
                            errorSource = Value.ErrorCertPinningFailure;
                            break;
                        // A timeout is reported as "No Server Connection".
                        case NetworkException.ExceptionType.ServerTimeout:
                            errorSource = Value.ErrorNoServer;
                            break;
                        case NetworkException.ExceptionType.UnexpectedResponse:
                        case NetworkException.ExceptionType.Other:
                            errorSource = Value.ErrorOther;
                            break;
                        // Any value not listed above, such as an integer cast to the enum, throws
                        // ArgumentOutOfRangeException out of this method instead of reaching the
                        // ErrorOther fallback, so extending the enum needs a new case here.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case AuthException.ExceptionType exceptionType:
                    switch (exceptionType) {
                        case AuthException.ExceptionType.InvalidUsernameOrPassword:
                            errorSource = Value.ErrorBadUsernamePassword;
                            break;
                        case AuthException.ExceptionType.AccountLocked:
                            errorSource = Value.ErrorAccountLocked;
                            break;
                        case AuthException.ExceptionType.PlanNotAvailable:
                            errorSource = Value.ErrorPlanInConversion;
                            break;
                        // These two leave errorSource null, so they end up as ErrorOther through
                        // the fallback below.
                        case AuthException.ExceptionType.NotAuthenticated:
                        case AuthException.ExceptionType.Other:
                            break;
                        case AuthException.ExceptionType.InvalidRefreshToken:
                            errorSource = Value.ErrorToken;
                            break;
                        // As with the network branch, unlisted auth values throw here instead of
                        // falling back.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
            }

            // The fallback covers non-BaseException errors, ErrorType families other than network
            // and auth, and the auth cases left null above.
            return new EventParameter(Name.ErrorSource, errorSource ?? Value.ErrorOther);
        }
    }
}
