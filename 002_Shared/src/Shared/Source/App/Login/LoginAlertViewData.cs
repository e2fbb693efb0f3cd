/*
 * Builds the title, message, button labels and automation id of a login error alert from a
 * LoginErrorType, on top of the fields that AlertViewData holds. The constructor stores the
 * caller's four button and dismissal actions unchanged. It first clears the button texts and
 * automation id, then fills them in through one switch over the error type. The platform argument
 * only matters for RefreshFailure, where it picks the message text.
 */
using System;
using Shared.Resources.Localization;
using Shared.Source.App.Base;
using Shared.Source.Platform;

namespace Shared.Source.App.Login
{
    public class LoginAlertViewData : AlertViewData
    {
        /// <summary>
        /// Assigned only to the error types a user can fix or retry; RefreshFailure and Other leave
        /// AutomationIdentifier null.
        /// </summary>
        public static string LoginErrorModalAutomationIdentifier = "login_error_modal";

        /// <summary>
        /// The error kind the alert was built for, kept so callers can tell alerts apart after
        /// construction.
        /// </summary>
        public readonly LoginErrorType Type;

        /// <summary>
        /// All actions default to null, so a caller that passes none gets an alert whose buttons
        /// carry no handler.
        /// </summary>
        public LoginAlertViewData(LoginErrorType type, Action primaryButtonAction = null, Action secondaryButtonAction = null, Action cancelButtonAction = null, Action dismissalAction = null, PlatformId platform = PlatformId.Unknown)
        {
            Type = type;

            PrimaryButtonAction = primaryButtonAction;
            SecondaryButtonAction = secondaryButtonAction;
            CancelButtonAction = cancelButtonAction;
            DismissalAction = dismissalAction;

            // Cleared before the switch so each case sets only the labels it needs; NoConnection,
            // for example, shows just a primary OK button and leaves secondary and cancel null.
            PrimaryButtonText = null;
            SecondaryButtonText = null;
            CancelButtonText = null;

            AutomationIdentifier = null;

            // Title and Message come from shared localized strings, so two error types can share
            // the same wording.
            switch (type)
            {
                case LoginErrorType.BadUsernamePassword:
                    Title = LocalizedStrings.Oops;
                    Message = LocalizedStrings.Login_Error_BadUsernameOrPassword_Modal_Message;
                    PrimaryButtonText = LocalizedStrings.Login_Error_BadUsernameOrPassword_LoginHelp_Button_Title;
                    CancelButtonText = LocalizedStrings.Close;
                    AutomationIdentifier = LoginErrorModalAutomationIdentifier;
                    break;
                case LoginErrorType.AccountLocked:
                    Title = LocalizedStrings.Login_Error_AccountLockout_Modal_Title;
                    Message = LocalizedStrings.Login_Error_AccountLockout_Modal_Message;
                    PrimaryButtonText = LocalizedStrings.Login_Error_AccountLockout_Modal_PhoneNumber_Button_Title;
                    CancelButtonText = LocalizedStrings.Cancel;
                    AutomationIdentifier = LoginErrorModalAutomationIdentifier;
                    break;
                case LoginErrorType.NoConnection:
                    Title = LocalizedStrings.Login_Error_NoConnection_Modal_Title;
                    Message = LocalizedStrings.Login_Error_NoConnection_Modal_Message;
                    PrimaryButtonText = LocalizedStrings.OK;
                    AutomationIdentifier = LoginErrorModalAutomationIdentifier;
                    break;
                case LoginErrorType.NoServer:
                    Title = LocalizedStrings.Login_Error_NoServerConnection_Modal_Title;
                    Message = LocalizedStrings.Login_Error_NoServerConnection_Modal_Message;
                    PrimaryButtonText = LocalizedStrings.OK;
                    AutomationIdentifier = LoginErrorModalAutomationIdentifier;
                    break;
                case LoginErrorType.PlanInConversion:
                    Title = LocalizedStrings.Login_Error_PlanInConversion_Modal_Title;
                    Message = LocalizedStrings.Login_Error_PlanInConversion_Modal_Message;
                    PrimaryButtonText = LocalizedStrings.OK;
                    AutomationIdentifier = LoginErrorModalAutomationIdentifier;
                    break;
                // The only case that reads platform; it also leaves CancelButtonText and
                // AutomationIdentifier null.
                case LoginErrorType.RefreshFailure:
                    this.Title = LocalizedStrings.Token_Refresh_Dialog_Title;
                    this.PrimaryButtonText = LocalizedStrings.OK;

                    switch (platform)
                    {
                        case PlatformId.Android:
                            this.Message = LocalizedStrings.Android_Token_Refresh_Dialog_Message;
                            break;
                        case PlatformId.IOS:
                            this.Message = LocalizedStrings.Ios_Token_Refresh_Dialog_Message;
                            break;
                        // For Unknown or any other platform, Message is not assigned here and
                        // keeps whatever the base class holds.
                        default:
                            break;
                    }

                    break;
                // Shows the same title, message and OK button as NoServer but sets no automation
                // identifier.
                case LoginErrorType.Other:
                    Title = LocalizedStrings.Login_Error_NoServerConnection_Modal_Title;
                    Message = LocalizedStrings.Login_Error_NoServerConnection_Modal_Message;
                    PrimaryButtonText = LocalizedStrings.OK;
                    break;

                default:
                    // Reached for an integer cast to LoginErrorType that is not a declared member,
                    // so such a value fails at construction instead of giving an empty alert.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
        /// <summary>
        /// Adding a member here needs a matching case above, or constructing an alert with it
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public enum LoginErrorType
        {
            BadUsernamePassword,
            AccountLocked,
            NoConnection,
            NoServer,
            PlanInConversion,
            RefreshFailure,
            Other
        }
    }
}
