/*
 * Contract for highlighting a card view and later clearing that highlight.
 */
using Android.Views;

namespace AndroidApp.Source.App.Dashboard.Cards
{
    public interface ICardHighlighter
    {
        void Highlight(View view);

        void UnHighlight();
    }
}
