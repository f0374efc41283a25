/*
 * Small numeric helper that finds a power of ten: MostSignificantDigit scales 1 up or down until
 * it brackets the absolute value, then restores the sign.
 */
using System;

namespace GraphLib
{
	/// <summary>
	/// Common utility functions.
	/// </summary>
	public class Utilities
	{
		/// <summary>
		/// Returns the power of ten below the magnitude of the argument, with the argument's sign
		/// (eg. MostSignificantDigit(235) returns 100, MostSignificantDigit(-0.5f) returns -0.1)
		/// </summary>
		public static float MostSignificantDigit(float Value)
		{
			float TheAnswer = 1;
			float Val1 = Math.Abs(Value);
			float Sign = 1 * Math.Sign(Value);

			if (Val1 > 1) while (TheAnswer < Val1) TheAnswer *= 10;
			else while (TheAnswer > Val1) TheAnswer /= 10;
			
			// An exact power of ten above 1 returns one tenth of itself: 1000 stops at TheAnswer
			// 1000 and returns 100, while exactly 1 returns 1.
			if (Val1 > 1)
				return (Sign * TheAnswer / 10);
			else
				return (Sign * TheAnswer);
		}

		public Utilities()
		{
		}
	}
}
