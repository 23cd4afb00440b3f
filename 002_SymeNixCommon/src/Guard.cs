/*
 * Static argument checks that throw when a value is null, a string is blank or the wrong length,
 * or a byte array is null or empty, naming the parameter in the exception.
 */
using System;

namespace SymeNix.Common
{
	public static class Guard
	{
        public static void AgainstNull(object value, string paramName)
        {
            if (value == null)
			{
                throw new ArgumentNullException(paramName);
			}
        }

		public static void AgainstEmptyString(string value, string paramName)
		{
			// Whitespace-only strings also fail, and they raise ArgumentNullException rather than
			// ArgumentException.
			if (string.IsNullOrWhiteSpace(value))
			{
				throw new ArgumentNullException(paramName);
			}
		}

		public static void AgainstStringLength(string value, int length, string paramName)
		{
			// Expects a non-null value, since Length is read directly; an exact match is required.
			if (value.Length != length)
			{
				throw new ArgumentException(String.Format("String length invalid. Should be {0} characters long", length), paramName);
			}
		}

		public static void AgainstArrayNullOrEmpty(byte[] value, string paramName)
		{
			// Null and zero-length arrays both raise ArgumentNullException.
			if (value == null || value.Length == 0)
			{
				throw new ArgumentNullException(paramName);
			}
		}
	}
}
