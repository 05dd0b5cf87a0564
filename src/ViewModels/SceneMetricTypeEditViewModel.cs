/*
 * Form model for a scene metric type: a required name and its value bounds.
 */
using System.ComponentModel.DataAnnotations;

namespace PlotLine.ViewModels;

public sealed class SceneMetricTypeEditViewModel
{
    public int MetricTypeID { get; set; }
    public int ProjectID { get; set; }

    [Required]
    [StringLength(100)]
    [Display(Name = "Metric name")]
    public string MetricName { get; set; } = string.Empty;
    public string? Description { get; set; }

    /// <summary>
    /// No attribute ties MinValue, MaxValue and DefaultValue together, so a default outside the
    /// range passes model validation.
    /// </summary>
    [Display(Name = "Minimum")]
    public int MinValue { get; set; }

    [Display(Name = "Maximum")]
    public int MaxValue { get; set; }

    [Display(Name = "Default")]
    public int DefaultValue { get; set; }

    [Display(Name = "Sort order")]
    public int SortOrder { get; set; }

    [Display(Name = "Active")]
    public bool IsActive { get; set; }
}
