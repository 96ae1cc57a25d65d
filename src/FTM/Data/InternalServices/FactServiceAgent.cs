// Stand-in for the maker's historical-facts web service (a remote service that cannot be had):
// it answers truthfully that it has no historical facts.
using System.Collections.Generic;
using System.Linq;
using FTM.Shared;

namespace FTM.Data.InternalServices
{
    public class FactServiceAgent
    {
        public IEnumerable<IFact> GetHistoricalFacts()
        {
            return Enumerable.Empty<IFact>();
        }
    }
}
