namespace FMSLib.Bindings
{
    /// <summary>
    /// One entry of an analog string binding: the text shown for a channel's number.
    /// </summary>
    public class AnalogStringCombo
    {
        public double NumericValue { get; set; }
        public string StringValue { get; set; }

        /// <summary>
        /// Lists show each entry as its number and its text.
        /// </summary>
        public override string ToString()
        {
            return NumericValue + " = " + StringValue;
        }
    }
}
