using System;

namespace Jalnerel.General.Math
{
    /// <summary>
    /// This interface is to group a selection of percentile calculators
    /// </summary>
    public interface IPercentileCalc
    {
        /// <summary>
        /// percentile is an integer, for example 90 for the 90th percentile.
        /// </summary>
        float CalculatePercentile(float[] values, int percentile);

        /// <summary>
        /// The caller must pass values already sorted in ascending order.
        /// </summary>
        float CalculatePercentileOnSortedArray(float[] values, int percentile);
    }

    /// <summary>
    /// This interface is to group a selection of ensemble calculators
    /// </summary>
    public interface IEnsembleCalc
    {
        /// <summary>
        /// isSorted tells the implementation whether values are already ordered, so it can choose
        /// the sorted or unsorted path.
        /// </summary>
        float Calculate(float[] values, int percentile, bool isSorted);
    }
}
