using Shared.Source.Util.Extensions;

namespace Shared.Source.Util
{
    public static class StringUtil
    {
        public static bool IsDeletingNonDigit(string before, string after, out string newAfter)
        {
            newAfter = after;

            // If there is no deletion, we're done
            if (before.Length - after.Length <= 0)
            {
                return false;
            }

            var position = before.FindFirstDifferingChar(after);

            var deletedChar = before.ToCharArray().ElementAtOrNull(position);

            // A non-digit at the start has no digit before it to delete.
            if (!deletedChar.HasValue || char.IsDigit(deletedChar.Value) || position == 0)
            {
                return false;
            }

            // A deleted non-digit also takes out the digit just before it. With position 2 in
            // "12-34" and after "1234", newAfter is "134".
            newAfter = after.Remove(position - 1, 1);
            return true;
        }
    }
}
