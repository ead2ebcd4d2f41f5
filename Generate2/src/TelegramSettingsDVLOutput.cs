namespace Generate2
{
    /// <summary>
    /// Edits whether the DVL PD4/PD5 telegrams are sent in binary or ASCII.
    /// </summary>
    public class TelegramSettingsDVLOutput : EnumSettingsDialog
    {
        /// <summary>
        /// Shows the row's settings; OK stores the edited value in them.
        /// </summary>
        public TelegramSettingsDVLOutput(TelegramSettings telegramSettings)
            : base("DVL Output Settings", "Output format", 120, telegramSettings.DVLTelegramFormat,
                v => telegramSettings.DVLTelegramFormat = (DVLTelegramMode)v)
        {
        }
    }
}
