namespace Generate2
{
    /// <summary>
    /// Edits the tracking mode that the DVL telegrams report.
    /// </summary>
    public class TelegramSettingsDVLData : EnumSettingsDialog
    {
        /// <summary>
        /// Shows the row's settings; OK stores the edited value in them.
        /// </summary>
        public TelegramSettingsDVLData(TelegramSettings telegramSettings)
            : base("DVL Data Settings", "Data mode", 140, telegramSettings.DVLDataMode,
                v => telegramSettings.DVLDataMode = (DVLMode)v)
        {
        }
    }
}
