/*
 * Rejects a registration key in a WPF binding unless it is non-blank text exactly 25 or 29
 * characters long.
 */
using System.Globalization;
using System.Windows.Controls;

namespace VALMEBEX.Client.ValidationRules
{
    public class RegistrationKeyValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var str = (string)value;
            // A null value gets through the cast and fails here, but a non-string value throws at
            // the cast.
            if (string.IsNullOrWhiteSpace(str) || str.Length != 25 && str.Length != 29)
            {
                return new ValidationResult(false, "Registration key is not valid.");
            }
            return new ValidationResult(true, null);
        }
    }
}
