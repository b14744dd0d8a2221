/*
 * Represents a card expiration as month and year strings. The two-argument constructor validates
 * them against the local clock and keeps the year as two digits. ToString joins the two year
 * first.
 */
namespace TriPos.Shared.Requests
{
	using System;
	using System.Text;

	using TriPos.Shared.Common;
	using TriPos.Shared.Resources;

	public class ExpirationDate
	{
		private const string ExpirationMonthParamName = "expirationMonth";
		private const string ExpirationYearParamName = "expirationYear";

		public ExpirationDate()
		{
			this.ExpirationMonth = string.Empty;
			this.ExpirationYear = string.Empty;
		}

		/// <summary>
		/// The checks run in this order: year length, month parse and range, year parse, then
		/// comparison with the current date. The first failure throws.
		/// </summary>
		public ExpirationDate(string expirationMonth, string expirationYear)
		{
			if (expirationYear.Length != 2
				&& expirationYear.Length != 4)
			{
				throw new ArgumentException(ExceptionMessages.ExpirationYearInvalidLength, ExpirationYearParamName);
			}

			int intExpirationMonth;
			if (!int.TryParse(expirationMonth, out intExpirationMonth))
			{
				throw new ArgumentException(ExceptionMessages.IntegerExpected, ExpirationMonthParamName);
			}

			if (intExpirationMonth > 12
					|| intExpirationMonth < 1)
			{
				throw new ArgumentOutOfRangeException(ExpirationMonthParamName, ExceptionMessages.ExpirationMonthOutOfRange);
			}

			int intExpirationYear;
			if (!int.TryParse(expirationYear, out intExpirationYear))
			{
				throw new ArgumentException(ExceptionMessages.IntegerExpected, ExpirationYearParamName);
			}

			DateTime localDateTime = DateTime.Now;
			int currentYear = localDateTime.Year;
			int currentMonth = localDateTime.Month;
			if (expirationYear.Length == 2)
			{
				// Two-digit years are read as 2000-based, so "27" becomes 2027 before the range
				// check.
				intExpirationYear += 2000;
			}

			// Max expiration year is 50 years from now.
			if (intExpirationYear < currentYear || intExpirationYear > (currentYear + 50))
			{
				throw new ArgumentOutOfRangeException(ExpirationYearParamName, ExceptionMessages.ExpirationYearOutOfRange);
			}

			// A month earlier than the current one is rejected only in the current year, and the
			// current month itself still passes.
			if (intExpirationYear == currentYear && intExpirationMonth < currentMonth)
			{
				// The card expired in the current year.
				throw new ArgumentOutOfRangeException(ExpirationMonthParamName, ExceptionMessages.ExpirationDateInPast);
			}

			// We always send year to backend in two digits format;
			expirationYear = expirationYear.Substring(expirationYear.Length - 2, 2);
			// The month is stored exactly as given, so "3" and "03" both pass but stay different
			// strings. The year is now its last two digits, so "2031" is stored as "31".
			this.ExpirationMonth = expirationMonth;
			this.ExpirationYear = expirationYear;
		}

		public string ExpirationMonth { get; set; }

		public string ExpirationYear { get; set; }

		public object CloneShallow()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// With month "05" and year "27" this returns "2705". The default constructor's empty
		/// strings give an empty result.
		/// </summary>
		public override string ToString()
		{
			StringBuilder expirationDate = new StringBuilder();

			expirationDate.Append(this.ExpirationYear);
			expirationDate.Append(this.ExpirationMonth);
			return expirationDate.ToString();
		}
	}
}
