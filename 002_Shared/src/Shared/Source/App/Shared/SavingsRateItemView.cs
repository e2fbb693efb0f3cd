/*
 * Immutable row data for one savings-rate line: a title and new and previous rate texts that the
 * caller has already formatted. default gives three null strings.
 */
namespace Shared.Source.App.Shared
{
    public readonly struct SavingsRateItemViewData
    {
        public string Title { get; }

        public string NewSavingsRateText { get; }

        public string PreviousSavingsRateText { get; }

        public SavingsRateItemViewData(string title, string newSavingsRateText, string previousSavingsRateText)
        {
            Title = title;
            NewSavingsRateText = newSavingsRateText;
            PreviousSavingsRateText = previousSavingsRateText;
        }
    }
}
