using System.ComponentModel.DataAnnotations;
using PlotLine.Models;

namespace PlotLine.ViewModels;

/// <summary>
/// One metric of the scene form: the metric type with its range, and the scene's value and notes.
/// An empty value leaves the metric unrated.
/// </summary>
public sealed class SceneMetricInputViewModel : IValidatableObject
{
    public int MetricTypeID { get; set; }
    public string MetricName { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int MinValue { get; set; }
    public int MaxValue { get; set; }
    public int? Value { get; set; }
    public string? Notes { get; set; }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        if (Value < MinValue || Value > MaxValue)
        {
            yield return new ValidationResult($"Enter a value from {MinValue} to {MaxValue}.", [nameof(Value)]);
        }
    }
}
