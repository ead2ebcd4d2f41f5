/*
 * Pairs a telegram type with a name; both are set once by the constructor and only read
 * afterwards.
 */
namespace Generate2
{
    public class Telegram
    {
        TelegramTypes m_nId;
        string m_sName;
        /// <summary>
        /// Stores sName as given, with no check for null or empty.
        /// </summary>
        public Telegram(TelegramTypes nId, string sName)
        {
            m_nId = nId;
            m_sName = sName;
        }

        public TelegramTypes Id
        {
            get { return m_nId; }
        }

        public string Name
        {
            get { return m_sName; }
        }
    }
}
