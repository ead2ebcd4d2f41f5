namespace Generate2
{
    /// <summary>
    /// Edits which GPS data (VTG, GGA or both) the PSON and Lodestar telegrams carry.
    /// </summary>
    public class TelegramSettingsGPSFlags : EnumSettingsDialog
    {
        /// <summary>
        /// Shows the row's settings; OK stores the edited value in them.
        /// </summary>
        public TelegramSettingsGPSFlags(TelegramSettings telegramSettings)
            : base("GPS Settings", "GPS data", 120, telegramSettings.GPSSettings,
                v => telegramSettings.GPSSettings = (GPSFlags)v)
        {
        }
    }
}
