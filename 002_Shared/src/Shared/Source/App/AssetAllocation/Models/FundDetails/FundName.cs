/*
 * Fund-details title data: the fund name, whether an action row shows, and an add-or-edit button
 * whose text depends on ownership. Presses on that button are forwarded to the callback given at
 * construction, and are ignored if that callback is null.
 */
using System;
using Shared.Resources.Localization;

namespace Shared.Source.App.AssetAllocation.FundDetails
{
    public class FundName
    {
        private readonly Action _onModifyButtonPressed;

        public string Name;

        public bool ShowActionRow;

        public FundOwnershipType OwnershipType;

        public string ModifyButtonText
        {
            get
            {
                // Available funds get the add text and owned funds the edit text; any other enum
                // value throws, and ModifyButtonAccessibilityLabel throws with it because it reads
                // this property.
                switch (OwnershipType)
                {
                    case FundOwnershipType.Available:
                        return LocalizedStrings.FundDetails_InvestmentButton_Add;
                    case FundOwnershipType.Owned:
                        return LocalizedStrings.FundDetails_InvestmentButton_Edit;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public string ModifyButtonAccessibilityLabel => string.Format(AccessibilityStrings.InvestmentDetail_AddEditInvestmentButton, ModifyButtonText);

        public FundName(Action onModifyButtonPressed)
        {
            _onModifyButtonPressed = onModifyButtonPressed;
        }

        public void OnModifyButtonPressed()
        {
            _onModifyButtonPressed?.Invoke();
        }

        public enum FundOwnershipType
        {
            Available,
            Owned
        }
    }
}
