/*
 * Pairs a dropdown label with a ping count. It has no JSON attributes and uses lowercase field
 * names.
 */
namespace WOK.Data
{
    public class DropdownData
    {
        public string label;
        public int pingCount;
    }
}
