/*
 * Pairs a value with its unit; ToString joins them without a space.
 */
namespace Drive.Entities
{
    public class GenericMeasure
    {
        public string Value { get; set; }
        public string Unit { get; set; }

        public override string ToString()
        {
            return Value + Unit;
        }
    }
}
