/*
 * Builds the data for a screen that lists investment funds grouped by category, and returns to the
 * asset allocation screen when it is dismissed. The constructor does all the work. It wires
 * PartnerBrand to the repository's dashboard data. It then fills a fixed flat list of category
 * headers, sub-category headers and Investment rows, publishes a fixed count label, and finally
 * signals DataUpdated. The count and update signals go through one-slot ReplaySubjects, so a view
 * that subscribes after construction still receives them. Navigation goes through the base class,
 * so dismissing also turns the tray's Investments button to the active colour.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Shared.Source.Api.Veldania;
using Shared.Source.App.AssetAllocation.AllFundsList;
using Shared.Source.App.AssetAllocation.List;
using Shared.Source.App.Base;
using Shared.Resources.Localization;
using Shared.Source.Analytics;
using Shared.Source.Util;

namespace Shared.Source.App.AssetAllocation
{
    public class AllFundsListViewModel : NavigationViewModel, IViewModel
    {
        public readonly IObservable<IBrand> PartnerBrand;
        private readonly IVeldaniaRepository _veldaniaRepository;
        private readonly IAnalyticsController _analytics;
        
        public static string CloseButtonAccessibilityString => AccessibilityStrings.Close_Button;
        public static string BackButtonText => LocalizedStrings.Back;

        /// <summary>
        /// Holds only the latest header text. The single value pushed in the constructor is
        /// replayed to later subscribers; without this buffer, a view that subscribes after
        /// construction would never see it.
        /// </summary>
        private readonly ReplaySubject<string> _investmentsCount = new ReplaySubject<string>(1);
        public IObservable<string> InvestmentsCount => _investmentsCount;
        
        /// <summary>
        /// Signals that ListData has been filled. Like the count, its one buffered Unit lets a view
        /// that subscribes after construction react straight away.
        /// </summary>
        private readonly ReplaySubject<Unit> _dataUpdated = new ReplaySubject<Unit>(1);
        public IObservable<Unit> DataUpdated => _dataUpdated;
        
        /// <summary>
        /// Flat row source that mixes TopCategory, SubCategory and Investment items. Grouping comes
        /// only from position: each header comes before the rows that belong to it.
        /// </summary>
        private readonly ListDataSource<IAllFundsListItem> _listData = new ListDataSource<IAllFundsListItem>();
        public IListDataSource<IAllFundsListItem> ListData => _listData;

        public AllFundsListViewModel(IBrandingHelper brandingHelper, IVeldaniaRepository veldaniaRepository, IAnalyticsController analytics) : base(analytics)
        {
            _veldaniaRepository = veldaniaRepository;
            _analytics = analytics;
            // GetSelectedPlanIid is read once here, at construction. The dashboard stream is then
            // passed through SelectPlan, SelectBrand and MapBrand in that order.
            PartnerBrand = _veldaniaRepository.GetDashboardDataObservable().SelectPlan(_veldaniaRepository.GetSelectedPlanIid()).SelectBrand().MapBrand(brandingHelper);
            
	        // Ten Investment rows are built first so they can be placed under their headers below.
	        // Every field is a display string, so "N/A" sits in the same fields as percentages and
	        // nothing is parsed as a number.
	        var targetRetirement2015Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2015 Inv",
		        ExpenseRatio = "0.11%",
		        Rating = 5,
		        ReturnYtd = "-10.59%",
		        Return1Year = "1.38%",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2025Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2025 Inv",
		        ExpenseRatio = "0.12%",
		        Rating = 4,
		        ReturnYtd = "-10.59%",
		        Return1Year = "1.38%",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2030Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2030 Inv",
		        ExpenseRatio = "0.13%",
		        Rating = 3,
		        ReturnYtd = "-10.59%",
		        Return1Year = "1.38%",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2035Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2035 Inv",
		        ExpenseRatio = "N/A",
		        Rating = 2,
		        ReturnYtd = "-10.59%",
		        Return1Year = "1.38%",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2040Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2040 Inv",
		        ExpenseRatio = "0.15%",
		        Rating = 1,
		        ReturnYtd = "-10.59%",
		        Return1Year = "1.38%",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2045Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2045 Inv",
		        ExpenseRatio = "0.16%",
		        Rating = 2,
		        ReturnYtd = "-10.59%",
		        Return1Year = "N/A",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2050Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2050 Inv",
		        ExpenseRatio = "0.17%",
		        Rating = 2,
		        ReturnYtd = "-10.59%",
		        Return1Year = "3.12%",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2055Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2055 Inv",
		        ExpenseRatio = "0.18%",
		        Rating = 2,
		        ReturnYtd = "-10.59%",
		        Return1Year = "9.00%",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2060Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2060 Inv",
		        ExpenseRatio = "0.19%",
		        Rating = 2,
		        ReturnYtd = "-10.59%",
		        Return1Year = "N/A",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
	        };
	        var targetRetirement2065Investment = new Investment
	        {
		        Name = "Vanguard Target Retirement 2065 Inv",
		        ExpenseRatio = "0.20%",
		        Rating = 2,
		        ReturnYtd = "-10.59%",
		        Return1Year = "0.01%",
		        Return3Year = "4.58%",
		        Return5Year = "6.21%",
		        Return10Year = "12.42%",
		        SinceInception = "10.00%"
            };
	            
	        
	        // The count is a literal and has to match the ten Investment items added below. It is
	        // pushed before SetData, but both reach late subscribers through replay.
	        _investmentsCount.OnNext("INVESTMENTS | 10");
	        
	        // Order defines the layout: a TopCategory, then its SubCategory headers, each followed
	        // by its Investment rows. TopCategory.Count is also a literal; for example, Stock says
	        // "4" for the 2015, 2025, 2030 and 2035 rows spread over two sub-categories. Each
	        // SubCategory repeats its parent's colour, so moving a row means updating both of
	        // these by hand.
	        _listData.SetData(new System.Collections.Generic.List<IAllFundsListItem>
	        {
		        new TopCategory
		        {
			        Name = "Stock",
			        Count = "4",
			        Color = AssetTopCategory.Color.Noble
		        },
		        new SubCategory
		        {
			        Name = "U.S. EQUITY",
			        CategoryColor = AssetTopCategory.Color.Noble
		        },
		        targetRetirement2015Investment,
		        targetRetirement2025Investment,
		        targetRetirement2030Investment,
		        new SubCategory
		        {
			        Name = "INTERNATIONAL EQUITY",
			        CategoryColor = AssetTopCategory.Color.Noble
		        },
		        targetRetirement2035Investment,
		        new TopCategory
		        {
			        Name = "Bond",
			        Count = "2",
			        Color = AssetTopCategory.Color.Iris
		        },
		        new SubCategory
		        {
			        Name = "U.S. BOND",
			        CategoryColor = AssetTopCategory.Color.Iris
		        },
		        targetRetirement2040Investment,
		        targetRetirement2045Investment,
		        new TopCategory
		        {
			        Name = "Capital Preservation",
			        Count = "4",
			        Color = AssetTopCategory.Color.Coral
		        },
		        new SubCategory
		        {
			        Name = "CAPITAL PRESERVATION",
			        CategoryColor = AssetTopCategory.Color.Coral
		        },
		        targetRetirement2050Investment,
		        targetRetirement2055Investment,
		        targetRetirement2060Investment,
		        targetRetirement2065Investment
	        });
	        
	        // Fired last, after SetData, so a subscriber reacting to it reads a fully populated
	        // ListData.
	        _dataUpdated.OnNext(Unit.Default);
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

        public void HandleDismissAction()
        {
            // The destination is AssetAllocation, so the base class's InvestmentsButtonColor
            // stream also emits the active colour.
            FireNavEvent(NavigationDestinations.AssetAllocation);
        }

        public void HandleFilterButtonPressed()
        {
        }

        public static string ScreenTitle = "*ALL INVESTMENTS*";
    }
}
