// Stand-in for the platform's validation: results, their keys, and the validation of a metadata
// object from the DataAnnotations attributes on its properties.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Validation;
using Annotations = System.ComponentModel.DataAnnotations;

namespace VALRELIO.Runtime.Validation
{
    public enum ResultType
    {
        Error,
        Warning,
        Message
    }

    public class ValidationUri
    {
        public ValidationUri(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public interface IValidationResultKeyCreator
    {
        ValidationUri CreateKey(ValidationResult result);
    }

    public static class ValidationFactory
    {
        public static IValidationResultKeyCreator KeyCreator { get; set; }
    }

    public class ValidationResult
    {
        public ValidationResult(string message, object target, string key, string tag, object validator)
        {
            Message = message;
            Target = target;
            Key = key;
        }

        public string Message { get; }

        public object Target { get; }

        public string Key { get; }

        public ResultType Type { get; set; } = ResultType.Error;

        public ValidationUri ValidationUri { get { return ValidationFactory.KeyCreator.CreateKey(this); } }
    }

    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        public void AddResult(ValidationResult result)
        {
            _results.Add(result);
        }

        public IEnumerator<ValidationResult> GetEnumerator()
        {
            return _results.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace VALRELIO.Runtime.Metadata.Validation
{
    public class MetadataValidationResultKeyCreator : IValidationResultKeyCreator
    {
        public ValidationUri CreateKey(ValidationResult result)
        {
            var fullName = ((IRootMetadataObject)result.Target).FullName;
            return new ValidationUri(string.IsNullOrEmpty(result.Key) ? fullName : fullName + "." + result.Key);
        }
    }
}

namespace VALRELIO.Runtime.Metadata.Validation.ValidatorUtils
{
    public static class MetadataValidatorExtensions
    {
        public static ValidationResults ValidateFromAttributes(this IRootMetadataObject metadata, IMetadataEngine engine)
        {
            var failures = new List<Annotations.ValidationResult>();
            Annotations.Validator.TryValidateObject(metadata, new Annotations.ValidationContext(metadata), failures, true);
            var results = new ValidationResults();
            foreach (var failure in failures)
            {
                results.AddResult(new ValidationResult(failure.ErrorMessage, metadata, failure.MemberNames.FirstOrDefault(), null, null));
            }
            return results;
        }
    }
}
