// Stand-in for Dobro.Text.RegularExpressions.EmailValidation: a pattern check of name@domain.tld.
using System;
using System.Text.RegularExpressions;

namespace Dobro.Text.RegularExpressions
{
	public static class EmailValidation
	{
		private static readonly Regex pattern = new Regex(
			@"^[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*" +
			@"@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}\z",
			RegexOptions.CultureInvariant, TimeSpan.FromSeconds(1));

		public static bool IsEmail(string email)
		{
			return !string.IsNullOrEmpty(email) && pattern.IsMatch(email);
		}
	}
}
