/*
 * Holds one star's number and whether that star is gold.
 */
using Prism.Events;

namespace SymeNix.Models
{
    public class MemberStars
    {
        public int StarNumber { get; set; }
        public bool Gold { get; set; }
    }
}
