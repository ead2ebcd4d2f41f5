namespace Generate2
{
    /// <summary>
    /// Edits the GPS fix quality that GGA and VTG report, listed by the descriptions of its values.
    /// </summary>
    public class GPSFixValue : EnumSettingsDialog
    {
        /// <summary>
        /// Shows the row's settings; OK stores the edited value in them.
        /// </summary>
        public GPSFixValue(TelegramSettings telegramSettings)
            : base("GPS Fix Quality", "Fix quality", 250, telegramSettings.GPSFixSettings,
                v => telegramSettings.GPSFixSettings = (GPSFixQuality)v, true)
        {
        }
    }
}
