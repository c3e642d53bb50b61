using System.Collections.Generic;

namespace AdaptivityCore {

    ///<summary>
    /// defines what the system will call to evaluate a specific item for serving to the candidate.
    ///</summary>
    public interface IInformationCriteria {

        /// <summary>
        /// Evaluates the candidate item based on the adaptivityItems that have been answered yet, the candidates ability
        /// estimate in the log scale, and the natural number: n = number of items answered by the candidate
        /// </summary>
        /// <returns>The criteria.</returns>
        /// <param name="answeredItems">All items that where already answered within this session.</param>
        /// <param name="currentAbility">The person's current ability estimate</param>
        /// <param name="nextItem">The candidate item that is evaluated based on the current conditions.</param>
        double CalculateCriteria(List<AdaptivityItem> answeredItems, float currentAbility, AdaptivityItem nextItem);

        /// <summary>
        /// Determines whether this instance is positive oriented. If this returns false the criteria is negative
        /// oriented and items that lead to lower criteria values are selected.
        /// </summary>
        /// <returns><c>true</c> if this instance is positive oriented; otherwise, <c>false</c>.</returns>
        bool IsPositiveOriented();
    }
}
