/*
 * Holds the state of a paged savings-rate editor: the current position and, for each page, the
 * money type, starting rate, tax type, title and view model.
 */
using Shared.Source.App.Base;
using Shared.Source.Platform;
using Shared.Source.Util.Extensions;
using System.Reactive.Subjects;
using static Shared.Resources.Localization.LocalizedStrings;

namespace Shared.Source.App.SavingsRate
{
    public struct PageData
    {
        public int CurrentIndex { get; internal set; }

        /// <summary>
        /// PageData is a struct, but a copy shares this same array, so changes to an element show
        /// through every copy.
        /// </summary>
        public Page[] Pages { get; internal set; }

        public struct Page
        {
            /// <summary>
            /// Both money type members have public setters, while the other members can be set only
            /// inside this assembly.
            /// </summary>
            public long MoneyTypeNumber { get; set; }

            public string MoneyTypeName { get; set; }

            public decimal InitialSavingsRateValue { get; internal set; }

            public GraphQL.AppModels.SavingsRateModel.DeferralTaxType TaxType { get; internal set; }

            public string Title { get; internal set; }

            public SavingsRatePageViewModel ViewModel { get; internal set; }
        }
    }
}
