/*
 * Checks the Guard helpers and the ModelValidation base class with a Card model that has one rule,
 * a non-empty Number. Failures pairs each guard call on a bad value with the exception type it
 * must throw. The model tests run CardValidator through the throwing and non-throwing paths, both
 * sync and async, including after the number is corrected and after the validator is reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Welsavo.TriPos.Validation.Contracts.Exceptions;
using Welsavo.TriPos.Validation.Contracts.Logic;
using Welsavo.TriPos.Validation.Contracts.Validations;
using Xunit;

namespace TriPos.Tests.Validation
{
    public class GuardTests
    {
        /// <summary>
        /// Each entry pairs a guard call on an empty, blank, default, missing or unparsable value
        /// with the exception type it must throw; note that "", " ", 0 and an empty list all give
        /// ArgumentNullException.
        /// </summary>
        public static TheoryData<Action, Type> Failures => new TheoryData<Action, Type>
        {
            { () => Guard.ThrowIfNull<object>(null, "value"), typeof(ArgumentNullException) },
            { () => Guard.ThrowIfNullOrEmpty("", "value"), typeof(ArgumentNullException) },
            { () => Guard.ThrowIfNullOrWhitespace(" ", "value"), typeof(ArgumentNullException) },
            { () => Guard.ThrowIfNullOrDefault(0, "value"), typeof(ArgumentNullException) },
            { () => Guard.ThrowIfNullOrEmpty(new List<int>(), "value"), typeof(ArgumentNullException) },
            { () => Guard.ThrowIfFileNotFound("/no/such/file", "value"), typeof(FileNotFoundException) },
            { () => Guard.ThrowIfIntTryParseFails("12x", "value"), typeof(TryParseException) },
            { () => Guard.ThrowIfAllConfigurationPropertiesAreNull(new Card(), "value"), typeof(ArgumentException) },
        };

        [Theory]
        [MemberData(nameof(Failures))]
        public void Guard_throws_on_bad_values(Action guard, Type expected)
        {
            // Record.Exception returns null when nothing is thrown, and IsType then fails, so a
            // guard that passes a bad value fails the test.
            Assert.IsType(expected, Record.Exception(guard));
        }

        [Fact]
        public async Task Model_validation_fails_with_the_validator_messages()
        {
            // For a valid model the guard returns the same model, with Number still "4111".
            Assert.Equal("4111", Guard.ThrowIfValidationFails(new Card { Number = "4111" }, "card").Number);

            var sync = Assert.Throws<ModelValidationException>(() => Guard.ThrowIfValidationFails(new Card(), "card"));
            var async = await Assert.ThrowsAsync<ModelValidationException>(() => Guard.ThrowIfValidationFailsAsync(new Card(), "card"));
            // throwExceptions: false turns the failure into a (valid, failures) tuple instead of
            // an exception.
            var (valid, failures) = new Card().Validate(throwExceptions: false);

            Assert.Contains("Card number is required.", sync.Messages);
            Assert.Contains("Card number is required.", async.Messages);
            Assert.False(valid);
            Assert.Equal(new[] { "Card number is required." }, failures);
        }

        [Fact]
        public async Task Model_corrected_after_a_failed_validation_validates()
        {
            var card = new Card();
            Assert.False(card.Validate(throwExceptions: false).Response);
            card.Number = "4111";
            // Validate without arguments throws on failure, so reaching the assert already means
            // the corrected card passed.
            Assert.True(card.Validate().Response);

            card.Number = null;
            // A previous success must not stick: clearing Number makes validation fail again.
            Assert.False((await card.ValidateAsync(throwExceptions: false)).Response);
            card.Number = "4111";
            var (valid, failures) = await card.ValidateAsync();
            Assert.True(valid);
            Assert.Empty(failures);
        }

        [Fact]
        public void Model_default_validator_set_anew_is_the_one_removed()
        {
            var card = new Card();
            card.SetDefaultValidator(new CardValidator());
            card.RemoveDefaultValidator();

            // After the validator is removed, an empty card validates, even though a validator was
            // set just before.
            Assert.True(card.Validate().Response);
        }

        [Fact]
        public async Task Model_validation_cancelled_before_it_runs_does_not_report_the_model_valid()
        {
            // A token cancelled in advance must end in cancellation rather than a result.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => new Card().ValidateAsync(false, new CancellationToken(true)));
        }

        public class Card : ModelValidation
        {
            public Card() : base(new CardValidator()) { }

            public string Number { get; set; }
        }

        public class CardValidator : AbstractValidator<Card>
        {
            /// <summary>
            /// The message is the exact text the tests look for in Messages and failures.
            /// </summary>
            public CardValidator() => RuleFor(c => c.Number).NotEmpty().WithMessage("Card number is required.");
        }
    }
}
