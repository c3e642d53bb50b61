using System;
using System.Collections.Generic;

namespace AdaptivityCore {

    ///<summary>
    /// Implements the Fisher Information as described in https://dl.acm.org/citation.cfm?id=989548
    /// Selects the items which provides the highest amount of information for test candidates at their 
    /// current ability.
    ///</summary>
    [System.Serializable]
    public class FisherInformation : IInformationCriteria {

        public double CalculateCriteria(List<AdaptivityItem> answeredItems, float currentAbility, AdaptivityItem nextItem) {
            var s = 0.0;

            foreach (var item in answeredItems) {
                s += this.FisherReduced(item.DiscriminatingPower, item.Difficulty, item.GuessingProbability, currentAbility);
            }
            s += this.FisherReduced(nextItem.DiscriminatingPower, nextItem.Difficulty, nextItem.GuessingProbability, currentAbility);

            return s;
        }

        public bool IsPositiveOriented() {
            return true;
        }

        private double FisherReduced(double a, double b, double c, double theta) {
            // I = P'^2 / (P * (1 - P)), the information of one item.
            return Math.Pow(this.PiDerivation(a, b, c, theta), 2) / (this.Pi(a, b, c, theta) * (1 - this.Pi(a, b, c, theta)));
        }

        /// <summary>
        /// 3PL
        /// </summary>
        /// <returns>3PL</returns>
        /// <param name="a">the discrimination factor</param>
        /// <param name="b">the difficulty factor</param>
        /// <param name="c">the guessing probability</param>
        /// <param name="theta">the current ability estimate</param>
        private double Pi(double a, double b, double c, double theta) {
            return c + (1 - c) * (Math.Exp(a * (theta - b)) / (1 + Math.Exp(a * (theta - b))));
        }

        private double PiDerivation(double a, double b, double c, double theta) {
            return -1 * a * (c - 1) * Math.Pow(Math.Exp(1), a * (theta - b)) / Math.Pow(Math.Pow(Math.Exp(1), a * (theta - b)) + 1, 2);
        }
    }
}
