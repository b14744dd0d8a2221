/*
 * Supplies the message texts used by the guard methods and exceptions of this library. Each member
 * either returns a fixed sentence or fills the given names and values into a template by string
 * interpolation. Nothing is cached, so every call builds a new string, and null arguments appear
 * as empty text. The guard methods here add a caller location built by GetCallerString to the
 * texts they use, so a failure names both the bad value and the code that checked it.
 */
namespace Welsavo.TriPos.Validation.Contracts.Const
{
    public static class ValidationMessages
    {
        public static string ParsingError(string name, string line, string field, string callerInfo)
        {
            return $"Failed to parse value: {name} at line {line}, field {field} callerInfo: {callerInfo}";
        }

        public static string Failed => $"Validation failed";
        public static string PossibleValues(string name, string value)
        {
            return $"Possible values for {name}: {value}";
        }

        /// <summary>
        /// The three overloads differ only in how many names they join: one name, either of two, or
        /// any of three.
        /// </summary>
        public static string AtLeastOneShouldBeDefined(string name) => $"At least one {name} should be defined.";

        public static string AtLeastOneShouldBeDefined(string name1, string name2) =>
            $"At least one of either {name1} or {name2} should be defined.";

        public static string AtLeastOneShouldBeDefined(string name1, string name2, string name3) =>
            $"At least one of {name1} or {name2} or {name3} should be defined.";

        public static string DependencyArgumentNullOrEmpty(string name, string value) =>
            $"A dependency argument {name} {value} was null or empty. Is the dependency injected correctly?";

        public static string InvalidModelState(string name) => $"{name} had invalid value(s)";

        /// <summary>
        /// Only states the seven-digit rule in words; nothing here checks the value.
        /// </summary>
        public static string InvalidSubscriberId(string name, string subscriberId) =>
            $"{name} had an invalid SubscriberId of {subscriberId}. Field must be seven digits";

        public static string InvalidEmailAddress(string name, string emailAddress) =>
            $"{name} had an invalid Email Address of {emailAddress}.";

        public static string InvalidEmailWhenEmailReceiptNeeded =>
            "Email address cannot be empty when EmailReceiptNeeded is true";

        public static string InvalidValue(string name, string value) => $"{name} had an invalid value of {value}";

        public static string InvalidZipCode(string name, string zipCode) =>
            $"{name} had an invalid Zip Code of {zipCode}. Valid formats are: nnnnn or nnnnn-nnnnn.";

        public static string InvalidStateCode(string name, string stateCode) =>
            $"{name} had an invalid State Code of {stateCode}. Valid value can be 2-character state abbreviations.";

        public static string InvalidTypeOfGoods(string name, string typeOfGoods) =>
            $"{name} had an invalid Type of Goods of {typeOfGoods} . Valid values: Digital or Physical.";

        public static string InvalidUsPhoneNumber(string name, string phoneNumber) =>
            $"{name} had an invalid U.S. Phone Number of {phoneNumber}. Valid formats are: n-nnn-nnn-nnnn or nnnnnnnnnnn.";

        public static string ValueMustBeOneOf(string name, string validValues) =>
            $"The value of {name} must be one of: {validValues}";

        public static string ValueDoesNotMatchExpected(string name, string expectedValue) => $"The value of {name} does not match the expected value of: {expectedValue}";

        public static string ValueCannotBeNullOrEmpty(string name) => $"The value of {name} cannot be null or empty.";

        public static string ValueCannotBeNull(string name) => $"The value of {name} cannot be null.";

        public static string ValueCannotBeLessThan(string name, string minimumValue) =>
            $"The value of {name} cannot be less than {minimumValue}.";

        public static string ValueCannotBeGreaterThan(string name, string maximumValue) =>
            $"The value of {name} cannot be greater than {maximumValue}.";

        public static string ValueLengthCannotBeLessThan(string name, string minimumValue) =>
            $"The length of the value for {name} cannot be less than {minimumValue}.";

        public static string ValueLengthCannotBeGreaterThan(string name, string maximumValue) =>
            $"The length for {name} cannot be greater than {maximumValue}.";

        public static string ValueRequired(string name) => $"The value of {name} is required.";

        public static string ValueIsAlsoRequired(string name, string otherName) =>
            $"The value of {name} is also required if {otherName} is specified.";

        public static string ValueMustBeNumeric(string name) => $"The value of {name} must be numeric.";

        public static string RequestBodyCannotBeEmpty => "Request body cannot be empty.";

        public static string ConfigurationValidated(string name) => $"The configuration {name} validated successfully.";
        
        public static string FileNotFound(string filename) => $"The file {filename} was not found.";

        /// <summary>
        /// Also becomes the base Exception message of both exception types when they wrap another
        /// exception, whatever that exception was about.
        /// </summary>
        public static string InvalidConfiguration => "Configuration was invalid.";

        /// <summary>
        /// Used by Guard.ThrowIfAllConfigurationPropertiesAreNull when a configuration object has
        /// every property null.
        /// </summary>
        public static string InvalidConfigurationSection(string sectionName) =>
            $"All configuration values for {sectionName} where null. This typically means there was a misspelling in the configuration.";

        public static string GetCallerString(string callerName, string callerFilePath, int callerLine)
        {
            return $"at {callerFilePath}:{callerName}:{callerLine}";
        }

        public static string TransactionMustBeApproved =>
            "The transaction needs to be approved.";
    }
}
