using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using VALRELIO.Runtime.Metadata.Model;

namespace Sample.Metadata
{
    /// <summary>
    /// Valid: every rule on its properties holds.
    /// </summary>
    public class Customer : IRootMetadataObject
    {
        public string FullName { get { return "Sample.Customer"; } }

        [Required]
        public string TableName { get { return "T_CUSTOMER"; } }
    }

    /// <summary>
    /// Breaks a rule: its table name is longer than allowed.
    /// </summary>
    public class Order : IRootMetadataObject
    {
        public string FullName { get { return "Sample.Order"; } }

        [StringLength(10)]
        public string TableName { get { return "T_SALES_ORDER_HEADER"; } }
    }

    /// <summary>
    /// Its validation throws.
    /// </summary>
    public class Report : IRootMetadataObject, IValidatableObject
    {
        public string FullName { get { return "Sample.Report"; } }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            throw new InvalidOperationException("报表数据源未定义");
        }
    }
}
