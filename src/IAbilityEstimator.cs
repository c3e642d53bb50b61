using System.Collections.Generic;

namespace AdaptivityCore {
    /// <summary>
    /// A MLE-Options class should provide methods for ability estimation.
    /// It will set the scale independent distance between items in later steps.
    /// </summary>
    public interface IAbilityEstimator {
        /// <summary>
        /// estimates the person's ability based on the sum of probablilties, that the person responded correctly 
        /// to each item in answeredItemsSet and his response is equal to the item's correctness
        /// During the estimation process, the thea set of abilities to be search through, starts at the pondered current ability
        /// then start with the linspace of the min and max value of all the previously answered items.
        /// The ability will be estimated until the root calculated by the numerical-recipes-40 is min*10^(-6)
        /// </summary>
        /// <returns>the current estimation of the ability for a candidate based on theta values in a log scale</returns>
        /// <param name="answeredItemsSet">answered items.</param>
        /// <param name="currentAbility">The estimator's previous ability.</param>
        double EstimateAbility(List<AdaptivityItem> answeredItemsSet, double currentAbility);

        /// <summary>
        /// Sets the divisor for the ability reestimation procedure. This value has to be tuned by trial and error
        /// to fit the use cases best.
        /// </summary>
        /// <value>The reestimation divisor. Must not be 0, or else the program will crash.</value>
        double ReestimationDivisor { get; set; }

        /// <summary>
        /// Sets the difficulty bounds that are used to determine the min and max difficulty used for
        /// the ability estimation. This is integral to fit the inidividual parameters like deltaTheta to 
        /// the use case the best.
        /// </summary>
        /// <param name="minDiff">lower difficulty bound</param>
        /// <param name="maxDiff">upper difficulty bound</param>
        void SetDifficultyBounds(double minDiff, double maxDiff);

        /// <summary>
        /// Gets or sets a value indicating whether [debug enabled].
        /// </summary>
        /// <value><c>true</c> if [debug enabled]; otherwise, <c>false</c>.</value>
        bool DebugEnabled { get; set; }
    }
}
