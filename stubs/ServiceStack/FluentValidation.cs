// Stand-in for ServiceStack.FluentValidation, written from this project's callers; not the real library.
// The callers were written for the older FluentValidation bundled with ServiceStack. The rule engine here is the served
// FluentValidation 9.5.4 package; this file only gives it the old names in the ServiceStack.FluentValidation namespace,
// so that a caller with just `using ServiceStack.FluentValidation;` compiles.
using System;
using System.Collections.Generic;
using FV = global::FluentValidation;

namespace ServiceStack.FluentValidation
{
    /// <summary>The older two-value cascade mode. Continue runs every check of a rule; StopOnFirstFailure stops a rule
    /// at its first failing check (it does not stop the other rules).</summary>
    public enum CascadeMode
    {
        Continue = 0,
        StopOnFirstFailure = 1,
    }

    /// <summary>A validator for T; also a FluentValidation 9 validator, so SetValidator accepts it.</summary>
    public interface IValidator<in T> : FV.IValidator<T>
    {
        new Results.ValidationResult Validate(T instance);
    }

    public abstract class AbstractValidator<T> : FV.AbstractValidator<T>, IValidator<T>
    {
        /// <summary>Default cascade mode of the rules of this validator.</summary>
        public new CascadeMode CascadeMode
        {
            get => base.CascadeMode == FV.CascadeMode.Continue ? CascadeMode.Continue : CascadeMode.StopOnFirstFailure;
#pragma warning disable 618 // StopOnFirstFailure keeps the old per-rule meaning in FluentValidation 9.
            set => base.CascadeMode = value == CascadeMode.Continue ? FV.CascadeMode.Continue : FV.CascadeMode.StopOnFirstFailure;
#pragma warning restore 618
        }

        public new Results.ValidationResult Validate(T instance) => new Results.ValidationResult(base.Validate(instance).Errors);
    }

    /// <summary>The rule-builder methods the callers chain, forwarded to FluentValidation 9.</summary>
    public static class DefaultValidatorExtensions
    {
        public static FV.IRuleBuilderOptions<T, TProperty> NotNull<T, TProperty>(this FV.IRuleBuilder<T, TProperty> rule)
            => FV.DefaultValidatorExtensions.NotNull(rule);

        public static FV.IRuleBuilderOptions<T, TProperty> NotEmpty<T, TProperty>(this FV.IRuleBuilder<T, TProperty> rule)
            => FV.DefaultValidatorExtensions.NotEmpty(rule);

        public static FV.IRuleBuilderOptions<T, TProperty> Must<T, TProperty>(this FV.IRuleBuilder<T, TProperty> rule, Func<TProperty, bool> predicate)
            => FV.DefaultValidatorExtensions.Must(rule, predicate);

        public static FV.IRuleBuilderOptions<T, string> Matches<T>(this FV.IRuleBuilder<T, string> rule, string expression)
            => FV.DefaultValidatorExtensions.Matches(rule, expression);

        public static FV.IRuleBuilderOptions<T, TProperty> WithMessage<T, TProperty>(this FV.IRuleBuilderOptions<T, TProperty> rule, string errorMessage)
            => FV.DefaultValidatorOptions.WithMessage(rule, errorMessage);

        public static FV.IRuleBuilderOptions<T, TProperty> WithName<T, TProperty>(this FV.IRuleBuilderOptions<T, TProperty> rule, string overridePropertyName)
            => FV.DefaultValidatorOptions.WithName(rule, overridePropertyName);

        /// <summary>Names the rule right after RuleFor, before any check (the older API allowed this).</summary>
        public static FV.IRuleBuilderInitial<T, TProperty> WithName<T, TProperty>(this FV.IRuleBuilderInitial<T, TProperty> rule, string overridePropertyName)
            => rule.Configure(r => r.SetDisplayName(overridePropertyName));

        /// <summary>Applies the condition to every check declared before it in the chain.</summary>
        public static FV.IRuleBuilderOptions<T, TProperty> When<T, TProperty>(this FV.IRuleBuilderOptions<T, TProperty> rule, Func<T, bool> predicate)
            => FV.DefaultValidatorOptions.When(rule, predicate);
    }
}

namespace ServiceStack.FluentValidation.Results
{
    /// <summary>Outcome of a validation: IsValid and Errors[i].ErrorMessage / PropertyName / ErrorCode.</summary>
    public class ValidationResult : FV.Results.ValidationResult
    {
        public ValidationResult(IEnumerable<FV.Results.ValidationFailure> failures) : base(failures) { }
    }
}
