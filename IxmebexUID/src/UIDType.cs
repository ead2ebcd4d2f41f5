using System;

namespace Ixmebex.UID
{
    /// <summary>
    /// The raw value of a UID as a type of its own, so that it never competes with the long
    /// constructors of the UID classes
    /// </summary>
    [Serializable]
    public struct UIDType
    {
        private readonly long m_nValue;

        /// <summary>
        /// Initializes a new UIDType holding nValue
        /// </summary>
        public UIDType(long nValue)
        {
            m_nValue = nValue;
        }

        /// <summary>
        /// The raw value
        /// </summary>
        public long Value
        {
            get { return m_nValue; }
        }
    }
}
