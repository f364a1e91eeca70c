/*
 * Named vertical positions that both grids turn into scroll alignment values.
 */
namespace WOK.UI
{
    public class Alignment
    {
        public enum AlignmentType
        {
            Upper,
            Middle,
            Lower
        }
    }
}
