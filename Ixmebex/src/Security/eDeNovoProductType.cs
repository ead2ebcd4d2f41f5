/*
 * Lists the product variants a licence can carry, each with a display name in its Description
 * attribute. Three alias names reuse existing values: Marksman is 2, Ranger2 is 5 and Invalid is
 * 0.
 */
using System.ComponentModel;

namespace Ixmebex.Security
{
    /// <summary>
    /// The product variants that the licence data can name. Marksman, Ranger2 and Invalid are the
    /// command line's names for DENOVO_MARKSMANLUSBL, DENOVO_RANGER2 and DENOVO_UNKNOWN.
    /// </summary>
    public enum eDeNovoProductType
    {
        /// <summary>
        /// Members without an explicit value count up from this 0 in written order, so inserting or
        /// reordering one renumbers every later member.
        /// </summary>
        [Description("Unknown")] DENOVO_UNKNOWN = 0,
        [Description("Marksman")] DENOVO_MARKSMAN,
        [Description("Marksman LUSBL")] DENOVO_MARKSMANLUSBL,
        [Description("Marksman Kingfish")] DENOVO_MARKSMAN_KINGFISH,
        [Description("Marksman Mace")] DENOVO_MARKSMAN_MACE,
        [Description("Ranger 2")] DENOVO_RANGER2,
        [Description("Ranger 2 HPR")] DENOVO_RANGER2HPR,
        [Description("Ranger 2 Lite")] DENOVO_RANGER2LITE,
        [Description("Ranger 2 LUSBL")] DENOVO_RANGER2LUSBL,
        [Description("Ranger 2 Micro")] DENOVO_RANGER2MICRORANGER,
        [Description("Ranger 2 Micro Plus")] DENOVO_RANGER2MICRORANGER_PLUS,
        [Description("Ranger 2 Mini")] DENOVO_RANGER2MINI,
        [Description("Ranger 2 Mini ESH")] DENOVO_RANGER2MINI_ESH,
        [Description("Ranger 2 Mini HF")] DENOVO_RANGER2MINI_HF,
        [Description("Ranger 2 Mini LP")] DENOVO_RANGER2MINI_LP,
        [Description("Ranger 2 Mini NSH")] DENOVO_RANGER2MINI_NSH,
        [Description("Ranger 2 OBC 5G")] DENOVO_RANGER2OBC5G,
        [Description("Ranger 2 OBC 6G")] DENOVO_RANGER2OBC6G,
        [Description("Ranger 2 Pro")] DENOVO_RANGER2PRO,
        [Description("Ranger 2 Ultra")] DENOVO_RANGER2ULTRA,
        [Description("Ranger 2 DP")] DENOVO_RANGER2_DP,
        [Description("Ranger 2 Survey")] DENOVO_RANGER2_SURVEY,
        /// <summary>
        /// An alias has the same numeric value as its target, so Enum.GetValues lists that value
        /// twice, and Enum.ToString or Enum.GetName may return either name; the repeated
        /// description gives the same text either way.
        /// </summary>
        [Description("Marksman LUSBL")] Marksman = DENOVO_MARKSMANLUSBL,
        [Description("Ranger 2")] Ranger2 = DENOVO_RANGER2,
        [Description("Unknown")] Invalid = DENOVO_UNKNOWN,
    }
}
