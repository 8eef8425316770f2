/*
 * Sorts strings in ascending order by case-sensitive ordinal comparison that ignores culture.
 */
namespace FolderExplorer
{
    public class AscendingComparer : IComparer<string>
    {
        public int Compare(string? x, string? y)
        {
            return string.Compare(x, y, StringComparison.Ordinal);
        }
    }
}
