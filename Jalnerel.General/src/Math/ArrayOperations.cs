/*
 * Reduces float arrays to single values: CalcFunctions maps a CalcFunction to sum, min, max,
 * average or median, PercentileCalc computes an interpolated percentile over sorted data, and
 * EnsembleCalc chooses between a plain reduction and a percentile by its Mode, handing percentiles
 * to an IPercentileCalc.
 */
using System;
using System.Linq;

namespace Jalnerel.General.Math {
	public static class CalcFunctions {
		public static float Calculate(float[] vals, CalcFunction func) {
			switch (func) {
				case CalcFunction.Average:
					return Average(vals);
				case CalcFunction.Max:
					return Max(vals);
				case CalcFunction.Median:
					// Median needs sorted input, so it gets a sorted copy and the caller's array
					// keeps its order.
					return Median(vals.OrderBy(v => v).ToArray());
				case CalcFunction.Min:
					return Min(vals);
				case CalcFunction.Sum:
					return Sum(vals);
				default:
					throw new ArgumentException("Unsupported ArrayCalcType");
			}
		}

		/// <summary>
		/// Expects vals already sorted ascending. Example: [1,3,4,5] gives index 2 and (3+4)/2 =
		/// 3.5; [1,2,9] gives index 1 and returns 2.
		/// </summary>
		public static float Median(float[] vals) {
			if (vals.Length == 1) {
				return vals[0];
			}
			if (vals.Length == 2) {
				return vals.Average();
			}

			int index = vals.Length / 2;
			if (vals.Length % 2 == 0) {
				return (vals[index - 1] + vals[index]) / 2.0f;
			}

			return vals[index];
		}

		public static float Average(float[] vals) {
			return vals.Average();
		}
		public static float Sum(float[] vals) {
			return vals.Sum();
		}
		public static float Min(float[] vals) {
			return vals.Min();
		}
		public static float Max(float[] vals) {
			return vals.Max();
		}
	}

	/// <summary>
	/// Calculate percentile of an array
	/// 
	/// CalculatePercentile logic
	/// 
	/// 10 values: 1 2 3 4 5 6 7 8 9 10, n = 10
	/// Percentile P: 
	/// 90 => (90 / 100) * (10 - 1)
	///       0.9 * 9
	///       8.1 + 1 = 9.1
	/// 
	///       value[8] + (value[9] - value[8]) * 0.1
	///       9 + 0.1 * 1 = 9.1
	/// 
	/// 25 => (25 / 100) * (10 - 1)
	///       0.25 * 9
	///       2.25 + 1 = 3.25
	///       
	///      value[2] + value[3] * 0.25
	///      3 + 0.25 * 1 = 3.25
	///      
	/// Another example:     
	/// 8 values: 1 3 4 5 6 10 21 25, n = 8
	/// Percentile P:
	/// 75 => (75 / 100) * (8 - 1)
	///       0.75 * 7
	///       5.25 + 1 = 6.25
	/// 
	/// value[5] + value[6] * 0.25
	/// 10 + 0.25 * 11 = 12.75      
	/// </summary>
	public class PercentileCalc : IPercentileCalc {
		/// <summary>
		/// Array.Sort reorders the caller's array in place before the percentile is taken.
		/// </summary>
		public float CalculatePercentile(float[] values, int percentile) {
			SortArray(values);
			return CalculatePercentileOnSortedArray(values, percentile);
		}

		void SortArray(float[] arrayToSort) {
			// start off by sorting the array.
			Array.Sort(arrayToSort);
		}
		//http://www.excel-easy.com/examples/percentile.html
		//this is excel's PERCENTILE.INC function
		// watch out for off by one errors
		public float CalculatePercentileOnSortedArray(float[] values, int percentile) {
			int n = values.Length;
			if (n == 0) {
				throw new ArgumentException("Cannot calculate percentile on empty array");
			}
			if (n == 1) {
				return values[0];
			}
			// special case for median
			if (percentile == 50) {
				return CalcFunctions.Median(values);
			}

			// 1-based rank; 100f forces float division, since integer percentile / 100 would be 0
			// for anything below 100. Percentile 0 gives rank 1 and the first value; 100 gives
			// rank n and the last.
			float rank = ((percentile / 100f) * (n - 1)) + 1;
			if (rank <= 1) {
				return values[0];
			}
			if ((int)rank >= n) {
				return values[n - 1];
			}
			int pos = (int)rank;
			float fract = rank - pos;
			// Interpolates between 1-based ranks pos and pos+1, which are array indices pos-1 and
			// pos.
			return values[pos - 1] + fract * (values[pos] - values[pos - 1]);
		}
	}




	public class EnsembleCalc : IEnsembleCalc {
		public EnsembleCalcMode Mode { get; set; }
		IPercentileCalc percentileCalc;

		public EnsembleCalc() {
			this.percentileCalc = new PercentileCalc();
		}

		public EnsembleCalc(IPercentileCalc percentileCalc) {
			this.percentileCalc = percentileCalc;
		}

		/// <summary>
		/// Min, Max and Average ignore percentile and isSorted; any other Mode falls through to the
		/// percentile path, where isSorted decides whether the array is sorted in place first.
		/// </summary>
		public float Calculate(float[] values, int percentile, bool isSorted) {
			switch (Mode) {
				case EnsembleCalcMode.Min:
					return values.Min();
				case EnsembleCalcMode.Max:
					return values.Max();
				case EnsembleCalcMode.Average:
					return values.Average();
			}
			if (isSorted) {
				return percentileCalc.CalculatePercentileOnSortedArray(values, percentile);
			} else {
				return percentileCalc.CalculatePercentile(values, percentile);
			}
		}
	}
}
