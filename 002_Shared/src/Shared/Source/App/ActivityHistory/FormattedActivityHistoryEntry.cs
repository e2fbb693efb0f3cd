/*
 * Turns one activity history entry, either a financial transaction or a savings rate change, into
 * display strings: a name, a main amount, an optional previous-amount subtitle, a date and a sign
 * flag. The constructor computes each field with a type switch over the entry.
 * HasAllRequiredElements is computed last from the name and main amount, and the list mapper uses
 * it to discard entries that cannot be shown.
 */
using System;
using Shared.Resources.Localization;
using static Shared.Source.GraphQL.AppModels.ActivityHistoryModel;
using Shared.Source.Util.Extensions;

namespace Shared.Source.App.ActivityHistory
{
    public class FormattedActivityHistoryEntry
    {
        const string SavingsRateChangeText = "SAVINGS RATE CHANGE";

        public readonly string EntryName;
        public readonly string MainAmount;
        public readonly string SubtitleAmount;
        public readonly string Date;
        public readonly bool IsAmountPositive;
        public readonly bool HasAllRequiredElements;

        /// <summary>
        /// Yields an empty placeholder: SubtitleAmount stays null and HasAllRequiredElements stays
        /// false.
        /// </summary>
        public FormattedActivityHistoryEntry()
        {
            EntryName = "";
            MainAmount = "";
            Date = "";
            IsAmountPositive = true;
        }

        public FormattedActivityHistoryEntry(IActivityHistoryEntry entry)
        {
            EntryName = ComputeEntryName(entry);
            MainAmount = FormatAmount(entry);
            SubtitleAmount = FormatSubtitleAmount(entry);
            Date = FormatDate(entry);
            IsAmountPositive = IsZeroOrPositive(entry);
            // Must run after EntryName and MainAmount are assigned, since it reads those fields.
            HasAllRequiredElements = ComputeHasAllRequiredElements();
        }

        private static string ComputeEntryName(IActivityHistoryEntry entry)
        {
            switch (entry)
            {
                case FinancialActivityHistoryEntry e:
                    // Financial names are trimmed and upper-cased, so " Deposit " becomes
                    // "DEPOSIT".
                    return e.EntryName.Trim().ToUpper();

                case SavingsRateActivityEntry e:
                    if (e.TaxType == null)
                        return null;

                    var taxType = e.TaxType.ToString().ToUpper();
                    // A known tax type yields its name upper-cased plus " SAVINGS RATE CHANGE". A
                    // null or Unknown tax type yields null, which later marks the entry as
                    // incomplete.
                    return e.TaxType != DeferralTaxType.Unknown ? taxType + " " + SavingsRateChangeText : null;
            }

            return null;
        }

        private static string FormatDate(IActivityHistoryEntry entry)
        {
            switch (entry)
            {
                case FinancialActivityHistoryEntry e:
                    return e.Date.ToEstString();

                case SavingsRateActivityEntry e:
                    return e.TransactionDate.ToEstString();
            }

            return "";
        }

        private static string FormatAmount(IActivityHistoryEntry entry)
        {
            switch (entry)
            {
                case FinancialActivityHistoryEntry e:
                    return e.Amount?.ToDollarValueString() ?? "";

                case SavingsRateActivityEntry e:
                    // Percent results show the current percent and dollar results show the current
                    // dollar amount. A missing dollar amount, or any other rate type, gives an
                    // empty string, which also marks the entry as incomplete.
                    switch (e.UseDollarOrPercent)
                    {
                        case SavingsRateActivityType.DollarToPercent:
                        case SavingsRateActivityType.PercentToPercent:
                            return e.CurrentPercent.ToPercentValueString();

                        case SavingsRateActivityType.DollarToDollar:
                        case SavingsRateActivityType.PercentToDollar:
                            return (e.CurrentDollarAmount)?.ToDollarValueString() ?? "";
                    }
                    return "";
            }

            return "";
        }

        private static string FormatSubtitleAmount(IActivityHistoryEntry entry)
        {
            switch (entry)
            {
                case FinancialActivityHistoryEntry e:
                    return null;

                case SavingsRateActivityEntry e:
                    string previousAmountString = null;

                    // The previous value comes from the side the change started on, so
                    // PercentToDollar shows a previous percent. A missing previous value is shown
                    // as zero, and a rate type outside these four leaves the subtitle null.
                    switch (e.UseDollarOrPercent)
                    {
                        case SavingsRateActivityType.PercentToDollar:
                        case SavingsRateActivityType.PercentToPercent:
                            previousAmountString = e.PreviousPercent?.ToPercentValueString() ?? 0M.ToPercentValueString();
                            break;

                        case SavingsRateActivityType.DollarToDollar:
                        case SavingsRateActivityType.DollarToPercent:
                            previousAmountString = e.PreviousDollarAmount?.ToDollarValueString() ?? 0M.ToDollarValueString();
                            break;
                    }

                    if (previousAmountString == null)
                        return null;

                    return String.Format(LocalizedStrings.Activity_History_Previous_Savings_Rate_Text, previousAmountString);
            }

            return "";
        }

        private static bool IsZeroOrPositive(IActivityHistoryEntry entry)
        {
            switch (entry)
            {
                case FinancialActivityHistoryEntry e:
                    // A null amount counts as zero and therefore as positive; savings rate entries
                    // are always treated as positive.
                    return e.Amount.GetValueOrDefault() >= 0;

                case SavingsRateActivityEntry e:
                    return true;
            }

            return true;
        }

        private bool ComputeHasAllRequiredElements()
        {
            return !(string.IsNullOrEmpty(EntryName) || string.IsNullOrEmpty(MainAmount));
        }
    }
}
