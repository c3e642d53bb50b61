using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdaptivityCore {
    public static class IRTUtility {

        /// <summary>
        /// Calculates the log likelihood of observing a set of items for a candidate with a given ability estimate
        /// </summary>
        /// <returns>The log likelihood of the given answers with the given ability estimate - pi = probability of getting item correct</returns>
        /// <param name="theta">the ability estimator</param>
        /// <param name="answeredItems">the items that have been answered yet</param>
        public static double LogLikelihood(double theta, List<AdaptivityItem> answeredItems) {
            var l = 0d;

            foreach (var item in answeredItems) {
                double a = item.DiscriminatingPower, b = item.Difficulty;
                // Unity's float e is used, so the result carries float precision in its base.
                var e = Mathf.Exp(1);
                var x = (int)item.Outcome;
                l += Math.Log(Math.Pow(Math.Pow(e, a * (theta - b)), x) / (1 + Math.Pow(e, a * (theta - b))));
            }

            return l;
        }
    }
}
