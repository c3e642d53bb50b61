using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AdaptivityCore {

    ///<summary>
    /// This class is an essential part of the adaptive testing model.
    /// As this is a MLE esimator which is only able to estimate the log likelihood for abilities
    /// with 1 parameter, is calculates the difference of the ability to test items in log measures,
    /// so this is not the 'standard' logit. As we only use the log(p(X=x)) == log(pi^x*(1-pi)^(1-x)) = x*log(pi)+(1-x)*log(1-pi) which
    /// is a measure for thetas which equal the one of a rasch, 1-pl or 2-pl model, but do so only up to a constant 'deltaTheta'.
    /// As MLE is a hill climbing estimation procedure this parameter cannot change the choice of the estimator, but is
    /// necessary for measuring the particular personal test growth.
    ///</summary>
    [System.Serializable]
    public class MLEHillClimbing : IAbilityEstimator {

        /// <summary>
        /// Sets the divisor for the ability reestimation procedure. This value is a constant
        /// in the procedure described in 'Weird as an Item Response' chapter 3 page 4f.
        /// This divisor has to be tuned by trial and error to fit the particular use
        /// case the best.
        /// </summary>
        /// <value>The reestimation divisor. Must not be 0, or else the program will crash.</value>
        public double ReestimationDivisor {
            get { return this.reestimationDivisor; }
            set { this.reestimationDivisor = value; }
        }

        public bool DebugEnabled {
            get { return this.debugEnabled; }
            set { this.debugEnabled = value; }
        }

        private double reestimationDivisor = 2.0;
        //For uniform debug output
        private double minDifficulty;
        private double maxDifficulty;

        private bool debugEnabled;

        public void SetDifficultyBounds(double minDiff, double maxDiff) {
            this.minDifficulty = minDiff;
            this.maxDifficulty = maxDiff;
        }

        /// <summary>
        /// Estimates the ability based on the answered items and the previous ability estimate.
        /// </summary>
        /// <returns>the current ability estimate</returns>
        public double EstimateAbility(List<AdaptivityItem> answeredItemsSet, double currentAbility) {
            // No answers leave the ability unchanged.
            if (answeredItemsSet.Count == 0) {
                return currentAbility;
            }

            var answeredItems = new List<AdaptivityItem>();
            answeredItems.AddRange(answeredItemsSet);

            var onlyPositives = true;
            var onlyNegatives = true;

            //Make sure, answeredItems actually only conatins answered items and prepare data to extract some item parameters
            var difficulties = new List<double>();
            foreach (var item in answeredItems) {
                if ((int)item.Outcome < 0) {
                    throw new ArgumentException("Unanswered or Denied items in answered Items! Cannot estimate Ability with the list of answered items");
                }

                if (onlyPositives) {
                    onlyPositives = item.Outcome == AdaptivityItem.AnswerState.Success;
                }

                if (onlyNegatives) {
                    onlyNegatives = item.Outcome == AdaptivityItem.AnswerState.Failed;
                }

                difficulties.Add(item.Difficulty);
            }


            // With answers all right or all wrong the likelihood has no interior maximum, so the
            // ability moves toward a difficulty bound instead.
            if (onlyNegatives || onlyPositives) {
                return this.ReestimateTheta(currentAbility, onlyPositives);
            }

            var min = difficulties.Min();
            var max = difficulties.Max();
            var absMax = Double.NegativeInfinity;
            var best = Double.NegativeInfinity;

            // Decimal precision of the estimate: a new best within 10^-precisionDigits of the last
            // best ends the search.
            int precisionDigits = 6;
            // Each of 10 passes samples 10 points and narrows to one step on either side of the
            // best, e.g. range [2, 6] gives step 4/9, then [best - 0.44, best + 0.44].
            for (int j = 0; j < 10; j++) {
                var thetaCandidates = this.LinSpace(min, max, 10).ToList();
                var step = thetaCandidates[1] - thetaCandidates[0];

                var lastLL = Double.NegativeInfinity;
                foreach (var candidate in thetaCandidates) {
                    var ll = IRTUtility.LogLikelihood(candidate, answeredItems);
                    // Stops at the first drop, assuming the likelihood is unimodal over the grid.
                    if (ll < lastLL) {
                        break;
                    }

                    lastLL = ll;
                    if (ll > absMax) {
                        if (Math.Abs(best - candidate) < Math.Pow(10, -1 * precisionDigits)) {
                            return candidate;
                        }
                        else {
                            absMax = ll;
                            best = candidate;
                        }
                    }
                }

                min = best - step;
                max = best + step;
            }

            return best;
        }

        private double ReestimateTheta(double initialAbility, bool allCorrect) {
            var result = 0.0;

            if (allCorrect) {
                // Moves the ability by 1/divisor of the gap to maxDifficulty: 4 with max 10 and
                // divisor 2 gives 7.
                result = initialAbility + ((this.maxDifficulty - initialAbility) / this.reestimationDivisor);
                if (this.debugEnabled) {
                    Debug.Log(@"Positive Reestimation: " + initialAbility + @" + ((" + this.maxDifficulty + @" - " + initialAbility + @") / " + this.reestimationDivisor + @") = " + result);
                }
                return result;
            }

            // Symmetric downward step: 4 with min 1 and divisor 2 gives 2.5.
            result = initialAbility - ((initialAbility - this.minDifficulty) / this.reestimationDivisor);
            if (this.debugEnabled) {
                Debug.Log(@"Negative Reestimation: " + initialAbility + @" - ((" + initialAbility + @" - " + this.minDifficulty + @") / " + this.reestimationDivisor + @") = " + result);
            }
            return result;
        }

        /// <summary>
        /// Return evenly spaced numbers over a specified [start, stop].
        /// </summary>
        /// <returns>Returns num evenly spaced samples, calculated over the interval [start, stop].</returns>
        /// <param name="start">The starting value of the sequence.</param>
        /// <param name="stop">The end value of the sequence.</param>
        /// <param name="num">Number of samples to generate.</param>
        /// <param name="endpoint">If True, stop is the last sample. Otherwise, it is not included. (Default value = True)</param>
        private IEnumerable<double> LinSpace(double start, double stop, int num, bool endpoint = true) {
            var result = new List<double>();
            if (num <= 0) {
                return result;
            }
            if (endpoint) {
                if (num == 1) {
                    return new List<double> { start };
                }
                // num samples include both ends: start 0, stop 1, num 10 gives a step of 1/9.
                var step = (stop - start) / (num - 1);
                result = this.Arange(0, num).Select(v => v * step + start).ToList();
            }
            else {
                var step = (stop - start) / num;
                result = this.Arange(0, num).Select(v => v * step + start).ToList();
            }
            return result;
        }

        private IEnumerable<double> Arange(double start, int count) {
            return Enumerable.Range((int)start, count).Select(v => (double)v);
        }
    }
}
