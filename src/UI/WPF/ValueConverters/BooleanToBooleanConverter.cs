/*
 * Passes true and false to the base converter's constructor, with bool as the converted type.
 */
namespace Pelvodor.UI.WPF.ValueConverters
{
    internal class BooleanToBooleanConverter : BaseBooleanConverter<bool>
    {
        public BooleanToBooleanConverter() : base(true, false)
        {
        }
    }
}
