// Stand-in for the third-party NullFX.Controls.NumericTextBox, written from its callers in
// Generate2 (FixedSine): a TextBox that takes numbers only.
using System.Globalization;
using System.Windows.Forms;

namespace NullFX.Controls
{
    /// <summary>
    /// A TextBox whose keys are limited to digits, one decimal point (when AllowDecimals) and a
    /// leading minus sign (when AllowNegative). The number is written with an invariant '.'.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// Whether one decimal point may be typed.
        /// </summary>
        public bool AllowDecimals { get; set; }

        /// <summary>
        /// Whether a minus sign may be typed at the start.
        /// </summary>
        public bool AllowNegative { get; set; }

        /// <summary>
        /// The number in the box; 0 while the text is not yet a number (empty or a lone sign).
        /// </summary>
        public double NumericValue
        {
            get
            {
                double value;
                return double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
            set
            {
                Text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Drops every typed character that would not keep the text a number.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            string rest = Text.Remove(SelectionStart, SelectionLength);
            bool beforeSign = SelectionStart == 0 && rest.StartsWith("-");
            char c = e.KeyChar;
            bool ok = char.IsControl(c) || !beforeSign && (c >= '0' && c <= '9' || c == '.' && AllowDecimals && !rest.Contains(".")
                || c == '-' && AllowNegative && SelectionStart == 0);
            e.Handled = !ok;
            base.OnKeyPress(e);
        }
    }
}
