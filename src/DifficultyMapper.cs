using System;

namespace AdaptivityCore {

    /// <summary>A class for mapping number values into another interval.
    /// Usefull for normalization procedures.</summary>
    public class DifficultyMapper {
        private readonly double inputFrom;
        private readonly double inputTo;
        private readonly double inputToAbs;
        private readonly double outputFrom;
        private readonly double outputTo;
        private readonly double outputToAbs;

        /// <summary>Create a new instance of the DifficultyMapper that is able to map given numbers from the first given interval into a new interval.</summary>
        /// <param name="inputFrom">input lower bound</param>
        /// <param name="inputTo">input upper bound</param>
        /// <param name="outputFrom">output lower bound</param>
        /// <param name="outputTo">output upper bound</param>
        public DifficultyMapper(double inputFrom, double inputTo, double outputFrom, double outputTo) {
            // Equal bounds pass this check but make inputToAbs zero, so Map would then divide by
            // zero.
            if (inputFrom > inputTo) {
                throw new ArgumentException("inputFrom must be lower than inputTo!");
            }

            if (outputFrom > outputTo) {
                throw new ArgumentException("outputFrom must be lower than outputTo!");
            }

            this.inputFrom = inputFrom;
            this.inputTo = inputTo;
            inputToAbs = this.inputTo - this.inputFrom;
            this.outputFrom = outputFrom;
            this.outputTo = outputTo;
            outputToAbs = this.outputTo - this.outputFrom;
        }

        /// <summary>Create a new instance of the DifficultyMapper that is able to map given numbers from the first given interval into a new interval.</summary>
        /// <param name="inputFrom">input lower bound</param>
        /// <param name="inputTo">input upper bound</param>
        /// <param name="outputFrom">output lower bound</param>
        /// <param name="outputTo">output upper bound</param>
        public DifficultyMapper(float inputFrom, float inputTo, float outputFrom, float outputTo) {
            if (inputFrom > inputTo) {
                throw new ArgumentException("inputFrom must be lower than inputTo!");
            }

            if (outputFrom > outputTo) {
                throw new ArgumentException("outputFrom must be lower than outputTo!");
            }

            this.inputFrom = inputFrom;
            this.inputTo = inputTo;
            inputToAbs = this.inputTo - this.inputFrom;
            this.outputFrom = outputFrom;
            this.outputTo = outputTo;
            outputToAbs = this.outputTo - this.outputFrom;
        }

        /// <summary>Maps the given input to the new range</summary>
        /// <param name="input">the input to be mapped</param>
        public double Map(double input) {
            // Values outside the input interval throw instead of being clamped, so the bounds must
            // cover every value passed in.
            if (input < inputFrom || input > inputTo) {
                throw new ArgumentException("The value of input must be in the range [inputFrom ... inputTo]");
            }

            double deltaToInputFrom = input - inputFrom;
            double ratio = deltaToInputFrom / inputToAbs;
            return (outputToAbs * ratio) + outputFrom;
        }

        /// <summary>Maps the given input to the new range</summary>
        /// <param name="input">the input to be mapped</param>
        public float Map(float input) {
            // Computed in double and narrowed back to float, which may round the result slightly.
            return (float)Map((double)input);
        }
    }
}
