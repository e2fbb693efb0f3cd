/*
 * Holds the content of an alert: a title, a message, up to three labelled buttons each paired with
 * an action, a dismissal callback and an automation identifier, all as plain settable properties.
 */
namespace Shared.Source.App.Base
{
    using System;

    public class AlertViewData
    {
        public string Title { get; set; }
        public string Message { get; set; }

        public string PrimaryButtonText { get; set; }
        public Action PrimaryButtonAction { get; set; }

        public string SecondaryButtonText { get; set; }
        public Action SecondaryButtonAction { get; set; }

        public string CancelButtonText { get; set; }
        public Action CancelButtonAction { get; set; }
        
        public Action DismissalAction { get; set; }
        
        public string AutomationIdentifier { get; set; }
    }
}
