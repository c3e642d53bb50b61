using System;
using System.Collections.Generic;

namespace AdaptivityCore {

    ///<summary>
    /// Plans to define a custom measure to maximize information not only at the current ability estimate but overall.
    /// </summary>
    public class GlobalInformation : IInformationCriteria {

        public double CalculateCriteria(List<AdaptivityItem> answeredItems, float currentAbility, AdaptivityItem nextItem) {
            throw new NotSupportedException("GlobalInformation does not provide a criteria calculation.");
        }

        public bool IsPositiveOriented() {
            throw new NotSupportedException("GlobalInformation does not provide an orientation.");
        }
    }
}
