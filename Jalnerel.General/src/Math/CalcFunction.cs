using System;

namespace Jalnerel.General.Math
{
    /// <summary>
    /// How a period's ensemble combines with other ensembles of the same period
    /// across multiple fatigue periods
    /// </summary>
    public enum CalcFunction
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named function.
        /// </summary>
        Average = 1,
        Median,
        Sum,
        Min,
        Max,
    }
}
