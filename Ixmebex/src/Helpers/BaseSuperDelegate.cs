using System;
using System.Collections.Generic;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// A SuperDelegate subscriber: receives the events fired since its last call, oldest first.
    /// </summary>
    public delegate void BaseSuperDelegate(object sender, IList<EventArgs> eaList);
}
