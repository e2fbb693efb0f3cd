/*
 * Drives a debug menu list in which each development feature flag comes first as a "Name: On/Off"
 * row, followed by one row per ExtraOptions value. Some of those rows carry a live suffix such as
 * the build number. A press is routed by its list index either to toggling a flag or to an extra
 * action, and then the whole list is rebuilt and ListUpdated fires. Actions that need the view
 * report back through the Alert, HideFloatingDebugMenu and ReloadDashboard observables. Persistent
 * state lives in the settings store and DevelopmentFeatureFlags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using Shared.Source.Api.Veldania;
using Shared.Source.App.AssetAllocation;
using Shared.Source.App.Base;
using Shared.Source.Config;
using Shared.Source.Platform;
using Shared.Source.Session;
using Shared.Source.Util.DevelopmentFeatureFlags;

namespace Shared.Source.App.DebugMenu
{
    internal static class ExtraOptionsExtensions
    {
        /// <summary>
        /// Gives the fixed label, or the label prefix that GenerateList completes with a value; any
        /// option not listed here yields an empty string.
        /// </summary>
        public static string Name(this ExtraOptions option)
        {
            switch (option)
            {
                case ExtraOptions.Separator_1:
                case ExtraOptions.Separator_2:
                    return "---";
                case ExtraOptions.LogOut:
                    return "Log Out";
                case ExtraOptions.InvalidateCache:
                    return "Invalidate Middleware Repository Cache";
                case ExtraOptions.ResetBackToDefaults:
                    return "Reset back to defaults";
                case ExtraOptions.HideFloatingButton:
                    return "Hide Floating Button (iOS only)";
                case ExtraOptions.InvestmentsDetailsDummyData:
                    return "Invest. Dummy Data: ";
                case ExtraOptions.BuildNumber:
                    return "Build Number: ";
                case ExtraOptions.DeploymentEnvironment:
                    return "Deployment Environment: ";
                default:
                    return "";
            }
        }
    }

    public class DebugMenuViewModel : IViewModel
    {
        public const string ShowDebugMenuFloatingButtonOnStartupKey = "ShowDebugMenuFloatingButtonOnStartupKey";

        /// <summary>
        /// Captured once in the constructor; its order fixes both the first list rows and the index
        /// split used by HandleItemPressed.
        /// </summary>
        private readonly List<FeatureFlag> _flags;
        /// <summary>
        /// Replaced by a new list on every GenerateList call, so anyone holding an older reference
        /// keeps stale rows.
        /// </summary>
        public List<String> ListEntries;

        private readonly ISettingsStore _settings;
        private readonly IVeldaniaRepository _repository;
        private readonly IVersionProvider _versionProvider;
        private readonly IUserAccessController _userAccessController;

        private readonly Subject<Unit> _listUpdated = new Subject<Unit>();
        public IObservable<Unit> ListUpdated => _listUpdated;
        
        private readonly Subject<AlertViewData> _alert = new Subject<AlertViewData>();
        public IObservable<AlertViewData> Alert => _alert;
        
        private readonly Subject<Unit> _hideFloatingDebugMenu = new Subject<Unit>();
        public IObservable<Unit> HideFloatingDebugMenu => _hideFloatingDebugMenu;
        
        private readonly Subject<Unit> _reloadDashboard = new Subject<Unit>();
        public IObservable<Unit> ReloadDashboard => _reloadDashboard;

        public DebugMenuViewModel(ISettingsStore settings, IVeldaniaRepository repository, IUserAccessController userAccessController, IVersionProvider versionProvider)
        {
            _settings = settings;
            _repository = repository;
            _versionProvider = versionProvider;
            _userAccessController = userAccessController;

            // Enum.GetValues returns the flags sorted by their underlying values, which sets their
            // row order.
            _flags = Enum.GetValues(typeof(FeatureFlag)).Cast<FeatureFlag>().ToList();
            // This first ListUpdated emission reaches no subscriber, since a Subject does not
            // replay, so the initial rows have to be read from ListEntries directly.
            GenerateList();
            // Constructing the menu turns the startup floating button back on; within this class
            // only ResetBackToDefaults turns it off.
            settings.SetBool(ShowDebugMenuFloatingButtonOnStartupKey, true);
        }

        public void SetUp(ISetupData setupData = null)
        {
        }

        public void ViewDidShow()
        {
        }

        public void TearDown()
        {
        }

        private void GenerateList()
        {
            ListEntries = _flags.Select(flag =>
            {
                var stateText = DevelopmentFeatureFlags.IsEnabled(flag) ? "On" : "Off";
                return flag.Name() + ": " + stateText;
            }).ToList();

            // Suffixes are read while the list is built, so the dummy data, build and environment
            // rows show the values current at the last rebuild.
            var list = Enum.GetValues(typeof(ExtraOptions)).Cast<ExtraOptions>().ToList()
                .Select(option =>
                {
                    var str = option.Name();
                    switch (option)
                    {
                        case ExtraOptions.InvestmentsDetailsDummyData:
                            str += FundDetailsDummyData.GetSelectedOptionString();
                            break;
                        case ExtraOptions.BuildNumber:
                            str += _versionProvider.GetBuildNumber();
                            break;
                        case ExtraOptions.DeploymentEnvironment:
                            str += AppConfiguration.CurrentConfiguration.Value.ToString().ToUpper();
                            break;
                    }

                    return str;
                });
            ListEntries.AddRange(list);
            _listUpdated.OnNext(Unit.Default);
        }

        /// <summary>
        /// Rows map one to one onto indices: with three flags, index 2 toggles the third flag and
        /// index 4 becomes ExtraOptions value 1. The cast assumes the option values start at zero
        /// and follow their listed order. An index past the last option reaches the default case
        /// and throws, and a negative index throws in the flag list lookup.
        /// </summary>
        public void HandleItemPressed(int index)
        {
            if (index < _flags.Count)
            {
                var option = _flags[index];
                var existingValue = DevelopmentFeatureFlags.IsEnabled(option);
                DevelopmentFeatureFlags.Update(option, !existingValue);
            }
            else
            {
                var option = (ExtraOptions) (index - _flags.Count);
                switch (option)
                {
                    // Display-only rows do nothing here but still reach the rebuild below.
                    case ExtraOptions.Separator_1:
                    case ExtraOptions.Separator_2:
                    case ExtraOptions.BuildNumber:
                    case ExtraOptions.DeploymentEnvironment:
                        break;
                    case ExtraOptions.LogOut:
                    {
                        _userAccessController.Logout(LogoutReason.Default);
                        FireAlert("User Logged Out");
                        break;
                    }
                    case ExtraOptions.InvalidateCache:
                    {
                        _repository.InvalidateCache();
                        _reloadDashboard.OnNext(Unit.Default);
                        FireAlert("Cache invalidated");
                        break;
                    }
                    case ExtraOptions.ResetBackToDefaults:
                    {
                        DevelopmentFeatureFlags.Reset();
                        // Cleared after the flags reset, so the floating button stays off at the
                        // next startup until this menu is constructed again.
                        _settings.SetBool(ShowDebugMenuFloatingButtonOnStartupKey, false);
                        // Hiding is placed in the alert's OK action rather than fired at once.
                        FireAlert("Reset to defaults", null,
                            () => { _hideFloatingDebugMenu.OnNext(Unit.Default); });
                        break;
                    }
                    case ExtraOptions.HideFloatingButton:
                    {
                        FireAlert("Hiding floating button", null,
                            () => { _hideFloatingDebugMenu.OnNext(Unit.Default); });
                        break;
                    }
                    case ExtraOptions.InvestmentsDetailsDummyData:
                    {
                        // Cycling changes this row's suffix, which the rebuild below picks up.
                        FundDetailsDummyData.CycleDummyData();
                        break;
                    }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Runs after every handled press, so toggled flags and changed labels appear and
            // ListUpdated fires.
            GenerateList();
        }

        /// <summary>
        /// Wraps a message in a single-button alert whose optional action is attached to the OK
        /// button; a null title is passed through as is.
        /// </summary>
        private void FireAlert(string message, string title = null, Action action = null)
        {
            var alertViewData = new AlertViewData
            {
                Title = title,
                Message = message,
                PrimaryButtonText = "OK",
                PrimaryButtonAction = action
            };
            _alert.OnNext(alertViewData);
        }
    }
}
